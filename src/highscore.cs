using System.Xml.Serialization;
using Online;

/// <summary>
/// A leaderboard entry outside the Online namespace. The replies of GetScores and the other
/// transactions are read into Online.highscore instead, which that namespace finds first.
/// </summary>
public class highscore
{
    public string playerID;
    public string nickname;
    public int score;
    public int rank;
}

using System.Xml.Serialization;
using Online;

/// <summary>
/// Each entry of a GetScores reply is deserialised into this class, so the field names must match
/// the element names.
/// </summary>
public class highscore
{
    public string playerID;
    public string nickname;
    public int score;
    public int rank;
}

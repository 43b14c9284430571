/*
 * Holds the player's best score and the online leaderboard in static state. The local best lives
 * in local_score. Online work is queued as transactions on OnlineManager: Retrieve_Online_Score
 * fetches the scores around the player, Retrieve_Scores fetches one page and Post_Score submits a
 * score. Their completion handlers update the cached state and raise user_online_score_handler or
 * online_score_handler. Leaderboard pages are cached in one HighscoreList along with the last-page
 * bound, and Reset_Score_Data clears both. The around-me handler reconciles the local and online
 * bests, posting the local one at most once while sent_better_local stays set.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Sce.PlayStation.Core;
using Online;

namespace Surge
{
    public class ScoreManager
    {
        #region Properties

        /// <summary>
        /// user_online_score_handler is raised after an around-me reply unless it failed with an
        /// error other than NOT_FOUND. online_score_handler is raised after every page reply,
        /// whether it succeeded or failed.
        /// </summary>
        public static event EventHandler user_online_score_handler;
        public static event EventHandler online_score_handler;

        /// <summary>
        /// This is the page size for leaderboard requests and paging, and the number of rows on a
        /// LeaderboardMenu page.
        /// </summary>
        public const int STRIDE = 10;
        private const int LEVEL = 1;

        /// <summary>
        /// Once this is true, the around-me handler posts no more local scores. No shown code sets
        /// it back to false.
        /// </summary>
        public static bool sent_better_local = false;

        public static string player_name;

        private static int local_score;
        public static string local_name;

        private static bool got_current_user_score = false;
        private static bool getting_current_user_score = false;
        private static bool no_user_score = false;
        private static Online.highscore user_score;
        private static List<Online.highscore> around_list;

        private static HighscoreList current_list;
        private static bool got_last_page;
        private static int last_page;

        #endregion

        #region get/set

        public static bool Got_Online_Score
        {
            get { return got_current_user_score; }
        }
        public static bool Getting_Online_Score
        {
            get { return getting_current_user_score; }
        }
        /// <summary>
        /// This is true only when no player score is held, no fetch is marked in flight and the
        /// player is not known to have no score.
        /// </summary>
        public static bool Need_Online_Score
        {
            get
            {
                if (!got_current_user_score)
                {
                    if (getting_current_user_score) return false;
                    else return !no_user_score;
                }
                else return false;
            }
        }
        public static Online.highscore Get_Online_Score()
        {
            return user_score;
        }

        #endregion

        #region Constructors

        public ScoreManager()
        {
        }

        #endregion

        #region Score methods

        public static void Init()
        {
            got_current_user_score = false;
            no_user_score = false;
        }

        public static void Set_Best_Local_Score(int value)
        {
            local_score = value;
        }

        public static int Get_Best_Local_Score()
        {
            return local_score;
        }

        public static string Get_Name_To_Beat()
        {
            // With two or more entries in the around-me reply, around_list[0] is the entry before
            // the player's own. With one entry, it is the player's own score.
            if (got_current_user_score && !no_user_score)
                return around_list[0].name;
            else
                return "";
        }
        /// <summary>
        /// around_list is set only by a successful, non-empty around-me reply, so this needs such a
        /// reply first.
        /// </summary>
        public static Online.highscore Get_Highscore_to_Beat()
        {
            return around_list[0];
        }
        public static int Get_Score_to_Beat()
        {
            if (got_current_user_score && !no_user_score)
                return around_list[0].score;
            else
                return Get_Best_Local_Score();
        }

        public static void Retrieve_Online_Score()
        {
            // When sign-in has failed, nothing is queued and no event is raised, so
            // Need_Online_Score stays as it was.
            if (!OnlineManager.instance.failed_signed_in)
            {
                GetScoresAroundMe trans = new GetScoresAroundMe(
                    LEVEL, 1,
                    2
                    );
                trans.OnCompleteEvent += Handle_Around_Me_Complete;
                OnlineManager.instance.Add_Transaction(trans);
            }
        }

        public static bool Got_Last_Page()
        {
            return got_last_page;
        }
        public static int Last_Page()
        {
            return last_page;
        }
        public static bool Got_Scores(int page)
        {
            if (current_list != null)
            {
                // Worked example: a cached list with start_index 20 and 25 scores has start_page 2
                // and page_count 3, so pages 2, 3 and 4 count as cached.
                return page >= current_list.start_page && page < current_list.start_page + current_list.page_count;
            }
            return false;
        }
        public static List<Online.highscore> Get_Scores(int page)
        {
            // This requires Got_Scores(page) to be true, because current_list is null after
            // Reset_Score_Data.
            return current_list.Get_Page(page);
        }
        public static void Retrieve_Scores(int page)
        {
            // The page is turned into a start index and count: page 3 requests first 30 and count
            // 10.
            GetScores trans = new GetScores(
                LEVEL, page * STRIDE,
                STRIDE);
            trans.OnCompleteEvent += Handle_Get_Scores_Complete;
            OnlineManager.instance.Add_Transaction(trans);
        }

        public static PostHighScore Post_Score(
            int score, string name
            )
        {
            // The name is remembered first, so a later around-me reply with no player entry can
            // repost under it.
            local_name = name;
            PostHighScore trans = new PostHighScore(
                name,
                LEVEL,
                score, "EN");
            trans.OnCompleteEvent += Handle_Post_Score;
            OnlineManager.instance.Add_Transaction(trans);
            return trans;
        }

        public static void Reset_Score_Data()
        {
            // This clears the page cache, the last-page bound and the player-score flag. It leaves
            // no_user_score and around_list unchanged.
            got_last_page = false;
            current_list = null;
            got_current_user_score = false;
        }

        private static void Handle_Post_Score(object sender, EventArgs e)
        {
            PostHighScore trans = sender as PostHighScore;
            if (trans.succeeded)
            {
                PostHighScore.Response response = trans.response;

                // After a successful post the page cache is dropped, so later page reads fetch
                // fresh data that includes the new score. no_user_score is cleared, so
                // Need_Online_Score stays true if the refetch fails.
                Reset_Score_Data();
                no_user_score = false;
                Retrieve_Online_Score();
            }
            else
            {
            }
        }

        private static void Handle_Get_Scores_Complete(object sender, EventArgs e)
        {
            GetScores trans = (GetScores)sender;
            if (trans.succeeded)
            {
                GetScores.Response response = trans.response;
                HighscoreList list = new HighscoreList();
                list.start_index = trans.first;
                list.highscores = response.highscores;
                list.request_length = trans.count;
                // A reply shorter than STRIDE ends the board. First 20 with 7 scores gives
                // start_page 2 and page_count 1, so last_page is 2. An empty reply at first 0
                // gives last_page -1. A full reply leaves the end unknown until a later request
                // returns short.
                if (response.highscores.Count < STRIDE)
                {
                    got_last_page = true;
                    last_page = list.start_page + list.page_count - 1;
                    if (response.highscores.Count == 0)
                    {
                        last_page = list.start_page - 1;
                    }
                }
                // An empty reply keeps the previous pages, so a page already displayed is not
                // lost; with none yet (an empty board) the empty page is kept.
                if(response.highscores.Count != 0 || current_list == null)
                    current_list = list;
            }
            else
            {
            }

            // This is raised on failure as well, so listeners check succeeded themselves.
            if (online_score_handler != null)
                online_score_handler(sender, e);
        }

        private static void Handle_Around_Me_Complete(object sender, EventArgs e)
        {
            GetScoresAroundMe trans = (GetScoresAroundMe)sender;
            GetScoresAroundMe.Response response = trans.response;

            // The in-flight flag is cleared whatever the outcome.
            getting_current_user_score = false;

            bool failed = false;
            if (trans.succeeded)
            {
                if (response.highscores.Count > 0)
                {
                    // A single entry is taken as the player. With more entries, the second is the
                    // player and the first is the score to beat.
                    if (response.highscores.Count == 1)
                    {
                        user_score = response.highscores[0];

                        around_list = response.highscores;
                    }
                    else
                    {
                        user_score = response.highscores[1];
                        around_list = response.highscores;
                    }

                    local_name = user_score.name;
                    SaveManager.save_dirty = true;

                    // A higher online score replaces the local best. A higher local best is posted
                    // once under the online name.
                    if (user_score.score > Get_Best_Local_Score())
                        Set_Best_Local_Score(user_score.score);
                    else if (Get_Best_Local_Score() > user_score.score && !sent_better_local)
                    {
                        sent_better_local = true;
                        ScoreManager.Post_Score(
                            Get_Best_Local_Score(),
                            user_score.name);
                    }

                    got_current_user_score = true;
                    no_user_score = false;
                }
                else
                {
                    got_current_user_score = false;
                    no_user_score = true;

                    // When the player has no online score but a saved name and a positive local
                    // best exist, that best is posted once.
                    if (!string.IsNullOrEmpty(local_name) && Get_Best_Local_Score() > 0 && !sent_better_local)
                    {
                        sent_better_local = true;
                        ScoreManager.Post_Score(
                            Get_Best_Local_Score(),
                            local_name);
                    }
                }
            }
            else
            {
                got_current_user_score = false;

                // NOT_FOUND means the player has no score, which is not an error, so listeners are
                // still notified. Other errors stay silent and leave Need_Online_Score true for a
                // retry.
                if (trans.errorCode == Errors.NOT_FOUND)
                {
                    no_user_score = true;
                }
                else
                {
                    failed = true;
                }
                
            }

            if (!failed)
            {
                if (user_online_score_handler != null)
                    user_online_score_handler(sender, null);
            }
        }
        #endregion

        /// <summary>
        /// This updates only the local best and posts nothing. Only a strictly higher value counts:
        /// with a best of 500, a new 500 gives NO_BETTER and leaves previous_best at 500.
        /// </summary>
        public static ScoreSubmissionResult New_Score(int value)
        {
            ScoreSubmissionResult result = new ScoreSubmissionResult();
            result.previous_best = local_score;
            result.new_score = value;
            result.state = ScoreSubmissionState.NO_BETTER;
            if (value > local_score)
            {
                local_score = value;
                result.state = ScoreSubmissionState.BETTER;
            }

            return result;
        }

        #region internal classes

        /// <summary>
        /// Holds the scores from one GetScores reply as a contiguous block starting at start_index.
        /// </summary>
        private class HighscoreList
        {
            #region Properties

            public int start_index;
            public int request_length;

            public List<Online.highscore> highscores;

            /// <summary>
            /// Integer division gives the page. Retrieve_Scores always starts at a multiple of
            /// STRIDE, so start_index 30 gives page 3.
            /// </summary>
            public int start_page { get { return start_index / STRIDE; } }
            /// <summary>
            /// The count is rounded up, so 25 scores make 3 pages and 0 scores make 0 pages.
            /// </summary>
            public int page_count { get { return (int)FMath.Ceiling(highscores.Count / (float)STRIDE); } }

            #endregion

            #region Methods

            public List<Online.highscore> Get_Page(int page)
            {
                // The offset is relative to this block. With start_page 2 and 25 scores, page 3
                // starts at 10 and takes 10 scores, and page 4 starts at 20 and takes Math.Min(10,
                // 5) = 5.
                int sub_start = (page - start_page) * STRIDE;
                int sub_count = Math.Min(STRIDE, highscores.Count - sub_start);
                return highscores.GetRange(sub_start, sub_count);
            }

            #endregion
        }

        #endregion
    }
}

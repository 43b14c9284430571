/*
 * Shows the online leaderboard one page of ScoreManager.STRIDE rows at a time. The global button
 * jumps to page 0, the me button jumps to the page holding the player's own rank, and the arrows
 * step one page at a time. Every page change goes through Check_Current_Page: it draws a page that
 * ScoreManager already has cached, or it disables the buttons, shows the loading text and
 * subscribes Handle_Get_Scores for the reply to ScoreManager.Retrieve_Scores. The player's rank
 * can arrive later. While the screen is added, waiting_for_score and the
 * all_transactions_complete_handler subscription make Show_Around_Me run again once the online
 * transactions finish.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Sce.PlayStation;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Environment;
using Online;

namespace Surge
{
    public class LeaderboardMenu : SurgeMenuScreen
    {
        #region Properties

        private MenuButton global_button;
        private MenuButton me_button;

        private MenuButtonArrow up_button;
        private MenuButtonArrow down_button;

        private FontPlotter loading_field;
        private FontPlotter error_field;
        private FontPlotter error_score_field;
        /// <summary>
        /// This is a zero-based page index. Page n covers ranks n*STRIDE+1 to (n+1)*STRIDE, so with
        /// STRIDE 10, page 2 holds ranks 21 to 30.
        /// </summary>
        private int current_page;

        /// <summary>
        /// This is set while the player's rank is requested or not yet known. Handle_Loads_Complete
        /// clears it and retries Show_Around_Me.
        /// </summary>
        private bool waiting_for_score;

        private DisplayContainer scores_container;

        /// <summary>
        /// Build creates exactly STRIDE rows once. Rows past the end of a short page are hidden,
        /// not removed.
        /// </summary>
        private List<LeaderBoardScoreDisplay> score_displays;

        #endregion

        #region Constructors

        public LeaderboardMenu()
            : base()
        {
        }

        #endregion

        #region Methods

        protected override void Build()
        {
            base.Build();

            back_button.container.Visible = true;
            title_field.Set_String("#LEADERBOARDS#");

            global_button = new MenuButton();
            global_button.Button_Texture = TextureDefinitions.ID_BUTTON_LEADERBOARD;
            global_button.title = "#TOP#";
            global_button.container.PositionX = Definitions.Width * 0.4f;
            global_button.container.PositionY = Definitions.Height * 0.2f;
            global_button.text_scale = 0.8f;

            me_button = new MenuButton();
            me_button.Button_Texture = TextureDefinitions.ID_BUTTON_LEADERBOARD;
            me_button.title = "#MY_SCORE#";
            me_button.container.PositionX = Definitions.Width * 0.6f;
            me_button.container.PositionY = Definitions.Height * 0.2f;
            me_button.text_scale = 0.8f;

            global_button.tap_handler += Handle_Button_Tap;
            me_button.tap_handler += Handle_Button_Tap;

            loading_field = new FontPlotter();
            loading_field.font_id = 4;
            loading_field.align = QuadAlign.None;
            loading_field.Set_String("#LOADING#");
            loading_field.PositionX = Definitions.Width * 0.5f;
            loading_field.PositionY = Definitions.Height * 0.5f;

            error_field = new FontPlotter();
            error_field.font_id = 3;
            error_field.align = QuadAlign.None;
            error_field.Set_String("#ERROR_CONNECTING#");
            error_field.PositionX = Definitions.Width * 0.5f;
            error_field.PositionY = Definitions.Height * 0.35f;
            error_field.Set_Multiline(true);
            error_field.Set_Width(Definitions.Width * 0.7f);

            error_score_field = new FontPlotter();
            error_score_field.font_id = 4;
            error_score_field.align = QuadAlign.None;
            error_score_field.PositionX = Definitions.Width * 0.5f;

            up_button = new MenuButtonArrow();
            up_button.Direction = ArrowDirection.UP;
            down_button = new MenuButtonArrow();
            down_button.Direction = ArrowDirection.DOWN;

            up_button.tap_handler += Handle_Up_Touch;
            down_button.tap_handler += Handle_Down_Touch;

            up_button.container.PositionX = down_button.container.PositionX = Definitions.Width * 0.88f;
            up_button.container.PositionY = Definitions.Height * 0.15f;
            down_button.container.PositionY = Definitions.Height * 0.85f;

            scores_container = new DisplayContainer();

            score_displays = new List<LeaderBoardScoreDisplay>(ScoreManager.STRIDE);
            for (int i = 0; i < ScoreManager.STRIDE; i++)
            {
                var display = new LeaderBoardScoreDisplay();
                display.container.PositionX = Definitions.Width * 0.5f;
                // The rows stack downward from 30% of screen height, each one display.height below
                // the previous row.
                display.container.PositionY = Definitions.Height * 0.3f + display.height * i;
                scores_container.Add_Child(display.container);
                score_displays.Add(display);
            }

            container.Add_Child(global_button.container);
            container.Add_Child(me_button.container);
            container.Add_Child(scores_container);
            container.Add_Child(loading_field);
            container.Add_Child(error_field);
            container.Add_Child(error_score_field);

            container.Add_Child(up_button.container);
            container.Add_Child(down_button.container);

            current_page = 0;
        }

        /// <summary>
        /// There is no upper bound here. Check_Current_Page snaps back when the page is past the
        /// known last page, and Display_Current_Page disables this arrow on the last page.
        /// </summary>
        private void Handle_Down_Touch(object sender, TouchEventArgs e)
        {
            if (e.touch_type == TouchEventType.TOUCH_TAP)
            {
                current_page += 1;
                Check_Current_Page();
            }
        }
        private void Handle_Up_Touch(object sender, TouchEventArgs e)
        {
            if (e.touch_type == TouchEventType.TOUCH_TAP)
            {
                // The guard keeps current_page from going below 0 through this arrow.
                if (current_page > 0)
                {
                    current_page -= 1;
                    Check_Current_Page();
                }
            }
        }

        protected override void Handle_Button_Tap(object sender, TouchEventArgs args)
        {
            base.Handle_Button_Tap(sender, args);

            if (sender == me_button)
            {
                Show_Around_Me();
            }
            else if(sender == global_button)
            {
                current_page = 0;
                Check_Current_Page();
            }
        }

        public override void Added(object data)
        {
            base.Added(data);

            OnlineManager.instance.all_transactions_complete_handler += Handle_Loads_Complete;

            // error_score_field is placed 10 units below error_field, using error_field's height
            // as measured when the screen is added.
            error_score_field.PositionY = error_field.PositionY + error_field.Get_Height() + 10.0f;

            // A LeaderBoardShow.LOCAL value opens the player's page, and any other LeaderBoardShow
            // value opens page 0. Any other data, null included, keeps the current_page left from
            // before, after starting a fetch of the player's score if one is needed.
            if (data is LeaderBoardShow)
            {
                LeaderBoardShow show = (LeaderBoardShow)data;
                if (show == LeaderBoardShow.LOCAL)
                    Show_Around_Me();
                else
                {
                    current_page = 0;
                    Check_Current_Page();
                }
            }
            else
            {
                Check_For_User_Score();
                Check_Current_Page();
            }
        }

        public override void Removed()
        {
            base.Removed();

            // This undoes the += in Added, so repeated add and remove cycles do not stack
            // duplicate subscriptions.
            OnlineManager.instance.all_transactions_complete_handler -= Handle_Loads_Complete;
        }
        private void Show_Around_Me()
        {
            // There are three cases. If the score is needed, it is requested, the loading text is
            // shown and the screen waits. If it is already known, the screen jumps to page
            // (rank-1)/STRIDE; for example rank 25 gives 24/10 = page 2. Otherwise a fetch is in
            // flight or the player has no score, so the screen only waits for
            // Handle_Loads_Complete to retry.
            if (ScoreManager.Need_Online_Score)
            {
                waiting_for_score = true;
                ScoreManager.Retrieve_Online_Score();
                Show_Loading();
            }
            else
            {
                if (ScoreManager.Got_Online_Score)
                {
                    int page = (ScoreManager.Get_Online_Score().rank - 1) / ScoreManager.STRIDE;
                    current_page = page;
                    Check_Current_Page();
                }
                else
                    waiting_for_score = true;
            }
        }

        /// <summary>
        /// This only starts the fetch and does not set waiting_for_score, so the view does not jump
        /// to the player's page when the score arrives.
        /// </summary>
        private void Check_For_User_Score()
        {
            if (ScoreManager.Need_Online_Score)
            {
                ScoreManager.Retrieve_Online_Score();
                Show_Loading();
            }
        }

        private void Check_Current_Page()
        {
            if (ScoreManager.Got_Scores(current_page))
            {
                Display_Current_Page();
            }
            else
            {
                // Once the last page is known, a request for a later page is answered from the
                // cache instead of the network.
                if (ScoreManager.Got_Last_Page())
                {
                    // Asking past the known end snaps back to the last page, which is already
                    // cached; page 0 when Last_Page is -1 because the board is empty.
                    if (ScoreManager.Last_Page() < current_page)
                    {
                        current_page = Math.Max(ScoreManager.Last_Page(), 0);
                        Display_Current_Page();
                        return;
                    }
                }
                // All four buttons stay disabled until Display_Current_Page re-enables them, so no
                // second page request can start meanwhile. The handler is subscribed before the
                // request is queued, so it is in place whenever the reply is raised.
                up_button.Enabled = false;
                down_button.Enabled = false;
                global_button.Enabled = false;
                me_button.Enabled = false;
                Show_Loading();
                ScoreManager.online_score_handler += Handle_Get_Scores;
                ScoreManager.Retrieve_Scores(current_page);
            }
        }

        private void Display_Current_Page()
        {
            up_button.Enabled = current_page > 0;
            // The down arrow stays enabled while the last page is unknown. Once it is known, the
            // arrow is enabled only before it: if the last page is 4, the arrow is enabled on
            // pages 0 to 3.
            down_button.Enabled = ScoreManager.Got_Last_Page() ? current_page < ScoreManager.Last_Page() : true;

            List<Online.highscore> scores = ScoreManager.Get_Scores(current_page);
            // When the player's own score is known, the row with the same rank is drawn from that
            // record instead of from the list entry.
            Online.highscore user = new Online.highscore();
            if (ScoreManager.Got_Online_Score)
                user = ScoreManager.Get_Online_Score();
            for (int i = 0; i < score_displays.Count; i++)
            {
                if (i < scores.Count)
                {
                    if (scores[i].rank == user.rank)
                        score_displays[i].Show_Score(user);
                    else
                        score_displays[i].Show_Score(scores[i]);
                    score_displays[i].container.Visible = true;
                }
                else
                {
                    score_displays[i].container.Visible = false;
                }
            }
            error_field.Visible = false;
            error_score_field.Visible = false;
            loading_field.Visible = false;

            global_button.Enabled = true;
            me_button.Enabled = true;
        }

        private void Show_Loading()
        {
            for (int i = 0; i < score_displays.Count; i++)
            {
                score_displays[i].container.Visible = false;
            }
            error_field.Visible = false;
            error_score_field.Visible = false;
            loading_field.Visible = true;
        }
        private void Show_Error()
        {
            for (int i = 0; i < score_displays.Count; i++)
            {
                score_displays[i].container.Visible = false;
            }
            error_field.Visible = true;
            // The player's best local score is shown under the error text only when it is
            // positive.
            if (ScoreManager.Get_Best_Local_Score() > 0)
            {
                error_score_field.Set_String("#SCORE# " + ScoreManager.Get_Best_Local_Score());
                error_score_field.Visible = true;
            }
            loading_field.Visible = false;
        }

        private void Handle_Get_Scores(object sender, EventArgs e)
        {
            // The handler unsubscribes first, so it runs once per request. On success it rechecks
            // the cache instead of drawing directly, so a page past the end is snapped back by the
            // last-page rule.
            ScoreManager.online_score_handler -= Handle_Get_Scores;
            // The as cast yields null for a sender that is not a Transaction, and a null sender is
            // treated as a failure.
            Transaction trans = (sender as Transaction);
            if (trans != null && trans.succeeded)
            {
                Check_Current_Page();
            }
            else
            {
                Show_Error();
            }
        }
        private void Handle_Loads_Complete(object sender, EventArgs e)
        {
            // The flag is cleared before Show_Around_Me runs, because that call may set it again.
            if (waiting_for_score)
            {
                waiting_for_score = false;
                Show_Around_Me();
            }
        }

        #endregion
    }
}

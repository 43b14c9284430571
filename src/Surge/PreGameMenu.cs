/*
 * Shows the screen before a game starts, with either the score to beat or a prompt to set a score,
 * above a play button. Build creates the text fields and backing band once. Added refills them
 * from ScoreManager each time the screen is shown, so they reflect the latest local and online
 * scores. Tapping play kills any pending online transactions before dispatching PLAY_GAME.
 */
using Online;

namespace Surge
{
    public class PreGameMenu : SurgeMenuScreen
    {
        #region Properties

        protected FontPlotter head_field;
        protected FontPlotter target_name_field;
        protected FontPlotter target_field;
        protected QuadSimple score_back;
        protected MenuButton play_button;

        #endregion

        #region Constructors

        public PreGameMenu()
        { }

        #endregion

        #region Methods

        protected override void Build()
        {
            base.Build();

            head_field = new FontPlotter();
            head_field.align = QuadAlign.None;
            head_field.font_id = 4;
            head_field.PositionX = Definitions.Width * 0.5f;
            head_field.PositionY = Definitions.Height * 0.25f;

            target_name_field = new FontPlotter();
            target_name_field.font_id = 3;
            target_name_field.PositionX = Definitions.Width * 0.25f;
            target_name_field.PositionY = Definitions.Height * 0.4f;

            target_field = new FontPlotter();
            target_field.font_id = 3;
            target_field.PositionY = Definitions.Height * 0.4f;

            button_pos = (int)(Definitions.Height * 0.65f);

            // The dark band behind the target row is sized from target_field's height at this
            // point plus 10. It is placed 4 units above target_field's Y and spans the full screen
            // width.
            float back_height = target_field.Get_Height() + 10.0f;
            score_back = new QuadSimple();
            score_back.Set_Colour(0x99000000);
            score_back.AlignV = QuadAlign.Max;
            score_back.SetWidth(Definitions.Width);
            score_back.SetHeight(back_height);
            score_back.PositionX = Definitions.Width * 0.5f;
            score_back.PositionY = target_field.PositionY - 4.0f;

            play_button = Add_Button("#PLAY#");

            title_field.Set_String("#PLAY#");
            title_field.font_id = 4;

            back_button.container.Visible = true;

            container.Add_Child(score_back);
            container.Add_Child(head_field);
            container.Add_Child(target_field);
            container.Add_Child(target_name_field);
        }

        public override void Added(object data)
        {
            base.Added(data);

            // Get_Score_to_Beat gives the first entry of the around-me reply when the player's
            // online score is known, and the local best otherwise.
            if (ScoreManager.Get_Best_Local_Score() > 0)
            {
                head_field.Set_String("#SCORE_TO_BEAT#");
                target_field.Set_String(ScoreManager.Get_Score_to_Beat().ToString(GameDefinitions.SCORE_FORMAT));

                // When the online name is known, the name sits at 25% of the width and the score
                // is right-aligned at 75%. Otherwise the name is hidden and the score is centred.
                if (ScoreManager.Got_Online_Score)
                {
                    target_name_field.Set_String(ScoreManager.Get_Name_To_Beat());
                    target_name_field.Visible = true;
                    target_field.PositionX = Definitions.Width * 0.75f;
                    target_field.align = QuadAlign.Max;
                }
                else
                {
                    target_name_field.Visible = false;
                    target_field.PositionX = Definitions.Width * 0.5f;
                    target_field.align = QuadAlign.None;
                }
            }
            else
            {
                head_field.Set_String("#SET_A_SCORE#");
                target_field.Set_String("");
            }
        }

        protected override void Handle_Button_Tap(object sender, TouchEventArgs args)
        {
            base.Handle_Button_Tap(sender, args);

            if (sender == play_button)
            {
                // Online transactions still in flight are killed before the game starts.
                if (OnlineManager.instance.busy) OnlineManager.instance.Kill_All_Transactions();
                Dispatch_Menu_Event(SurgeMenuEventArgs.PLAY_GAME);
            }
        }

        #endregion
    }
}

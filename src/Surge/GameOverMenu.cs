/*
 * Shows the end-of-game screen. Build creates the score, message and tip text fields and the three
 * buttons on the shared container. Build must run before Added, because Added writes into those
 * fields. Added reads the data passed to the screen, fills in the text and chooses which buttons
 * to show. The goto_submission_page flag it sets then decides whether Handle_Button_Tap sends
 * every tap through the score submission screen or goes straight to another menu.
 */
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Imaging;

namespace Surge
{
	public class GameOverMenu : SurgeMenuScreen
	{
		MenuButton play_again_button;
		MenuButton ok_button;
		MenuButton leaderboard_button;
		/// <summary>
		/// Set only when Added receives a ScoreSubmissionResult. While true, every button tap
		/// detours through MENU_SCORE_SUBMIT.
		/// </summary>
		bool goto_submission_page;
		
		FontPlotter message_field;
		FontPlotter new_score_label_field;
		FontPlotter prev_score_label_field;
		FontPlotter new_score_field;
		FontPlotter prev_score_field;
		FontPlotter tip_field;

		/// <summary>
		/// Holds either the result passed to Added or a locally built NO_BETTER result, so the
		/// score fields and the message are filled the same way in both cases.
		/// </summary>
		ScoreSubmissionResult score_result;

		public GameOverMenu()
		{
		}
		
		public override void Added(object data = null)
		{
			base.Added (data);
			
			// Any other data, including null, is treated as a game with no new best. The score
			// fields then show whatever a fresh ScoreSubmissionResult holds.
			if (data is ScoreSubmissionResult)
			{
				score_result = (ScoreSubmissionResult)data;
				goto_submission_page = true;
			}
			else
			{
				score_result = new ScoreSubmissionResult();
				score_result.state = ScoreSubmissionState.NO_BETTER;
				goto_submission_page = false;
			}
			
			// Builds a localisation key from one plus the value of JMath.RandomI(6). A value of 2
			// gives #TIP_BODY_3#.
			int tip_number = 1 + JMath.RandomI(6);
			tip_field.Set_String("#TIP_TITLE# #TIP_BODY_" + tip_number.ToString() + "#");
			
			new_score_field.Set_String(score_result.new_score.ToString(GameDefinitions.SCORE_FORMAT));
			prev_score_field.Set_String(score_result.previous_best.ToString(GameDefinitions.SCORE_FORMAT));
			
			// Only the BETTER state shows the new-best message and hides play again, leaving OK as
			// the way on. Every other state shows both play again and OK.
			if (score_result.state == ScoreSubmissionState.BETTER)
			{
				message_field.Set_String("#BEAT_BEAT_TIME#");
				
				play_again_button.container.Visible = false;
				play_again_button.Enabled = false;
				
				leaderboard_button.container.Visible = false;
				leaderboard_button.Enabled = false;
				
				ok_button.container.Visible = true;
				ok_button.Enabled = true;
			}
			else
			{
				message_field.Set_String("#NO_NEW_SCORE#");
				
				play_again_button.container.Visible = true;
				play_again_button.Enabled = true;
				
				leaderboard_button.container.Visible = false;
				leaderboard_button.Enabled = false;
				
				ok_button.container.Visible = true;
				ok_button.Enabled = true;
			}

			Console.WriteLine(score_result);
		}
		
		protected override void Build ()
		{
			base.Build ();
			
			message_field = new FontPlotter();
			message_field.PositionX = Definitions.Width * 0.5f;
			message_field.align = QuadAlign.Left;
			message_field.font_id = 4;
			
			new_score_label_field = new FontPlotter();
			new_score_label_field.PositionX = Definitions.Width * 0.3f;
			new_score_label_field.font_id = 3;
			
			prev_score_label_field = new FontPlotter();
			prev_score_label_field.PositionX = new_score_label_field.PositionX;
			prev_score_label_field.font_id = 3;
			
			new_score_label_field.Set_String("#NEW_BEST#");
			prev_score_label_field.Set_String("#PREVIOUS_BEST#");
			
			message_field.PositionY = Definitions.Height * 0.17f;
			new_score_label_field.PositionY = Definitions.Height * 0.27f;
			prev_score_label_field.PositionY = Definitions.Height * 0.37f;
			
			new_score_field = new FontPlotter();
			new_score_field.PositionX = Definitions.Width * 0.7f;
			new_score_field.align = QuadAlign.Right;
			new_score_field.PositionY = new_score_label_field.PositionY;
			new_score_field.font_id = 3;
			// Both score fields read the number character width of font 3, through
			// new_score_field's font id, which prev_score_field shares. This gives the two
			// right-aligned columns the same forced monospace width.
			new_score_field.Set_Force_Monospace(true, FontManager.Instance.Get_Font_Map(new_score_field.font_id).Get_Numbers_Char_Width());
			
			prev_score_field = new FontPlotter();
			prev_score_field.PositionX = new_score_field.PositionX;
			prev_score_field.align = QuadAlign.Right;
			prev_score_field.PositionY = prev_score_label_field.PositionY;
			prev_score_field.font_id = 3;
			prev_score_field.Set_Force_Monospace(true, FontManager.Instance.Get_Font_Map(new_score_field.font_id).Get_Numbers_Char_Width());
			
			tip_field = new FontPlotter();
			tip_field.PositionX = Definitions.Width * 0.5f;
			tip_field.PositionY = Definitions.Height * 0.83f;
			tip_field.align = QuadAlign.Left;
			tip_field.font_id = 5;
			tip_field.Set_Multiline(true);
			tip_field.Set_Width(Definitions.Width * 0.9f);

			
			container.Add_Child(message_field);
			container.Add_Child(new_score_label_field);
			container.Add_Child(prev_score_label_field);
			container.Add_Child(new_score_field);
			container.Add_Child(prev_score_field);
			container.Add_Child(tip_field);
			
			button_pos = (int)(Definitions.Height * 0.6f);
			play_again_button = Create_Button("#PLAY_AGAIN#", 0.58f, 1.0f);
			leaderboard_button = Create_Button("#LEADERBOARDS#", 0.73f, 1.0f);
			// OK and leaderboards pass the same second argument. Added never makes both visible at
			// once.
			ok_button = Create_Button("#OK#", 0.73f, 1.0f);
			
			title_field.Set_String("#GAME_OVER#");
			title_field.font_id = 4;

		}

		protected override void Handle_Button_Tap (object sender, TouchEventArgs args)
		{
			// With a submission pending, subdata.menu records which menu to open after submitting.
			// OK goes on to the leaderboards rather than the main menu, and a sender that matches
			// no button leaves menu unset.
			if (goto_submission_page)
			{
				SubmitMenuData subdata = new SubmitMenuData();
				subdata.result = score_result;
				subdata.menu_data = LeaderBoardShow.LOCAL;
				
				if (sender == play_again_button)
				{
					subdata.menu = SurgeMenus.MENU_PRE_GAME;
				}
				else if (sender == ok_button)
				{
					subdata.menu = SurgeMenus.MENU_LEADERBOARDS;
				}
				else if (sender == leaderboard_button)
				{
					subdata.menu = SurgeMenus.MENU_LEADERBOARDS;
				}
				
				Push_Screen(SurgeMenus.MENU_SCORE_SUBMIT, subdata);
				
			}
			else
			{
				// Without a submission, play again pushes the pre-game screen and OK shows the
				// main menu. Leaderboards passes LeaderBoardShow.LOCAL together with the pre-game
				// and leaderboard screen ids.
				if (sender == play_again_button)
				{
					Push_Screen(SurgeMenus.MENU_PRE_GAME);
				}
				else if (sender == ok_button)
				{
					Show_Screen(SurgeMenus.MENU_MAIN);
				}
				else if (sender == leaderboard_button)
				{
					Show_Screens(LeaderBoardShow.LOCAL, SurgeMenus.MENU_PRE_GAME, SurgeMenus.MENU_LEADERBOARDS);
				}
			}
		}
}
}

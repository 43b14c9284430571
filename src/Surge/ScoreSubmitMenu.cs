/*
 * Runs the name-entry and score-posting step after a game. Added decides from the submission
 * result and stored scores whether to ask for a name; it either opens a text input dialog or posts
 * straight away. Update polls the dialog each frame, checks the name's length and posts the score.
 * Handle_Score_Posted then reacts to the online outcome. Errors show a message and the OK button,
 * and retry_on_ok decides whether OK reopens the dialog or moves on through Next_Menu.
 */
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;

using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;




using Sce.PlayStation.Core.Imaging;

namespace Surge
{
	//  to tell the score subit menu what to do next
	public class SubmitMenuData
	{
		/// <summary>
		/// Where to go once submission ends. Next_Menu handles leaderboards and pre-game specially
		/// and sends anything else to main.
		/// </summary>
		public SurgeMenus menu;

		/// <summary>
		/// Its state decides whether a name is asked, and its new_score is what gets posted.
		/// </summary>
		public ScoreSubmissionResult result;

		public object menu_data;
	}

	public class ScoreSubmitMenu : SurgeMenuScreen
	{
		/// <summary>
		/// Open name dialog, or null when none is showing; Update only polls while this is set.
		/// </summary>
		protected TextInputDialog current_input;

		protected string in_name;

		protected SubmitMenuData current_data;

		protected FontPlotter message_field;

		protected MenuButton ok_button;
		/// <summary>
		/// true makes OK reopen name input; false makes it leave through Next_Menu.
		/// </summary>
		protected bool retry_on_ok;

		public ScoreSubmitMenu()
		{
		}

		protected override void Build()
		{
			base.Build();

			// button_pos is set before Add_Button so the OK button is created at three quarters of
			// the screen height.
			this.button_pos = (int)(Definitions.Height * 0.75f);
			this.ok_button = this.Add_Button("#OK#");
			this.ok_button.tap_handler += this.Handle_OK_Press;

			this.message_field = new FontPlotter();
			this.message_field.font_id = 0;
			this.message_field.PositionY = Definitions.Height * 0.4f;
			this.message_field.PositionX = Definitions.Width * 0.5f;
			this.message_field.align = QuadAlign.Centre;
			this.message_field.Set_Width(Definitions.Width * 0.5f);
			this.message_field.Set_Multiline(true);

			this.container.Add_Child(this.message_field);
		}

		public override void Added(object data)
		{
			// data must be a SubmitMenuData; any other object throws an invalid cast here.
			this.current_data = (SubmitMenuData)data;
			
			// A name is asked when the score beat the previous one, when no online score is known
			// yet, or when no local name is stored. Otherwise the score is posted at once under
			// the known name.
			bool ask_name = false;
			this.in_name = "";
			string in_new_name = in_name;
			this.title_field.Set_String("#SCORES#");

			// OK stays hidden and disabled until an error message needs it.
			this.ok_button.container.Visible = false;
			this.ok_button.Enabled = false;

			//  check through ze menus
			//  if name is empty or first time or better
			if (this.current_data.result.state == ScoreSubmissionState.BETTER)
			{
				ask_name = true;
			}
			else if (!ScoreManager.Got_Online_Score)
			{
				ask_name = true;
			}
			else if (string.IsNullOrEmpty(ScoreManager.local_name))
			{
				ask_name = true;
			}

			//  set the name from the online name
			if (ScoreManager.Got_Online_Score)
			{
				// The online score's name becomes the default, either prefilled in the dialog or
				// used directly for posting.
				in_new_name = ScoreManager.Get_Online_Score().name;
			}

			if (ask_name)
			{
				//  set up a name entry and ask the palyer for this name
				this.Show_Input(in_new_name);
			}
			else
			{
				// The post's completion is not waited on here; the screen moves on immediately.
				ScoreManager.Post_Score(current_data.result.new_score, in_new_name);
				this.Next_Menu();
			}
		}

		public override void Update()
		{
			string new_name;
			if (this.current_input != null)
			{
				// The dialog does not block, so its outcome is checked once per frame until it
				// reports Finished.
				if (this.current_input.State == CommonDialogState.Finished)
				{
					//  check the result
					if (this.current_input.Result == CommonDialogResult.OK)
					{
						//  put new name as base
						new_name = this.current_input.Text;

						// Names must be 3 to 14 characters long. A 2-letter name shows the
						// too-short error and a 15-letter one the too-long error, and both let OK
						// reopen input.
						if (new_name.Length < 3)
						{
							this.Show_Invalid_Message("#ERROR_TOOSHORT#", true);
						}
						else if (new_name.Length > 14)
						{
							this.Show_Invalid_Message("#ERROR_TOOLONG#", true);
						}
						else
						{
							this.message_field.Set_String("#LOADING#");

							// The local name is only stored when empty, so a later, different
							// entry is posted but does not replace it.
							if (string.IsNullOrEmpty(ScoreManager.local_name))
								ScoreManager.local_name = new_name;

							//  if online is disabled, just move on
							if (!Online.OnlineManager.instance.enabled || Online.OnlineManager.instance.failed_signed_in)
							{
								// With online disabled or sign-in failed, nothing is posted and
								// the flow moves on at once.
								this.Next_Menu();
							}
							else
							{
								//  send it up
								ScoreManager.Post_Score(this.current_data.result.new_score, new_name).OnCompleteEvent += this.Handle_Score_Posted;

								// OK stays hidden while the post is in flight; Handle_Score_Posted
								// shows it again if the post fails.
								this.ok_button.container.Visible = false;
								this.ok_button.Enabled = false;
							}
						}
					}
					else
					{
						//  score is fubared
						this.Next_Menu();
					}

					// The dialog is disposed and cleared after every finished outcome, cancel
					// included, so Update stops polling until Show_Input opens a new one.
					this.current_input.Dispose();
					this.current_input = null;
				}
			}
		}

		private void Handle_Score_Posted(object sender, EventArgs e)
		{
			// The sender is the post request itself, cast so its outcome can be read.
			Online.PostHighScore post = (Online.PostHighScore)sender;
			if (post.succeeded)
			{
				this.Next_Menu();
			} else {
				// A profanity rejection lets the player enter a new name; any other failure only
				// offers moving on.
				if (post.errorCode == Online.Errors.PROFANITY_DETECTED)
				{
					this.Show_Invalid_Message("#ERROR_TOORUDE#", true);
				}
				else
				{
					//  FAIL
					this.title_field.Set_String("#SORRY#");
					this.Show_Invalid_Message("#ERROR_POSTING#", false);

					//  submit failed
					this.retry_on_ok = false;
					this.ok_button.container.Visible = true;
					this.ok_button.Enabled = true;
				}
			}
		}

		private void Show_Invalid_Message(string message, bool retry_on_ok)
		{
			this.retry_on_ok = retry_on_ok;

			this.message_field.Set_String(message);

			//  button on
			this.ok_button.container.Visible = true;
			this.ok_button.Enabled = true;
		}

		private void Show_Input(string default_name)
		{
			// Any earlier dialog is disposed first so only one is ever open.
			if (this.current_input != null)
			{
				this.current_input.Dispose();
				this.current_input = null;
			}

			this.current_input = new TextInputDialog();
			this.current_input.Text = default_name;
			this.current_input.Mode = TextInputMode.Letter;
			this.current_input.Open();
		}

		private void Next_Menu()
		{
			SurgeMenus menu = this.current_data.menu;

			// A leaderboards target opens main then leaderboards, passing LeaderBoardShow.LOCAL. A
			// pre-game target opens main then pre-game, and anything else returns to main alone.
			if (menu == SurgeMenus.MENU_LEADERBOARDS)
			{
				this.Show_Screens(LeaderBoardShow.LOCAL, SurgeMenus.MENU_MAIN, SurgeMenus.MENU_LEADERBOARDS);
			}
			else if (menu == SurgeMenus.MENU_PRE_GAME)
			{
				this.Show_Screens(SurgeMenus.MENU_MAIN, SurgeMenus.MENU_PRE_GAME);
			}
			else
			{
				this.Show_Screen(SurgeMenus.MENU_MAIN);
			}
		}

		private void Handle_OK_Press(object sender, TouchEventArgs e)
		{
			//  tap up
			if (e.touch_type == TouchEventType.TOUCH_TAP)
			{
				if (this.retry_on_ok)
					this.Show_Input(this.in_name);
				else
					this.Next_Menu();
			}
		}
	}
}

/*
 * Shows a screen describing one trophy. Build removes the title graphic, creates a screen-sized
 * popup quad, and lays out a title, a wrapped message and an OK button. Added fills the text from
 * the trophy id passed as data. For the three count-based trophies, it also derives a clamped
 * progress fraction and writes it to the console. OK pops this screen.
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
	public class TrophyDetailMenu : SurgeMenuScreen
	{
		private MenuButton ok_button;

		private FontPlotter message_field;

		private QuadTexture back;

		public TrophyDetailMenu()
		{
		}

		protected override void Build()
		{
			base.Build();

			this.Show_Popup = true;

			this.container.Remove_Child(this.title_quad);

			this.back = new QuadTexture();
			this.back.Texture = TextureDefinitions.ID_SCREEN_POPUP;
			this.back.SetWidth(Definitions.Width);
			this.back.SetHeight(Definitions.Height);
			this.back.PositionX = Definitions.Width * 0.5f;
			this.back.PositionY = Definitions.Height * 0.5f;

			this.title_field.PositionY = Definitions.Height * 0.25f;
			this.title_field.font_id = 4;

			this.message_field = new FontPlotter();
			this.message_field.align = QuadAlign.Centre;
			this.message_field.Set_Multiline(true);
			this.message_field.Set_Width(Definitions.Width * 0.47f);
			this.message_field.PositionX = Definitions.Width * 0.5f;
			this.message_field.font_id = 0;
			// The message starts 30 pixels below the title's bottom, so it relies on the title's
			// font and position being set first.
			this.message_field.PositionY = this.title_field.PositionY + this.title_field.Get_Height() + 30;

			this.ok_button = this.Create_Button("#OK#", 0.69f, 1.0f);
			this.ok_button.tap_handler += this.Handle_Button_Tap;

			this.container.Add_Child(this.message_field);
		}

		public override void Added(object data)
		{
			// data must be a boxed int trophy id, as pushed by TrophyMenu.
			int trophy_id = (int)data;

			this.title_field.Set_String("#TROPHY_SHORT_" + (trophy_id + 1).ToString() + "#");
			this.message_field.Set_String("#TROPHY_LONG_" + (trophy_id + 1).ToString() + "#");

			//  post progress if we need to
			float progress = 0;
			bool post_progress = false;

			switch (trophy_id)
			{
				case TrophyManager.TROPHY_COMMITTED:
					post_progress = true;
					// Progress is the counter over the threshold TrophyManager awards at. 25000
					// blocks gives 0.25 toward committed and 0.05 toward tenacious.
					progress = TrophyManager.blocks_destroyed / 100000.0f;
					break;

				case TrophyManager.TROPHY_TENACIOUS:
					post_progress = true;
					progress = TrophyManager.blocks_destroyed / 500000.0f;
					break;

				case TrophyManager.TROPHY_COMPETENT:
					post_progress = true;
					progress = TrophyManager.vents_opened / 1000.0f;
					break;
			}

			if (post_progress)
			{
				// The raw value passes 1 once the counter exceeds its threshold, so it is clamped
				// before output.
				progress = JMath.Clamp(progress);
				Console.WriteLine(progress);
			}
		}
		
		protected override void Handle_Button_Tap(object sender, TouchEventArgs args)
		{
			base.Handle_Button_Tap(sender, args);

			// Base handling runs first, and only the OK button closes the screen.
			if (sender == this.ok_button)
			{
				this.Pop_Screen();
			}
		}
	}
}

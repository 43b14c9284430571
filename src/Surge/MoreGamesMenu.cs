/*
 * Builds a screen of three tappable banners, each with a centred caption above it, under a
 * heading, all stacked down the middle of the screen at fixed fractions of its height. Build runs
 * the base screen setup first, then creates the quads and text fields and adds them to the screen
 * container. All three banners share one touch handler. On touch release it awards a trophy and
 * asks the system shell to open a browser at the address matching the banner that sent the event.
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
	public class MoreGamesMenu : SurgeMenuScreen
	{
		private QuadTexture tex_velocity;
		private QuadTexture tex_coconut;
		private QuadTexture tex_fuel;

		private FontPlotter also_by_field;
		private FontPlotter field_velocity;
		private FontPlotter field_coconut;
		private FontPlotter field_fuel;

		public MoreGamesMenu()
		{
		}

		protected override void Build()
		{
			base.Build();

			this.title_field.Set_String("#MORE_GAMES#");
			this.back_button.container.Visible = true;

			// Every item shares this horizontal centre, so only Y differs between them.
			float pos_x = Definitions.Width * 0.5f;
			int font_id = 5;

			this.tex_velocity = new QuadTexture();
			this.tex_velocity.touch_enabled = true;
			this.tex_velocity.touch_handler += this.Handle_Banner_Tap;
			// Top vertical alignment makes each banner hang down from its PositionY, so it starts
			// just below its caption.
			this.tex_velocity.AlignV = QuadAlign.Top;
			this.tex_velocity.Texture = TextureDefinitions.ID_MORE_VELOCITY;
			this.tex_velocity.PositionX = pos_x;

			this.tex_coconut = new QuadTexture();
			this.tex_coconut.touch_enabled = true;
			this.tex_coconut.touch_handler += this.Handle_Banner_Tap;
			this.tex_coconut.AlignV = QuadAlign.Top;
			this.tex_coconut.Texture = TextureDefinitions.ID_MORE_COCONUT;
			this.tex_coconut.PositionX = pos_x;

			this.tex_fuel = new QuadTexture();
			this.tex_fuel.touch_enabled = true;
			this.tex_fuel.touch_handler += this.Handle_Banner_Tap;
			this.tex_fuel.AlignV = QuadAlign.Top;
			this.tex_fuel.Texture = TextureDefinitions.ID_MORE_FUEL;
			this.tex_fuel.PositionX = pos_x;

			this.field_velocity = new FontPlotter();
			this.field_velocity.font_id = font_id;
			this.field_velocity.align = QuadAlign.Centre;
			this.field_velocity.PositionX = pos_x;
			this.field_velocity.Set_String("#VELOCITY#");

			this.field_coconut = new FontPlotter();
			this.field_coconut.font_id = font_id;
			this.field_coconut.align = QuadAlign.Centre;
			this.field_coconut.PositionX = pos_x;
			this.field_coconut.Set_String("#COCONUT_DODGE#");

			this.field_fuel = new FontPlotter();
			this.field_fuel.font_id = font_id;
			this.field_fuel.align = QuadAlign.Centre;
			this.field_fuel.PositionX = pos_x;
			this.field_fuel.Set_String("#FUEL_TIRACAS#");

			this.also_by_field = new FontPlotter();
			this.also_by_field.font_id = 6;
			this.also_by_field.align = QuadAlign.Centre;
			this.also_by_field.PositionX = pos_x;
			this.also_by_field.Set_String("#ALSO_BY_ELRATOR#");

			// Heading at 0.15 of the height, then captions at 0.25, 0.5 and 0.75, each with its
			// banner 0.09 lower. For a height of 544, the first caption sits at 136 and its banner
			// at about 185.
			this.also_by_field.PositionY = Definitions.Height * 0.15f;

			this.field_velocity.PositionY = Definitions.Height * 0.25f;
			this.tex_velocity.PositionY = Definitions.Height * 0.34f;

			this.field_coconut.PositionY = Definitions.Height * 0.5f;
			this.tex_coconut.PositionY = Definitions.Height * 0.59f;

			this.field_fuel.PositionY = Definitions.Height * 0.75f;
			this.tex_fuel.PositionY = Definitions.Height * 0.84f;

			this.container.Add_Child(this.tex_velocity);
			this.container.Add_Child(this.tex_coconut);
			this.container.Add_Child(this.tex_fuel);
			this.container.Add_Child(this.also_by_field);
			this.container.Add_Child(this.field_velocity);
			this.container.Add_Child(this.field_coconut);
			this.container.Add_Child(this.field_fuel);
		}

		private void Handle_Banner_Tap(object sender, TouchEventArgs e)
		{
			// Only the release phase acts, so each tap awards and launches once rather than on
			// both press and release.
			if (e.touch_type == TouchEventType.TOUCH_UP)
			{
				// Award_Trophy returns early for a trophy already held, so later taps only open
				// the browser.
				TrophyManager.Award_Trophy(TrophyManager.TROPHY_MANIPULATED);

				//  launch url
				string url = null;

				// The sender is compared by reference against the three banner quads, the only
				// objects wired to this handler here.
				if (sender == this.tex_velocity) url = "http://www.game-one.example";
				else if (sender == this.tex_coconut) url = "http://www.game-two.example";
				else if (sender == this.tex_fuel) url = "http://www.studio.example/games/game-three";

				Shell.Action action = Shell.Action.BrowserAction(url);

				// The action is passed by reference to the shell, which performs the browser
				// launch.
				Shell.Execute(ref action);
			}
		}
	}
}

/*
 * Tracks twelve trophies as a static flag array plus two lifetime counters. Trophies are awarded
 * once their thresholds are passed, and everything is persisted through the save system.
 * TrophyManager.Init must run before any other static call, since it creates the flag array.
 * TrophyButton shows one trophy with a frame chosen from its awarded and pressed state. TrophyMenu
 * lays out one button per trophy in a grid, refreshes their awarded state each time the screen is
 * added, and opens the detail screen on tap.
 */
using System.Collections.Generic;
using System.IO;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;

using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;





using Sce.PlayStation.Core.Imaging;

namespace Surge
{
	public class TrophyButton : MenuButton
	{
		private int _trophy_id;
		private bool _awarded;

		public int trophy_id
		{
			get
			{
				return this._trophy_id;
			}

			set
			{
				this._trophy_id = value;

				// Text keys are one-based, so trophy 0 uses suffix 1, matching the keys built in
				// Award_Trophy.
				this.field.Set_String("#TROPHY_SHORT_" + (value + 1).ToString() + "#");
			}
		}
		
		public TrophyButton()
			: base(TextureDefinitions.ID_BUTTON_TROPHY)
		{
			this.field.font_id = 5;
			this.field.ScaleX = this.field.ScaleY = 0.8f;

			this.field.PositionY = 60;
		}

		public bool Awarded
		{
			get
			{
				return this._awarded;
			}

			set
			{
				this._awarded = value;
				// The frame is redrawn at once so it matches the new awarded state.
				this.Update_Texture();
			}
		}

		protected override void Update_Texture()
		{
			// Frames 0 and 1 are for unearned trophies and 2 and 3 for earned ones. Disabled or
			// state 0 gets the lower frame of each pair.
			if (!this._enabled || this.state == 0)
			{
				if (this._awarded)
					this.back.frame = 2;
				else
					this.back.frame = 0;
			}
			else
			{
				if (this._awarded)
					this.back.frame = 3;
				else
					this.back.frame = 1;
			}
		}
	}

	public class TrophyManager
	{
		public const int TROPHY_HERO = 0;
		public const int TROPHY_TAMMETT = 1;

		//  trophy clearance
		public const int TROPHY_CLEARANCE = 2;

		//  trophy upstart
		public const int TROPHY_UPSTART = 3;

		//  trophy certified
		public const int TROPHY_CERTIFIED = 4;

		//  trophy committed
		public const int TROPHY_COMMITTED = 5;

		//  trophy tenatious
		public const int TROPHY_TENACIOUS = 6;

		public const int TROPHY_COMPETENT = 7;

		public const int TROPHY_OUTTHERE = 8;

		public const int TROPHY_ANARCHIST = 9;

		public const int TROPHY_MATH = 10;
		public const int TROPHY_MANIPULATED = 11;
		
		public const int TROPHY_COUNT = 12;

		/// <summary>
		/// Running totals saved and loaded alongside the flags; apart from Read_Data, only the
		/// increment methods change them.
		/// </summary>
		protected static int destroyed_count = 0;
		public static int blocks_destroyed
		{
			get { return TrophyManager.destroyed_count; }
		}

		protected static int vents_count = 0;
		public static int vents_opened
		{
			get { return TrophyManager.vents_count; }
		}

		/// <summary>
		/// One flag per trophy id from 0 to TROPHY_COUNT-1; null until Init.
		/// </summary>
		private static bool[] status;

		public TrophyManager()
		{
		}

		public static void Init()
		{
			TrophyManager.status = new bool[TrophyManager.TROPHY_COUNT];
		}

		public static bool Got_Trophy(int id)
		{
			return TrophyManager.status[id];
		}

		public static void Vent_Opened()
		{
			TrophyManager.vents_count += 1;

			// Past 1000, this check runs on every later vent, but the status test means only the
			// first pass awards.
			if (TrophyManager.vents_count >= 1000)
			{
				//  award vent trophy
				if (!TrophyManager.status[TrophyManager.TROPHY_COMPETENT])
				{
					TrophyManager.Award_Trophy(TrophyManager.TROPHY_COMPETENT);
				}
			}
		}

		public static void Blocks_Destroyed(int count)
		{
			TrophyManager.destroyed_count += count;

			// Both thresholds are checked on every call, and Award_Trophy ignores repeats, so each
			// trophy is awarded once. A single call that adds enough to cross both awards both.
			if (TrophyManager.destroyed_count >= 100000)
			{
				//  award blocks trophy
				TrophyManager.Award_Trophy(TrophyManager.TROPHY_COMMITTED);
			}
			if (TrophyManager.destroyed_count >= 500000)
			{
				//  award blocks trophy
				TrophyManager.Award_Trophy(TrophyManager.TROPHY_TENACIOUS);
			}
		}

		/// <summary>
		/// Returns true only the first time an id is awarded. It sets the flag, shows a popup with
		/// the one-based short text key and saves at once. An id outside 0 to 11 throws on the
		/// array index.
		/// </summary>
		public static bool Award_Trophy(int id)
		{
			if (TrophyManager.Got_Trophy(id))
			{
				return false;
			}
			else
			{
				TrophyManager.status[id] = true;

				PopupManager.Show_Popup(new PopupInfo() { type = PopupType.POPUP_TROPHY, message = "#TROPHY_SHORT_" + (id + 1).ToString() + "#" });
				
				SaveManager.Save();
				return true;
			}
		}

		/// <summary>
		/// Must mirror Write_Data exactly: twelve booleans, then blocks destroyed and vents opened
		/// as 32-bit ints. Init must already have created the array.
		/// </summary>
		public static void Read_Data(BinaryReader reader)
		{
			for (int i = 0; i < TrophyManager.TROPHY_COUNT; i++)
			{
				TrophyManager.status[i] = reader.ReadBoolean();
			}

			TrophyManager.destroyed_count = reader.ReadInt32();
			TrophyManager.vents_count = reader.ReadInt32();
		}

		public static void Write_Data(BinaryWriter writer)
		{
			for (int i = 0; i < TrophyManager.TROPHY_COUNT; i++)
			{
				writer.Write(TrophyManager.status[i]);
			}

			writer.Write(TrophyManager.destroyed_count);
			writer.Write(TrophyManager.vents_count);
		}
	}

	public class TrophyMenu : SurgeMenuScreen
	{
		private List<TrophyButton> buttons;

		/// <summary>
		/// Grid of 4 columns with 5 pixels between cells.
		/// </summary>
		private int columns = 4;
		private int spacing = 5;

		public TrophyMenu()
		{
		}

		protected override void Build()
		{
			base.Build();

			// 12 trophies over 4 columns gives 3 rows; the ceiling keeps room for a partial last
			// row.
			int rows = (int)FMath.Ceiling(TrophyManager.TROPHY_COUNT / (float)this.columns);
			// Each cell is the texture frame width plus 30 pixels wide, and exactly one frame
			// tall.
			float button_width = TextureManager.Instance.Get_Texture_Info(TextureDefinitions.ID_BUTTON_TROPHY).frame_width + 30;
			float button_height = TextureManager.Instance.Get_Texture_Info(TextureDefinitions.ID_BUTTON_TROPHY).frame_height;

			//  start
			float start_x = Definitions.Width * 0.5f + ((button_width + this.spacing) * (this.columns - 1) * -0.5f);
			// The grid is centred: start is the centre minus half the span between the first and
			// last cell centres. With 4 columns, start_x is the centre minus 1.5 times
			// (button_width + 5). Vertically, the grid centres at 0.56 of the screen height.
			float start_y = Definitions.Height * 0.56f + ((button_height + this.spacing) * (rows - 1) * -0.5f);

			this.buttons = new List<TrophyButton>(TrophyManager.TROPHY_COUNT);
			for (int i = 0; i < TrophyManager.TROPHY_COUNT; i++)
			{
				// Buttons fill row by row, so id 5 lands in row 1, column 1.
				int row = i / this.columns;
				int col = i % this.columns;

				//  create button
				TrophyButton button = new TrophyButton();
				button.trophy_id = i;
				button.container.PositionX = start_x + col * (button_width + this.spacing);
				button.container.PositionY = start_y + row * (button_height + this.spacing);
				button.tap_handler += this.Handle_Button_Tap;
				this.buttons.Add(button);

				//  add button
				this.container.Add_Child(button.container);
			}

			this.Set_Title("#TROPHIES#");

			this.back_button.container.Visible = true;
		}

		public override void Added(object data)
		{
			for (int i = 0; i < TrophyManager.TROPHY_COUNT; i++)
			{
				// Refreshed on every Added so trophies won since Build show as earned.
				this.buttons[i].Awarded = TrophyManager.Got_Trophy(this.buttons[i].trophy_id);
			}
		}

		protected override void Handle_Button_Tap(object sender, TouchEventArgs args)
		{
			base.Handle_Button_Tap(sender, args);

			if (sender is TrophyButton)
			{
				TrophyButton button = (TrophyButton)sender;
				// The trophy id goes as the detail screen's data, which TrophyDetailMenu casts
				// back to int.
				this.Push_Screen(SurgeMenus.MENU_TROPHY_DETAIL, button.trophy_id);
			}
		}
	}
}

using System;
using System.Collections.Generic;
using Sce.PlayStation.Core;
using Xunit;

namespace Surge.Tests
{
	/// <summary>
	/// Rules of 001_Surge the game rests on: touches reaching quads through the pillarbox, sheet
	/// frames, bitmap font layouts, localisation and pooled items.
	/// </summary>
	public class EngineTests
	{
		/// <summary>
		/// The game's menu layer, found from what a press on the main menu's Play button hits.
		/// </summary>
		static DisplayList Menu_Layer()
		{
			Game.Boot();
			IDisplay hit = Game.Hit(480, 136);
			Assert.NotNull(hit);
			return Game.Root(hit).root;
		}

		/// <summary>
		/// A touchable square of the given size centred at a design point.
		/// </summary>
		static QuadSimple Square(DisplayContainer container, float x, float y, float size, List<TouchEventType> events)
		{
			QuadSimple quad = new QuadSimple();
			quad.SetWidth(size);
			quad.SetHeight(size);
			quad.PositionX = x;
			quad.PositionY = y;
			quad.touch_enabled = true;
			quad.touch_handler += (sender, args) => events.Add(args.touch_type);
			container.Add_Child(quad);
			return quad;
		}

		[Fact]
		public void Touch_At_A_Screen_Point_Reaches_Only_The_Quad_There()
		{
			DisplayList layer = Menu_Layer();
			DisplayContainer mine = new DisplayContainer();
			List<TouchEventType> shield = new List<TouchEventType>(), near = new List<TouchEventType>(), far = new List<TouchEventType>();
			Square(mine, 598, 360, 2000, shield);
			Square(mine, 200, 600, 60, near);
			Square(mine, 1000, 600, 60, far);
			layer.main_container.Add_Child(mine);
			try
			{
				Game.Frames(1);
				// Design (200, 600) is screen (28 + 200*903/1196, 600*544/720).
				Game.Tap(179, 453);
			}
			finally
			{
				layer.main_container.Remove_Child(mine);
			}
			Assert.Equal(new[] { TouchEventType.TOUCH_DOWN, TouchEventType.TOUCH_UP, TouchEventType.TOUCH_TAP }, near);
			Assert.Empty(far);
			Assert.Empty(shield);
		}

		[Fact]
		public void Touches_Map_Through_The_Pillarbox_To_Design_Units()
		{
			DisplayList layer = Menu_Layer();
			DisplayContainer mine = new DisplayContainer();
			Square(mine, 598, 360, 2000, new List<TouchEventType>());
			layer.main_container.Add_Child(mine);
			try
			{
				Game.Frames(1);
				foreach (int[] p in new[] { new[] { 40, 20 }, new[] { 920, 530 } })
				{
					Game.Script(1, "down " + p[0] + " " + p[1]);
					Vector2 local = layer.main_container.Get_Touch_Position_Local(0);
					Game.Script(1, "up " + p[0] + " " + p[1]);
					Assert.Equal((p[0] - 28) * 1196f / 903f, local.X, 0.5f);
					Assert.Equal(p[1] * 720f / 544f, local.Y, 0.5f);
				}
			}
			finally
			{
				layer.main_container.Remove_Child(mine);
			}
		}

		[Fact]
		public void Sheet_Frames_Run_Row_By_Row_From_The_Top_Left()
		{
			Game.Boot();
			// 1024x1024 in 256x128 frames: 4 columns; frame 27 is column 3 of row 6.
			FrameUV f = TextureManager.Instance.Get_Texture_Info(TextureDefinitions.ID_VENT_RELEASE).frames[27];
			Assert.Equal(new[] { 0.75f, 1f, 0.75f, 0.875f }, new[] { f.u0, f.u1, f.v0, f.v1 });
			// 512 wide in 106 wide frames: 4 whole columns, so frame 5 starts one frame in on row 1.
			TextureInfo blocks = TextureManager.Instance.Get_Texture_Info(TextureDefinitions.ID_GAME_BLOCKS);
			Assert.Equal(16, blocks.frame_count);
			Assert.Equal(106f / 512f, blocks.frames[5].u0, 5);
			Assert.Equal(106f / 512f, blocks.frames[5].v0, 5);
		}

		[Fact]
		public void Bitmap_Font_Layout_Gives_Scaled_Glyphs_And_Atlas_UVs()
		{
			Game.Boot();
			JFontMap plain = FontManager.Instance.Get_Font_Map((int)Fonts.FONT_SPECIAL);
			JFontMap white = FontManager.Instance.Get_Font_Map((int)Fonts.FONT_SPECIAL_WHITE);
			// '1' 32, 'A' 38, 'W' 46 pixels wide in the layout; the white font is drawn at scale 2.
			Assert.Equal(116, plain.Get_Text_Width("1AW"));
			Assert.Equal(232, white.Get_Text_Width("1AW"));
			Assert.Equal(64f, white.Get_Numbers_Char_Width());
			Assert.Equal(128f, white.CharPixelHeight);
			// '0' sits at (776, 0) size 32x64 in a 1024x512 atlas.
			JFontMap.CharData zero = plain.CharSet['0'];
			Assert.Equal(776f / 1024f, zero.UV.Min.X, 5);
			Assert.Equal(808f / 1024f, zero.UV.Max.X, 5);
			Assert.Equal(64f / 512f, zero.UV.Max.Y, 5);
		}

		[Fact]
		public void Keys_Translate_Inline_And_Follow_A_Language_Switch()
		{
			Game.Boot();
			LocalisationManager lm = LocalisationManager.Instance;
			int changes = 0;
			EventHandler<EventArgs> counter = (sender, args) => changes++;
			lm.language_change_handler += counter;
			try
			{
				Assert.Equal("Play - Main Menu", LocalisationManager.Translate_String("#PLAY# - #MAIN_MENU#"));
				lm.elected_language = "de";
				Assert.Equal("Spielen - Hauptmenü", LocalisationManager.Translate_String("#PLAY# - #MAIN_MENU#"));
				Assert.Equal(1, changes);
			}
			finally
			{
				lm.elected_language = "en";
				lm.language_change_handler -= counter;
			}
			// System fonts are built with every language's extra characters.
			Assert.True(FontManager.Instance.Get_Font_Map((int)Fonts.FONT_MAIN).CharSet.ContainsKey('ü'));
		}

		[Fact]
		public void Bucket_Hands_Out_Reset_Items()
		{
			Game.Boot();
			DisplayBucket<QuadTexture> bucket = new DisplayBucket<QuadTexture>(1);
			QuadTexture quad = bucket.Get();
			quad.colour[3] = 0.2f;
			quad.PositionX = 50;
			bucket.Pool(quad);
			Assert.Same(quad, bucket.Get());
			Assert.Equal(1f, quad.colour[3]);
			Assert.Equal(0f, quad.PositionX);
		}
	}
}

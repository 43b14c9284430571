/*
 * Checks engine rules on the one game that Game boots for the whole run. Touches enter as 960x544
 * screen pixels, cross the pillarboxed 1196x720 design screen and reach quads added to the live
 * menu layer. Sheets, font maps, localisation, pools, cameras, depths, menus and quad shapes are
 * built or fetched directly and probed. Every later test runs on the same game, so tests that
 * attach displays to the menu layer detach them in finally. Tests that change the language or the
 * localisation instance put them back. Touches are InputScript lines fed through Game.Script, one
 * command per frame.
 */
using System;
using System.Collections.Generic;
using Sce.PlayStation.Core;
using Xunit;

namespace Surge.Tests
{
	/// <summary>
	/// Rules of the engine the game rests on: touches reaching quads through the pillarbox, sheet
	/// frames, bitmap font layouts, localisation, pooled items, camera and depth matrices, menu stacking
	/// and quad shapes.
	/// </summary>
	public class EngineTests
	{
		/// <summary>
		/// The game's menu layer, found from what a press on the main menu's Play button hits.
		/// </summary>
		static DisplayList Menu_Layer()
		{
			Game.Boot();
			// (480, 136) is the main menu's Play button; Game.Hit presses there and slides off
			// before lifting, so the menu layer is found without opening the Play screen.
			IDisplay hit = Game.Hit(480, 136);
			Assert.NotNull(hit);
			// Root walks up to the hit list's main container, and its root field is the
			// DisplayList the tests attach displays to.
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
			// Each touch event appends its type, so a test can compare the whole sequence a quad
			// received.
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
			// The shield is centred on the design screen (598, 360 is half of 1196x720) and is
			// 2000 wide, so it lies under every touch. It is added before the two 60-unit squares
			// that sit over it.
			Square(mine, 598, 360, 2000, shield);
			Square(mine, 200, 600, 60, near);
			Square(mine, 1000, 600, 60, far);
			// Attaching to the live menu layer sends the touches through the game's own touch
			// path; the finally below detaches it again for later tests.
			layer.main_container.Add_Child(mine);
			try
			{
				// One frame first lets the new squares pass through an update and a render before
				// the touch is scripted.
				Game.Frames(1);
				// Design (200, 600) is screen (28 + 200*903/1196, 600*544/720).
				Game.Tap(179, 453);
			}
			finally
			{
				layer.main_container.Remove_Child(mine);
			}
			// Only the square at the touched point sees the press, with down, up and tap in that
			// order. The shield under it gets nothing, and so does the square at design x 1000,
			// about screen x 783.
			Assert.Equal(new[] { TouchEventType.TOUCH_DOWN, TouchEventType.TOUCH_UP, TouchEventType.TOUCH_TAP }, near);
			Assert.Empty(far);
			Assert.Empty(shield);
		}

		[Fact]
		public void Touches_Map_Through_The_Pillarbox_To_Design_Units()
		{
			DisplayList layer = Menu_Layer();
			DisplayContainer mine = new DisplayContainer();
			// A full-screen square gives the touch something to land on; its events are not
			// checked.
			Square(mine, 598, 360, 2000, new List<TouchEventType>());
			layer.main_container.Add_Child(mine);
			try
			{
				Game.Frames(1);
				foreach (int[] p in new[] { new[] { 40, 20 }, new[] { 920, 530 } })
				{
					// Script(1, ...) runs the down line's frame plus one more, so the touch is
					// live when the local position is read.
					Game.Script(1, "down " + p[0] + " " + p[1]);
					Vector2 local = layer.main_container.Get_Touch_Position_Local(0);
					Game.Script(1, "up " + p[0] + " " + p[1]);
					// The screen has 28 pixels of pillarbox on the left and 903 pixels of picture
					// across. For (40, 20) that gives x = 12 * 1196 / 903 ≈ 15.9 and y = 20 * 720
					// / 544 ≈ 26.5. For (920, 530) it gives about 1181.4 and 701.5, each within
					// 0.5.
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
			// u runs from 3 * 256 / 1024 = 0.75 to 1, and v runs from 6 * 128 / 1024 = 0.75 to 7 *
			// 128 / 1024 = 0.875.
			Assert.Equal(new[] { 0.75f, 1f, 0.75f, 0.875f }, new[] { f.u0, f.u1, f.v0, f.v1 });
			// 512 wide in 106 wide frames: 4 whole columns, so frame 5 starts one frame in on row 1.
			TextureInfo blocks = TextureManager.Instance.Get_Texture_Info(TextureDefinitions.ID_GAME_BLOCKS);
			// 16 is four rows of four columns; the 88 pixels left after four 106-wide frames hold
			// no frame.
			Assert.Equal(16, blocks.frame_count);
			Assert.Equal(106f / 512f, blocks.frames[5].u0, 5);
			// Frame 5 is row 1, column 1, so both its u0 and its v0 lie one 106-pixel frame in
			// from the edge of 512.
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
			// Drawing at scale 2 doubles the 32-wide digits to 64 and the 64-pixel glyph height to
			// 128.
			Assert.Equal(64f, white.Get_Numbers_Char_Width());
			Assert.Equal(128f, white.CharPixelHeight);
			// '0' sits at (776, 0) size 32x64 in a 1024x512 atlas.
			JFontMap.CharData zero = plain.CharSet['0'];
			// u runs from 776 / 1024 ≈ 0.758 to (776 + 32) / 1024 ≈ 0.789, and v ends at 64 / 512
			// = 0.125, so the glyph sits in the atlas's top row.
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
				// Translate_String replaces each #KEY# in place and keeps the text between the
				// keys.
				Assert.Equal("Play - Main Menu", LocalisationManager.Translate_String("#PLAY# - #MAIN_MENU#"));
				lm.elected_language = "de";
				// Setting elected_language changes every later translation and raises
				// language_change_handler exactly once, as the count shows.
				Assert.Equal("Spielen - Hauptmenü", LocalisationManager.Translate_String("#PLAY# - #MAIN_MENU#"));
				Assert.Equal(1, changes);
			}
			finally
			{
				// Switching back to English fires the handler again after the count was checked;
				// only then is the counter removed, so it does not outlive the test.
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
			// The bucket holds one item, so Get after Pool hands back the same instance. It comes
			// back with alpha 1 and position 0 instead of the values set before pooling.
			Assert.Same(quad, bucket.Get());
			Assert.Equal(1f, quad.colour[3]);
			Assert.Equal(0f, quad.PositionX);
		}

		[Fact]
		public void Camera_Height_Set_Later_Flips_Y_Like_A_Camera_Made_With_It()
		{
			// One camera is built with height 544, the other with 100 and then given 544 through
			// the Height setter. After UpdateMatrices both must send the origin to the same clip Y
			// within 4 decimals.
			Camera2D made = new Camera2D(960, 544), changed = new Camera2D(960, 100);
			changed.Height = 544;
			made.UpdateMatrices();
			changed.UpdateMatrices();
			Vector4 top_left = new Vector4(0, 0, 0, 1);
			Assert.Equal((made.GetWVP(Matrix4.Identity) * top_left).Y, (changed.GetWVP(Matrix4.Identity) * top_left).Y, 4);
		}

		[Fact]
		public void A_Child_Inserted_First_Moves_Its_Siblings_Matrices_To_Their_New_Depths()
		{
			Game.Boot();
			DisplayContainer mine = new DisplayContainer(), box = new DisplayContainer();
			QuadSimple quad = new QuadSimple();
			mine.transform = Matrix4.Identity;
			mine.Add_Child(box);
			mine.Add_Child(quad);
			Camera2D camera = new Camera2D(960, 544);
			mine.Pre_Render(camera, true, false);
			// Inserting at index 0 moves box and quad one place down; the second Pre_Render must
			// carry that move into their matrices.
			mine.Add_Child_At(new DisplayContainer(), 0);
			mine.Pre_Render(camera, true, false);
			// The Z each transform gives the origin must equal the Depth the child now reports, so
			// depth and matrix agree after the move.
			Assert.Equal(box.Depth, (box.transform * new Vector4(0, 0, 0, 1)).Z);
			Assert.Equal(quad.Depth, (quad.transform * new Vector4(0, 0, 0, 1)).Z);
		}

		[Fact]
		public void Wrapped_Text_With_A_Word_Wider_Than_The_Box_Takes_One_Line_Per_Line()
		{
			Game.Boot();
			FontPlotter text = new FontPlotter();
			text.font_id = (int)Fonts.FONT_MAIN;
			text.Set_Multiline(true);
			// A box 10 wide is narrower than WIDE, so each word overflows its line. The height
			// must still be two lines, one per newline-separated line, with none added by
			// wrapping.
			text.Set_Width(10);
			text.Set_String("WIDE\nWIDE");
			Assert.Equal(2 * FontManager.Instance.Get_Font_Map(text.font_id).CharPixelHeight, text.Get_Height());
		}

		[Fact]
		public void Line_Takes_A_Colour()
		{
			Line line = new Line();
			// 0x80FF0000 is read as alpha 0x80 followed by red 0xFF. colour holds red, green,
			// blue, alpha, so alpha is 128 / 255 ≈ 0.502.
			line.SetColour(0x80FF0000u);
			Assert.Equal(new[] { 1f, 0f, 0f, 128f / 255f }, line.colour);
		}

		[Fact]
		public void Popping_Back_To_A_See_Through_Menu_Shows_The_Menu_Under_It()
		{
			Game.Boot();
			MenuStack stack = new MenuStack();
			stack.Init(new DisplayList(null));
			MenuScreen[] menus = { new MenuScreen(), new MenuScreen(), new MenuScreen() };
			for (int i = 0; i < menus.Length; i++) stack.Register_Menu(i, menus[i]);
			menus[1].See_Through = true;
			stack.Push_Menu(0);
			stack.Push_Menu(1);
			stack.Push_Menu(2);
			// With 2 popped, see-through menu 1 is on top again, so menu 0 beneath it must be
			// visible as well.
			stack.Pop_Menu();
			Assert.True(menus[0].container.Visible);
		}

		[Fact]
		public void Touch_Expansion_Of_One_Side_Moves_Only_That_Side()
		{
			Game.Boot();
			QuadSimple quad = new QuadSimple();
			quad.SetWidth(10);
			// Expanding side 0 by 2 must move only the left corners, to -10, while the right ones
			// stay at 5.
			quad.Set_Touch_Expansion(0, 2f);
			// touch_points holds three floats per vertex, so indices 0, 3, 6, 9, 12 and 15 are the
			// x values of the six vertices of the two triangles.
			float[] p = quad.touch_points;
			// Vertices 0, 1, 2 then 0, 2, 3: x of the left corners is -10, of the right ones 5.
			Assert.Equal(new[] { -10f, 5f, 5f, -10f, 5f, -10f }, new[] { p[0], p[3], p[6], p[9], p[12], p[15] });
		}

		[Fact]
		public void Height_Without_Vertical_Alignment_Keeps_The_Bottom_Edge()
		{
			Game.Boot();
			QuadSimple quad = new QuadSimple();
			quad.AlignV = QuadAlign.None;
			quad.SetHeight(10);
			// Vertices 0 and 1 at y 9 and vertices 2 and 3 at -1 are ten apart, matching the new
			// height.
			Assert.Equal(new[] { 9f, 9f, -1f, -1f }, new[] { quad.GetVertexPosition(0, 1), quad.GetVertexPosition(1, 1), quad.GetVertexPosition(2, 1), quad.GetVertexPosition(3, 1) });
		}

		[Fact]
		public void Sheet_With_Frames_Wider_Than_The_Texture_Has_One_Frame()
		{
			TextureInfo info = new TextureInfo(64, 64, 128, 64);
			// Frames 128 wide do not fit even once into 64, yet the sheet must still have one
			// frame, starting at u 0.
			Assert.Equal(1, info.frame_count);
			Assert.Equal(0f, info.frames[0].u0);
		}

		[Fact]
		public void Pixel_Positions_Map_To_Local_Like_Touches_There()
		{
			DisplayList layer = Menu_Layer();
			DisplayContainer mine = new DisplayContainer();
			QuadSimple quad = Square(mine, 598, 360, 2000, new List<TouchEventType>());
			layer.main_container.Add_Child(mine);
			// Gives the layer the main container's inverse matrix, so the layer's own conversions
			// can be compared like the others.
			layer.wvp_inv = layer.main_container.wvp_inv;
			try
			{
				Game.Frames(1);
				// The finger stays down through the checks and is lifted in finally.
				Game.Script(1, "down 40 20");
				// The touch's pixel on the 1196x720 design screen shown in the viewport.
				TouchReference at = TouchManager.Instance.Get_Touch(0);
				foreach (IDisplay display in new IDisplay[] { layer, mine, quad })
				{
					// Each display converts the touch once by touch index and once by the touch's
					// design-screen pixel; the two must agree within half a unit.
					Vector2 touch = display.Get_Touch_Position_Local(0), pixel = display.Get_Touch_Position_Local(new Vector2(at.current_screen_x, at.current_screen_y));
					Assert.Equal(touch.X, pixel.X, 0.5f);
					Assert.Equal(touch.Y, pixel.Y, 0.5f);
				}
			}
			finally
			{
				// Lifting here, as well as removing the squares, leaves no finger down for later
				// tests.
				Game.Script(1, "up 40 20");
				layer.main_container.Remove_Child(mine);
			}
		}

		[Fact]
		public void Item_Without_A_Language_Takes_No_Text_From_The_Next_Item()
		{
			Game.Boot();
			string file = System.IO.Path.GetTempFileName();
			// Item A has no Italian entry, while item B, next in the file, has one. The asserts
			// check that A stays without one and that B keeps its own texts.
			System.IO.File.WriteAllText(file, "<localisation><data><en c=\"\"/><fr c=\"\"/><it c=\"\"/><de c=\"\"/><es c=\"\"/></data>"
				+ "<item key=\"A\"><en t=\"a\"/><fr t=\"a-fr\"/><de t=\"a-de\"/><es t=\"a-es\"/></item>"
				+ "<item key=\"B\"><en t=\"b\"/><fr t=\"b-fr\"/><it t=\"b-it\"/><de t=\"b-de\"/><es t=\"b-es\"/></item></localisation>");
			LocalisationManager kept = LocalisationManager.Instance;
			// The shared instance is emptied while the file's manager is built and restored in
			// finally, so later tests keep the booted game's translations.
			LocalisationManager.Instance = null;
			try
			{
				LocalisationManager lm = new LocalisationManager(file);
				Assert.False(lm.Does_Translation_Exist("A", "it"));
				Assert.Equal("a-de", lm.Get_Translation("A", "de"));
				Assert.Equal("b-it", lm.Get_Translation("B", "it"));
				Assert.Equal("b", lm.Get_Translation("B", "en"));
			}
			finally
			{
				LocalisationManager.Instance = kept;
			}
		}
	}
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using Online;
using Xunit;

namespace Surge.Tests
{
	/// <summary>
	/// Playing, as a player plays: touches at the places README.md gives (960x544 screen pixels) on
	/// the program booted as the start command boots it. What the screen shows (menu texts, tiles
	/// and their colours, the HUD score) is read from the display lists the touches reach.
	/// </summary>
	[Collection("OnlineManager")]
	public class PlayTests : IDisposable
	{
		const int MID_X = 480, MAIN_PLAY_Y = 136, PRE_PLAY_Y = 354, PAUSE_X = 561, PAUSE_Y = 23;
		const int RESUME_Y = 228, RESTART_Y = 302, MAIN_MENU_Y = 375, YES_Y = 296, NO_Y = 375;
		const int OVER_OK_Y = 397, SUBMIT_OK_Y = 408, TUT_OK_Y = 435, BACK_X = 120, BACK_Y = 52;
		static DisplayContainer tile_root, hud_root;
		StringWriter console = new StringWriter();
		TextWriter was = Console.Out;
		Level_Tile_Distribution_Table level_0 = GameDefinitions.tile_probabilities[0];

		public PlayTests()
		{
			Game.Boot();
			Console.SetOut(TextWriter.Synchronized(console));
			Assert.Equal(T("#MAIN_MENU#"), Title());
		}

		public void Dispose()
		{
			Console.SetOut(was);
			GameDefinitions.tile_probabilities[0] = level_0;
		}

		static string T(string keys) { return Game.T(keys); }

		/// <summary>Screen pixel of a tile cell: side 0 left, 1 right; column 0 is the outer one.</summary>
		static int X(int side, int column) { return (int)Math.Round(28 + Design_X(side, column) * 903f / 1196f); }
		static int Y(int row) { return (int)Math.Round(Design_Y(row) * 544f / 720f); }
		static float Design_X(int side, int column) { return 83 + 103 * (side == 0 ? column : 10 - column); }
		static float Design_Y(int row) { return 127 + 103 * row; }
		static int Vent_X(int side) { return side == 0 ? 60 : 899; }

		static void Tap(int x, int y) { Game.Tap(x, y); }

		static List<FontPlotter> Fields() { return Game.Menu_Fields(); }

		static string Title() { return Fields().Select(f => f.Get_String()).FirstOrDefault(); }

		/// <summary>The landed tiles shown, by (side, row, column): their block quads.</summary>
		static Dictionary<(int, int, int), QuadTexture> Board()
		{
			List<QuadTexture> quads = new List<QuadTexture>();
			Game.Collect(tile_root, quads);
			Dictionary<(int, int, int), QuadTexture> board = new Dictionary<(int, int, int), QuadTexture>();
			foreach (QuadTexture q in quads.Where(q => q.Texture == TextureDefinitions.ID_GAME_BLOCKS))
				for (int s = 0; s < 2; s++)
					for (int r = 0; r < 6; r++)
						for (int c = 0; c < 4; c++)
							if (Math.Abs(q.PositionX - Design_X(s, c)) < 1 && Math.Abs(q.PositionY - Design_Y(r)) < 1) board[(s, r, c)] = q;
			return board;
		}

		/// <summary>Available tiles (not dimmed), grouped by colour.</summary>
		static List<List<(int, int, int)>> Colour_Groups()
		{
			return Board().Where(b => b.Value.colour[0] > 0.9f && b.Value.frame < GameDefinitions.COLOUR_COUNT)
				.GroupBy(b => b.Value.frame).Select(g => g.Select(b => b.Key).ToList()).OrderByDescending(g => g.Count).ToList();
		}

		static string Score_Shown()
		{
			List<FontPlotter> fields = new List<FontPlotter>();
			Game.Collect(hud_root, fields);
			return fields.First(f => f.font_id == 1 && Math.Abs(f.PositionX - Definitions.Width * 0.32f) < 1).Get_String();
		}

		static void Chain(params (int s, int r, int c)[] cells)
		{
			List<string> lines = new List<string> { "down " + X(cells[0].s, cells[0].c) + " " + Y(cells[0].r) };
			foreach (var cell in cells.Skip(1)) lines.Add("move " + X(cell.s, cell.c) + " " + Y(cell.r));
			var last = cells[cells.Length - 1];
			lines.Add("up " + X(last.s, last.c) + " " + Y(last.r));
			Game.Script(30, lines.ToArray());
		}

		static void Swipe_Vents(int side, int from, int to)
		{
			List<string> lines = new List<string> { "down " + Vent_X(side) + " " + Y(from) };
			for (int r = from + 1; r <= to; r++) lines.Add("move " + Vent_X(side) + " " + Y(r));
			lines.Add("up " + Vent_X(side) + " " + Y(to));
			Game.Script(10, lines.ToArray());
		}

		void Until(Func<bool> done, int seconds = 10)
		{
			for (int i = 0; i < seconds * 60 && !done(); i++) Game.Frames(1);
			Assert.True(done(), "not within " + seconds + " s:\n" + console);
		}

		/// <summary>Main menu PLAY, pre-game PLAY, then the drop-in of the board.</summary>
		void Start_Game(bool tutorial)
		{
			GameDefinitions.DO_TUTORIAL = tutorial;
			Tap(MID_X, MAIN_PLAY_Y);
			Assert.Equal(T("#PLAY#"), Title());
			Tap(MID_X, PRE_PLAY_Y);
			Game.Frames(90);
			if (tile_root == null) tile_root = Game.Root(Game.Hit(X(0, 2), Y(5)));
			if (hud_root == null) hud_root = Game.Root(Game.Hit(PAUSE_X, PAUSE_Y));
		}

		void Quit_Game()
		{
			Tap(PAUSE_X, PAUSE_Y);
			Tap(MID_X, MAIN_MENU_Y);
			Assert.Equal(T("#MAIN_MENU_Q#"), Title());
			Tap(MID_X, YES_Y);
			Assert.Equal(T("#MAIN_MENU#"), Title());
			Assert.Equal(SoundDefinitions.ID_BGM_MENU, SoundManager.Current_BGM);
		}

		/// <summary>Chains a colour's available tiles, biggest group first; false when there is none.</summary>
		static bool Chain_A_Colour()
		{
			List<List<(int, int, int)>> groups = Colour_Groups();
			if (groups.Count == 0 || groups[0].Count < 2) return false;
			Chain(groups[0].ToArray());
			return true;
		}

		/// <summary>Clears boards colour by colour until done; false to go on.</summary>
		bool Clear_Until(string message)
		{
			if (console.ToString().Contains(message)) return true;
			if (!Chain_A_Colour()) Game.Frames(30);
			return false;
		}

		[Fact]
		public void Playing_Fills_Both_Boards_Starts_The_Music_And_Scores_A_Chain()
		{
			Start_Game(false);
			Assert.Equal(SoundDefinitions.ID_BGM_MAIN, SoundManager.Current_BGM);
			Assert.Equal(48, Board().Count);
			Assert.Equal("0", Score_Shown());
			// level 0 has plain tiles only and no vent is open: 2 tiles x 2 x 100
			(int, int, int)[] pair = Colour_Groups().First(g => g.Count >= 2).Take(2).ToArray();
			Chain(pair);
			Assert.Equal("400", Score_Shown());
			Assert.False(Board().ContainsKey(pair[0]) || Board().ContainsKey(pair[1]));
			Quit_Game();
		}

		[Fact]
		public void A_Chain_Of_One_Or_Of_Two_Colours_Scores_Nothing_And_A_Full_Row_Keeps_Its_Vent_Shut()
		{
			Start_Game(false);
			List<List<(int, int, int)>> groups = Colour_Groups();
			Chain(groups[0][0]);
			// a second colour after a started chain breaks it
			Chain(groups[0][0], groups[0][1], groups[1][0]);
			int vents = TrophyManager.vents_opened;
			Swipe_Vents(0, 0, 5);
			Swipe_Vents(1, 0, 5);
			Assert.Equal("0", Score_Shown());
			Assert.Equal(48, Board().Count);
			Assert.Equal(vents, TrophyManager.vents_opened);
			Quit_Game();
		}

		[Fact]
		public void First_Game_Runs_The_Tutorial_To_The_End_And_Saves_It_Done()
		{
			// the flood after the tutorial may hold x2 tiles, whose block tutorial shows once
			GameDefinitions.tile_probabilities[0] = new Level_Tile_Distribution_Table(0.5f, 0, 0, 0, 0, 0, 1, 0, 0);
			GameDefinitions.BLOCK_TUTORIALS[2] = false;
			Start_Game(true);
			Assert.Contains("show message : #TUTORIAL_TEXT_1#", console.ToString());
			// pairs, colours, a chain, a face: each stage is its board cleared
			Until(() => Clear_Until("#TUTORIAL_TEXT_6#"), 30);
			Tap(MID_X, TUT_OK_Y);
			Tap(MID_X, TUT_OK_Y);
			Assert.Contains("#TUTORIAL_TEXT_6A#", console.ToString());
			int vents = TrophyManager.vents_opened;
			Game.Frames(60);
			Assert.True(Chain_A_Colour());
			Swipe_Vents(0, 0, 5);
			Swipe_Vents(1, 0, 5);
			Assert.Equal(vents + 12, TrophyManager.vents_opened);
			// the gauges drain, then the vent bonus stage drops 20 tiles locked until rows 0 and 1 pair
			Until(() => Board().Count == 20);
			Swipe_Vents(0, 0, 1);
			Swipe_Vents(1, 0, 1);
			// the bonus board, then the timed round of random tiles, to the star selector
			Until(() => Clear_Until("#TUTORIAL_TEXT_15#"), 90);
			Until(() => console.ToString().Contains("#TUTORIAL_TEXT_19#"));
			Assert.False(GameDefinitions.DO_TUTORIAL);
			Assert.Equal(0, Game.Save_File()[36]);
			Until(Block_Tutorial_Shown);
			Tap(MID_X, TUT_OK_Y);
			Assert.True(GameDefinitions.BLOCK_TUTORIALS[2]);
			Assert.Equal(1, Game.Save_File()[37 + 2]);
			Quit_Game();
		}

		static bool Block_Tutorial_Shown()
		{
			List<FontPlotter> fields = new List<FontPlotter>();
			Game.Collect(hud_root, fields);
			return fields.Any(f => f.Get_String() == T("#TUTORIAL_BLOCKS_TITLE_2#"));
		}

		[Fact]
		public void Pause_Stops_Time_And_Music_And_Its_Menu_Resumes_Restarts_And_Quits()
		{
			Start_Game(false);
			Chain(Colour_Groups().First(g => g.Count >= 2).Take(2).ToArray());
			Tap(PAUSE_X, PAUSE_Y);
			Assert.Equal(T("#PAUSED#"), Title());
			Assert.False(Time.Is_Game_Timer_Running);
			Assert.True(SoundManager.Music_Paused);
			Tap(MID_X, RESUME_Y);
			Assert.True(Time.Is_Game_Timer_Running);
			Assert.False(SoundManager.Music_Paused);
			Assert.Equal("400", Score_Shown());
			Tap(PAUSE_X, PAUSE_Y);
			Tap(MID_X, RESTART_Y);
			Assert.Equal(T("#RESTART_Q#"), Title());
			Tap(MID_X, NO_Y);
			Assert.Equal(T("#PAUSED#"), Title());
			Tap(MID_X, RESTART_Y);
			Tap(MID_X, YES_Y);
			Game.Frames(90);
			Assert.True(Time.Is_Game_Timer_Running);
			Assert.Equal(SoundDefinitions.ID_BGM_MAIN, SoundManager.Current_BGM);
			Assert.Equal("0", Score_Shown());
			Assert.Equal(48, Board().Count);
			Quit_Game();
		}

		[Fact]
		public void Game_Over_Asks_A_Name_Of_3_To_14_Letters_Posts_It_And_The_Leaderboard_Marks_It()
		{
			Game.Reconnect();
			Start_Game(false);
			Chain(Colour_Groups().First(g => g.Count >= 2).Take(2).ToArray());
			// no name saved yet: the submit screen asks for one
			ScoreManager.local_name = "";
			// a long stall of the game clock: pressure builds 1 a second to 100 on both gauges
			Time.prev_game_time -= 100;
			Game.Frames(2);
			Assert.Equal(T("#GAME_OVER#"), Title());
			// the score, the previous best and a tip
			List<string> over = Fields().Select(f => f.Get_String()).ToList();
			int score = int.Parse(over.First(f => f.Length > 0 && char.IsDigit(f[0])).Replace(",", ""));
			Assert.Equal(400, score);
			Assert.Contains(over, f => f.StartsWith(T("#TIP_TITLE#")));
			Tap(MID_X, OVER_OK_Y);
			Game.Script(5, "text ab");
			Assert.Contains(T("#ERROR_TOOSHORT#"), Fields().Select(f => f.Get_String()));
			Tap(MID_X, SUBMIT_OK_Y);
			Game.Script(5, "text abcdefghijklmno");
			Assert.Contains(T("#ERROR_TOOLONG#"), Fields().Select(f => f.Get_String()));
			Tap(MID_X, SUBMIT_OK_Y);
			Game.Script(5, "text Surgeon");
			Until(() => Title() == T("#LEADERBOARDS#") && Fields().Any(f => f.Get_String() == "Surgeon"));
			Assert.DoesNotContain("name=ab&", console.ToString());
			Assert.DoesNotContain("name=abcdefghijklmno&", console.ToString());
			Assert.Contains("add_score.php?name=Surgeon&level=1&time=" + score + "&", console.ToString());
			FontPlotter row = Fields().First(f => f.Get_String() == "Surgeon");
			Assert.Equal(new[] { 1f, 0xD8 / 255f, 0f }, row.colour.Take(3));
			string board = new HttpClient().GetStringAsync(Game.url + "get_scores.php?level=1&offset=0&count=100&id=" + OnlineManager.instance.device_id).Result;
			Assert.Matches("<name>Surgeon</name><time>[0-9]+</time><isPlayer>true</isPlayer>", board);
			Tap(BACK_X, BACK_Y);
			Assert.Equal(T("#MAIN_MENU#"), Title());
			byte[] save = Game.Save_File();
			Assert.True(ScoreManager.Get_Best_Local_Score() >= score);
			Assert.Equal(ScoreManager.Get_Best_Local_Score(), BitConverter.ToInt32(save, 8));
			Assert.Equal("Surgeon", new BinaryReader(new MemoryStream(save, 45, save.Length - 45)).ReadString());
		}

	}
}

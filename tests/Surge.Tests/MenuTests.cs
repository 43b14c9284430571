/*
 * Drives the booted game's menus as a player would, with scripted touches at screen pixels. Each
 * test checks the texts on the top menu screen, bytes of the save file or console output. Every
 * test starts from the main menu, backing out of screens left over, and Dispose asserts it ends
 * there again, since all tests share one game. Own_Server points the online client at a private
 * score server for a single test and restores the client, its id file and the local scores
 * afterwards. Waits for work spread over frames go through Until, which runs frames until a
 * condition holds.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using Online;
using Xunit;

namespace Surge.Tests
{
	/// <summary>
	/// The menu screens and the state they keep, driven by touches at the places README.md gives
	/// (960x544 screen pixels) on the program booted as the start command boots it. What a screen
	/// shows is read from the visible texts of the menu on top of the menu layer's stack.
	/// </summary>
	[Collection("OnlineManager")]
	public class MenuTests : IDisposable
	{
		/// <summary>
		/// Back sits at the top left. The four Y values are the main-menu buttons below Play, all
		/// pressed at x 480.
		/// </summary>
		const int BACK_X = 120, BACK_Y = 52;
		const int LEADERBOARDS_Y = 220, TROPHIES_Y = 304, INSTRUCTIONS_Y = 388, OPTIONS_Y = 471;
		// game.dat: volumes, best score, language at 12, trophies at 16, counters, tutorial at 36, block tutorials, name
		const int LANGUAGE_AT = 12, TROPHIES_AT = 16, TUTORIAL_AT = 36;

		public MenuTests()
		{
			// Boot returns at once after the first test, so every test finds the same running
			// game.
			Game.Boot();
			// a test that failed half way leaves its screens: back out of them
			for (int i = 0; i < 4 && Shown()[0] != T("#MAIN_MENU#"); i++) Back();
		}

		public void Dispose()
		{
			// Each test must leave the main menu showing; one that stops on another screen fails
			// here.
			Assert.Equal(T("#MAIN_MENU#"), Shown()[0]);
		}

		static string T(string keys) { return Game.T(keys); }

		/// <summary>
		/// Down and up on consecutive frames, then four settle frames: six frames in all.
		/// </summary>
		static void Touch(int x, int y) { Game.Script(4, "down " + x + " " + y, "up " + x + " " + y); }

		static void Back() { Touch(BACK_X, BACK_Y); }

		/// <summary>
		/// Presses at (x, y) and returns what the touch hit, then lets go.
		/// </summary>
		static IDisplay Press(int x, int y)
		{
			// The hit is read one frame after the down, while the finger is still pressed; the up
			// line and four more frames then finish the tap.
			Game.Script(1, "down " + x + " " + y);
			IDisplay hit = TouchManager.Instance.Get_Touch(0).current_hit as IDisplay;
			Game.Script(4, "up " + x + " " + y);
			return hit;
		}

		static List<string> Shown() { return Game.Menu_Fields().Select(f => f.Get_String()).ToList(); }

		static void Until(Func<bool> done)
		{
			// 600 frames of 1/60 s each make ten seconds of game time. On failure the message
			// lists what the screen shows.
			for (int i = 0; i < 600 && !done(); i++) Game.Frames(1);
			Assert.True(done(), "not within 10 s: " + string.Join(" | ", Shown()));
		}

		/// <summary>
		/// What the program prints while action runs.
		/// </summary>
		static string Console_Of(Action action)
		{
			TextWriter was = Console.Out;
			StringWriter text = new StringWriter();
			// A synchronized writer takes writes from any thread in turn, and the old writer is
			// restored even when the action throws.
			Console.SetOut(TextWriter.Synchronized(text));
			try { action(); }
			finally { Console.SetOut(was); }
			return text.ToString();
		}


		/// <summary>
		/// The online client signed in at a score server stand-in of its own (running or not),
		/// with its device id in a file of its own, so the run's shared server and player keep
		/// their rows; on dispose the client, the scores and the local best go back as they were.
		/// </summary>
		sealed class Own_Server : IDisposable
		{
			ScoreServer.Server server = new ScoreServer.Server();
			bool running;
			/// <summary>
			/// The port is only known to be free now, and it is listened on only when running is
			/// set; otherwise nothing answers there.
			/// </summary>
			public string url = "http://127.0.0.1:" + Game.Free_Port() + "/";
			/// <summary>
			/// These initializers run before the constructor changes anything, so they hold the
			/// id-file path, local best, sent flag and name for Dispose to restore.
			/// </summary>
			string save_file = OnlineDefinitions.SAVE_FILE;
			int best = ScoreManager.Get_Best_Local_Score();
			bool sent = ScoreManager.sent_better_local;
			string name = ScoreManager.local_name;

			public Own_Server(bool running)
			{
				this.running = running;
				// The third ':'-separated part of url is "PORT/", trimmed of its slash to get the
				// port number.
				if (running) server.Start(int.Parse(url.Split(':')[2].TrimEnd('/')));
				OnlineDefinitions.SAVE_FILE = Path.Combine(Game.documents, "own-online.xml");
				// Removing the private id file leaves the client no kept device id for this
				// server.
				File.Delete(OnlineDefinitions.SAVE_FILE);
				ScoreManager.Set_Best_Local_Score(0);
				Connect();
			}

			public void Connect()
			{
				OnlineManager.instance.Connect(url);
				// Sign-in completes over frames; Until waits for signing_in to clear, whether
				// sign-in succeeded or failed.
				Until(() => !OnlineManager.instance.signing_in);
				// The score data is then reset and read again for this server.
				ScoreManager.Reset_Score_Data();
				ScoreManager.Init();
			}

			public string Get(string query) { return new HttpClient().GetStringAsync(url + query).Result; }

			/// <summary>
			/// Registers a new device over HTTP and returns the id inside deviceID.
			/// </summary>
			public string Register() { return Regex.Match(Get("register.php?"), "<deviceID>(.*)</deviceID>").Groups[1].Value; }

			/// <summary>
			/// The server takes time as the score, keeps each device's highest and renames the row
			/// on every call.
			/// </summary>
			public void Add_Score(string id, string player, int score) { Get("add_score.php?id=" + id + "&name=" + player + "&time=" + score); }

			public void Dispose()
			{
				if (running) server.Stop();
				File.Delete(OnlineDefinitions.SAVE_FILE);
				OnlineDefinitions.SAVE_FILE = save_file;
				// The transaction timeout goes back to 20000 ms.
				Transaction.TRANSACTION_TIMEOUT_MS = 20000;
				ScoreManager.Reset_Score_Data();
				ScoreManager.Init();
				ScoreManager.Set_Best_Local_Score(best);
				ScoreManager.sent_better_local = sent;
				ScoreManager.local_name = name;
				// The restored best and name are written to the save file before the client signs
				// in at the run's own server again.
				SaveManager.Save();
				Game.Reconnect();
			}
		}

		// issue 5: the program boots to the main menu and a touch at its button opens a screen

		[Fact]
		public void Boots_to_the_main_menu_and_a_touch_opens_options()
		{
			// The title comes first, then the five buttons, all in the current language.
			Assert.Equal(new[] { "#MAIN_MENU#", "#PLAY#", "#LEADERBOARDS#", "#TROPHIES#", "#INSTRUCTIONS#", "#OPTIONS#" }.Select(T), Shown());
			Touch(480, OPTIONS_Y);
			Assert.Equal(new[] { T("#OPTIONS#"), T("#MUSIC#"), T("#SOUND#") }, Shown().Take(3));
			Back();
		}

		// issue 7, one test per job

		[Fact]
		public void Leaderboards_page_with_top_my_score_and_the_arrows()
		{
			using (Own_Server online = new Own_Server(true))
			{
				// 15 players above and below the player, who ranks 13th: two pages of ten
				for (int i = 1; i <= 15; i++) online.Add_Score(online.Register(), "P" + i.ToString("00"), 10000 - i * 100);
				online.Add_Score(OnlineManager.instance.device_id, "ME", 8750);
				// With ME at 8750, the twelve players from 9900 down to 8800 rank above. ME is
				// therefore 13th, on the second page of ten with P11.
				Open_Leaderboards_At_Top();
				// A row's fields run rank, name, score, with thousands separators, so P01's row
				// starts one field before its name.
				Assert.Equal(new[] { "1", "P01", "9,900" }, Shown().Skip(Shown().IndexOf("P01") - 1).Take(3));
				Assert.DoesNotContain("P11", Shown());
				// (823, 462) is the down arrow and (823, 82) the up arrow. (570, 109) brings back
				// the page holding the player's own row.
				Touch(823, 462);
				Until(() => Shown().Contains("P11"));
				Assert.Equal(new[] { "13", "ME", "8,750" }, Shown().Skip(Shown().IndexOf("ME") - 1).Take(3));
				Touch(823, 82);
				Until(() => Shown().Contains("P01"));
				Touch(570, 109);
				Until(() => Shown().Contains("ME"));
				Back();
			}
		}

		/// <summary>
		/// The screen opens at the page last shown; TOP goes to the first page.
		/// </summary>
		static void Open_Leaderboards_At_Top()
		{
			Touch(480, LEADERBOARDS_Y);
			// Waits for the loading text to disappear before pressing TOP at (389, 109).
			Until(() => !Shown().Contains(T("#LOADING#")));
			Touch(389, 109);
			Until(() => Shown().Contains("P01"));
		}

		[Fact]
		public void Trophies_grid_shows_an_awarded_one_and_its_detail()
		{
			// Whether the trophy is already held decides below whether its popup can still appear.
			bool before = TrophyManager.Got_Trophy(TrophyManager.TROPHY_MANIPULATED);
			Touch(480, OPTIONS_Y);
			// (696, 473) opens the more-games screen, and (480, 223) is its first banner, which
			// awards the trophy.
			Touch(696, 473);
			string console = Console_Of(() => Touch(480, 223));
			Back();
			Back();
			Assert.True(TrophyManager.Got_Trophy(TrophyManager.TROPHY_MANIPULATED));
			// A trophy awarded earlier in the run shows no popup, so the popup is checked only
			// when it is new.
			if (!before) Assert.Contains("show popup, POPUP_TROPHY : #TROPHY_SHORT_12#", console);
			Assert.Equal(1, Game.Save_File()[TROPHIES_AT + TrophyManager.TROPHY_MANIPULATED]);
			Touch(480, TROPHIES_Y);
			Assert.Equal(T("#TROPHIES#"), Shown()[0]);
			// the 12th cell (row 3, column 4) shows the awarded frame and opens the trophy's detail
			QuadTexture cell = (QuadTexture)Press(723, 444);
			// Frame 2 of the cell's sheet is the awarded look.
			Assert.Equal(2, cell.frame);
			Assert.Equal(new[] { T("#TROPHY_SHORT_12#"), T("#OK#"), T("#TROPHY_LONG_12#") }, Shown());
			// (480, 375) is the detail's OK, which returns to the grid.
			Touch(480, 375);
			Assert.Equal(T("#TROPHIES#"), Shown()[0]);
			Back();
		}

		[Fact]
		public void Options_sliders_set_the_volumes_and_are_saved_on_back()
		{
			Touch(480, OPTIONS_Y);
			// Each slider is pressed where its knob stands now, then dragged and released at the
			// target; the music drag passes x 400 on the way.
			Game.Script(4, "down " + Slider_X(SoundManager.Music_Volume) + " 165", "move 400 165", "move " + Slider_X(0.25f) + " 165", "up " + Slider_X(0.25f) + " 165");
			Game.Script(4, "down " + Slider_X(SoundManager.Sound_Volume) + " 274", "move " + Slider_X(0.75f) + " 274", "up " + Slider_X(0.75f) + " 274");
			Assert.Equal(0.25f, SoundManager.Music_Volume, 0.01f);
			Assert.Equal(0.75f, SoundManager.Sound_Volume, 0.01f);
			Back();
			byte[] save = Game.Save_File();
			// Back saves the two volumes as floats at bytes 0 and 4.
			Assert.Equal(SoundManager.Music_Volume, BitConverter.ToSingle(save, 0));
			Assert.Equal(SoundManager.Sound_Volume, BitConverter.ToSingle(save, 4));
		}

		/// <summary>
		/// The knob is at 272 for volume 0 and 687 for 1. So 0.25 gives 375.75, rounded to 376, and
		/// 0.75 gives 583.25, rounded to 583.
		/// </summary>
		static int Slider_X(float value) { return (int)Math.Round(272 + value * 415); }

		[Fact]
		public void Options_tutorial_toggle_switches_tutorials_and_is_saved_on_back()
		{
			bool was = GameDefinitions.DO_TUTORIAL;
			// Two passes flip the toggle and flip it back, so the game ends with its starting
			// setting. After pass 0 the flag differs from was; after pass 1 it equals it.
			for (int i = 0; i < 2; i++)
			{
				Touch(480, OPTIONS_Y);
				// (262, 381) is the tutorial toggle, and its label shows the new state.
				Touch(262, 381);
				Assert.Contains(T(GameDefinitions.DO_TUTORIAL ? "#TUTORIAL# #ON#" : "#TUTORIAL# #OFF#"), Shown());
				Back();
				Assert.Equal(was == (i == 1), GameDefinitions.DO_TUTORIAL);
				// switched off, every block tutorial counts as seen; switched on, none does
				Assert.All(GameDefinitions.BLOCK_TUTORIALS, seen => Assert.Equal(!GameDefinitions.DO_TUTORIAL, seen));
				// Byte 36 of the save is 1 when tutorials are on.
				Assert.Equal(GameDefinitions.DO_TUTORIAL ? 1 : 0, Game.Save_File()[TUTORIAL_AT]);
			}
		}

		[Fact]
		public void Language_choice_retranslates_every_shown_text_and_is_saved()
		{
			Touch(480, OPTIONS_Y);
			Touch(262, 473);
			// Each language is listed under its own name, and (480, 216) is the second row,
			// French.
			Assert.Equal(new[] { T("#LANGUAGE#"), "English", "Français", "Italiano", "Deutsch", "Español" }, Shown());
			Touch(480, 216);
			Assert.Equal("fr", LocalisationManager.Instance.elected_language);
			Assert.Equal(French("#LANGUAGE#"), Shown()[0]);
			Back();
			// French is saved as index 1 in the int at byte 12; English, chosen again below at
			// (480, 136), is 0.
			Assert.Equal(1, BitConverter.ToInt32(Game.Save_File(), LANGUAGE_AT));
			Assert.Equal(new[] { "#OPTIONS#", "#MUSIC#", "#SOUND#" }.Select(French), Shown().Take(3));
			Back();
			Assert.Equal(new[] { "#MAIN_MENU#", "#PLAY#", "#LEADERBOARDS#", "#TROPHIES#", "#INSTRUCTIONS#", "#OPTIONS#" }.Select(French), Shown());
			Touch(480, OPTIONS_Y);
			Touch(262, 473);
			Touch(480, 136);
			Back();
			Back();
			Assert.Equal(0, BitConverter.ToInt32(Game.Save_File(), LANGUAGE_AT));
			Assert.Equal("en", LocalisationManager.Instance.elected_language);
		}

		/// <summary>
		/// Reads the French text straight from the manager, with the # marks stripped, so it can be
		/// expected whatever language is elected.
		/// </summary>
		static string French(string key) { return LocalisationManager.Instance.Get_Translation(key.Trim('#'), "fr"); }

		[Fact]
		public void Credits_scroll_up()
		{
			Touch(480, OPTIONS_Y);
			// (696, 381) opens the credits.
			Touch(696, 381);
			Game.Frames(60);
			FontPlotter line = Game.Menu_Fields()[1];
			float y = line.PositionY;
			Game.Frames(30);
			// After 30 more frames, half a second, the line must be 50 units higher, within 1: a
			// rate of 100 units a second.
			Assert.Equal(y - 50, line.PositionY, 1f);
			Back();
			Back();
		}

		[Fact]
		public void More_games_banners_award_their_trophy_and_open_their_addresses()
		{
			Touch(480, OPTIONS_Y);
			Touch(696, 473);
			// The three banners sit at y 223, 359 and 495, and each prints a Shell: open line with
			// its address, in that order.
			string console = Console_Of(() => { Touch(480, 223); Touch(480, 359); Touch(480, 495); });
			Back();
			Back();
			Assert.Equal(new[] { "http://www.game-one.example", "http://www.game-two.example", "http://www.studio.example/games/game-three" },
				Regex.Matches(console, "Shell: open (.*)").Select(m => m.Groups[1].Value.Trim()));
			Assert.True(TrophyManager.Got_Trophy(TrophyManager.TROPHY_MANIPULATED));
		}

		[Fact]
		public void Instructions_sub_screens_page_with_their_arrows_and_go_back()
		{
			Touch(480, INSTRUCTIONS_Y);
			Assert.Equal(T("#INSTRUCTIONS#"), Shown()[0]);
			// (480, 163), (480, 261) and (480, 360) open the overview, controls and blocks pages.
			// (818, 190) and (141, 190) are the right and left arrows.
			Touch(480, 163);
			Assert.Equal(T("#INS_TITLE_OVERVIEW#    1/4"), Shown()[0]);
			Touch(818, 190);
			Assert.Equal(new[] { T("#INS_TITLE_OVERVIEW#    2/4"), T("#INS_BODY_OVERVIEW_1#"), T("#INS_BODY_OVERVIEW_3#") }, Shown());
			// Two presses on the left arrow from page 2 go to page 1, then wrap round to 4 of 4.
			Touch(141, 190);
			Touch(141, 190);
			Assert.Equal(new[] { T("#INS_TITLE_OVERVIEW#    4/4"), T("#INS_BODY_OVERVIEW_5#"), T("#INS_BODY_OVERVIEW_6#") }, Shown());
			Back();
			Touch(480, 261);
			// Controls shows no page count and ends with two - fields.
			Assert.Equal(new[] { T("#INS_TITLE_CONTROLS#"), T("#INS_BODY_CONTROLS_1#"), T("#INS_BODY_CONTROLS_2#"), "-", "-" }, Shown());
			Back();
			Touch(480, 360);
			Touch(818, 190);
			Assert.Equal(new[] { T("#INS_TITLE_BLOCKS#    2/7"), T("#INS_BODY_BLOCKS_3#"), T("#INS_BODY_BLOCKS_4#") }, Shown());
			Back();
			Assert.Equal(T("#INSTRUCTIONS#"), Shown()[0]);
			Back();
		}

		[Fact]
		public void A_second_start_reads_the_save_file()
		{
			// a changed volume is saved on the next menu back, and a second start reads it
			float volume = SoundManager.Music_Volume;
			SoundManager.Music_Volume = 0.375f;
			// Opening trophies only provides a back for the dirty flag to be saved on.
			SaveManager.save_dirty = true;
			Touch(480, TROPHIES_Y);
			Back();
			// The old volume is restored in memory and marked dirty for a later back to save,
			// while the file keeps 0.375 for the second start.
			SoundManager.Music_Volume = volume;
			SaveManager.save_dirty = true;
			string root = AppContext.BaseDirectory;
			while (!File.Exists(Path.Combine(root, "Surge.sln"))) root = Path.GetDirectoryName(root);
			// The second start runs the built program with the same /Documents link, so it reads
			// the file just written.
			ProcessStartInfo start = new ProcessStartInfo("dotnet", Path.Combine(root, "bin/Debug/net10.0/Surge.dll"))
			{
				RedirectStandardInput = true,
				RedirectStandardOutput = true,
			};
			start.Environment["SURGE_SCORE_URL"] = Game.url;
			using (Process second = Process.Start(start))
			{
				// The program's input script is two idle frames, then quit; closing stdin would
				// also end it, since the end of input counts as a quit.
				second.StandardInput.Write("wait 2\nquit\n");
				second.StandardInput.Close();
				string console = second.StandardOutput.ReadToEnd();
				Assert.True(second.WaitForExit(20000));
				Assert.Equal(0, second.ExitCode);
				// At load the program prints the music volume, best score and language index it
				// read.
				Assert.Contains(string.Format(" music 0.375, score {0}, language {1} ", ScoreManager.Get_Best_Local_Score(), LocalisationManager.Instance.elected_language_index), console);
				Assert.DoesNotContain("No save data file", console);
			}
		}

		[Fact]
		public void Sign_in_at_start_uses_the_kept_id_and_the_pre_game_screen_shows_the_score_to_beat()
		{
			// The device id that the booted client kept in online.xml.
			string kept = Regex.Match(File.ReadAllText(Path.Combine(Game.documents, "online.xml")), "<deviceID>(.*)</deviceID>").Groups[1].Value;
			string console = Console_Of(Game.Reconnect);
			// Reconnecting signs in with that id and never registers a new one.
			Assert.Contains("Issue: SignIn 'signin.php?id=" + kept + "'", console);
			Assert.Contains("signed in, id " + kept, console);
			Assert.DoesNotContain("register.php", console);
			using (Own_Server online = new Own_Server(true))
			{
				// ACE's 950 beats the player's 900, so ACE holds the score to beat.
				online.Add_Score(online.Register(), "ACE", 950);
				online.Add_Score(OnlineManager.instance.device_id, "ME", 900);
				// as the game does at start, once the menu is up
				ScoreManager.Retrieve_Online_Score();
				Until(() => ScoreManager.Got_Online_Score);
				// (480, 136) opens the Play screen.
				Touch(480, 136);
				Assert.Equal(new[] { T("#PLAY#"), T("#PLAY#"), T("#SCORE_TO_BEAT#"), "950", "ACE" }, Shown());
				Back();
			}
		}

		// the rules and error paths those jobs rest on

		[Fact]
		public void Leaderboards_with_the_server_down_show_the_error_and_the_local_best()
		{
			// Nothing listens on this server's port, so sign-in fails.
			using (Own_Server online = new Own_Server(false))
			{
				Assert.True(OnlineManager.instance.failed_signed_in);
				ScoreManager.Set_Best_Local_Score(4321);
				Touch(480, LEADERBOARDS_Y);
				Until(() => Shown().Contains(T("#ERROR_CONNECTING#")));
				// The local best still shows beside the connection error.
				Assert.Contains(T("#SCORE# 4321"), Shown());
				Back();
			}
		}

		[Fact]
		public void Leaderboard_down_arrow_stops_at_the_last_page()
		{
			using (Own_Server online = new Own_Server(true))
			{
				// Scores run from 999 down to 988 for P01 to P12, so page two holds only P11 and
				// P12.
				for (int i = 1; i <= 12; i++) online.Add_Score(online.Register(), "P" + i.ToString("00"), 1000 - i);
				Open_Leaderboards_At_Top();
				Touch(823, 462);
				Until(() => Shown().Contains("P11"));
				// A second press on the down arrow must leave the last page in place.
				Touch(823, 462);
				Game.Frames(30);
				Assert.Equal(new[] { "11", "P11", "989", "12", "P12", "988" }, Shown().Skip(Shown().IndexOf("P11") - 1).Take(6));
				Back();
			}
		}

		[Fact]
		public void Counted_trophies_award_once_at_their_counts_with_a_popup_and_a_save()
		{
			// The counted trophy here comes at 100000 destroyed blocks. The counter persists
			// across the run, so the shortfall is measured first.
			int short_of = 100000 - TrophyManager.blocks_destroyed;
			// At least two blocks short, so one call can stop one block short of the count and the
			// next call can reach it.
			Assert.True(short_of > 1);
			string console = Console_Of(() => TrophyManager.Blocks_Destroyed(short_of - 1));
			Assert.DoesNotContain("show popup", console);
			console = Console_Of(() => TrophyManager.Blocks_Destroyed(1));
			Assert.Contains("show popup, POPUP_TROPHY : #TROPHY_SHORT_6#", console);
			Assert.Contains("saving status", console);
			Assert.Equal(1, Game.Save_File()[TROPHIES_AT + TrophyManager.TROPHY_COMMITTED]);
			// Passing the count again gives no second popup.
			Assert.DoesNotContain("show popup", Console_Of(() => TrophyManager.Blocks_Destroyed(1)));
			// the detail of the next counted trophy prints its progress
			Touch(480, TROPHIES_Y);
			// x 236 + 162 * 2 = 560 is the third cell of the row at y 305. Its detail prints
			// progress toward 500000 as a fraction.
			console = Console_Of(() => Touch(236 + 162 * 2, 305));
			Assert.Contains((TrophyManager.blocks_destroyed / 500000f).ToString(), console);
			Touch(480, 375);
			Back();
		}

		[Fact]
		public void A_missing_save_file_is_written_anew_and_a_short_one_keeps_the_later_fields()
		{
			string file = Path.Combine(Game.documents, "game.dat");
			File.Delete(file);
			// Loading with no file writes a fresh one, kept as full so it can be restored
			// afterwards.
			string console = Console_Of(SaveManager.Load);
			Assert.Contains("No save data file or read error. New data file created", console);
			byte[] full = File.ReadAllBytes(file);
			// a file of an older build: volumes, best, language and trophies only
			string name = ScoreManager.local_name;
			ScoreManager.local_name = "KEPT";
			// Keeps the first 36 bytes, everything before the tutorial flag.
			File.WriteAllBytes(file, full.Take(TUTORIAL_AT).ToArray());
			console = Console_Of(SaveManager.Load);
			Assert.Contains("loading status...", console);
			// The name is stored after the cut, so it keeps its value in memory instead of being
			// read from the file.
			Assert.Equal("KEPT", ScoreManager.local_name);
			ScoreManager.local_name = name;
			// The full file is written back for later tests.
			File.WriteAllBytes(file, full);
		}

		[Fact]
		public void A_save_file_with_an_unknown_language_is_closed_and_written_anew()
		{
			byte[] bad = Game.Save_File();
			// Language 99 is outside the known indices, so the load writes the file anew.
			BitConverter.GetBytes(99).CopyTo(bad, LANGUAGE_AT);
			File.WriteAllBytes(Path.Combine(Game.documents, "game.dat"), bad);
			string console = Console_Of(SaveManager.Load);
			Assert.Contains("New data file created", console);
			// the file is closed again: no descriptor of this process still points at it
			Assert.DoesNotContain(Directory.GetFiles("/proc/self/fd"), fd => (new FileInfo(fd).LinkTarget ?? "").EndsWith("/game.dat"));
			// The rewritten file carries the current language index.
			Assert.Equal(LocalisationManager.Instance.elected_language_index, BitConverter.ToInt32(Game.Save_File(), LANGUAGE_AT));
		}
	}
}

/*
 * Tests the online client's transactions against a score server started on a free loopback port,
 * pumping OnlineManager.Update in a polling loop as the game loop would. The constructor points
 * the save file at a unique temp path and raises the transaction timeout. Dispose stops the
 * server, deletes that file and restores the earlier path. Connect can write a save file holding a
 * device id before signing in. Run queues one transaction and pumps until it completes, after
 * which each test checks sign-in state, board rows or error codes.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Online;
using Xunit;

namespace Surge.Tests
{
	/// <summary>
	/// The online client's own transactions, pumped by OnlineManager.Update as the game does, against
	/// the score server stand-in on a free loopback port. OnlineManager is a singleton: tests that
	/// use it share this collection so they never run at the same time.
	/// </summary>
	[Collection("OnlineManager")]
	public class OnlineTests : IDisposable
	{
		ScoreServer.Server server = new ScoreServer.Server();
		string url;
		/// <summary>
		/// Field initializers run before the constructor body, so this holds the path in force
		/// before the test replaces it, and Dispose puts it back.
		/// </summary>
		string save_file = OnlineDefinitions.SAVE_FILE;

		public OnlineTests()
		{
			OnlineDefinitions.SAVE_FILE = Path.Combine(Path.GetTempPath(), "online-" + Guid.NewGuid().ToString("N") + ".xml");
			// At 20 s this is longer than Pump's 5 s limit, so a stalled transaction fails the
			// test through Pump's assertion.
			Transaction.TRANSACTION_TIMEOUT_MS = 20000;
			int port = Free_Port();
			server.Start(port);
			url = "http://127.0.0.1:" + port + "/surge/";
		}

		public void Dispose()
		{
			server.Stop();
			File.Delete(OnlineDefinitions.SAVE_FILE);
			OnlineDefinitions.SAVE_FILE = save_file;
		}

		static int Free_Port()
		{
			// Port 0 lets the system choose an unused port. The listener is stopped again so the
			// score server can bind that port.
			TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			int port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			return port;
		}

		static void Pump(Func<bool> done)
		{
			Stopwatch watch = Stopwatch.StartNew();
			while (!done())
			{
				// Fails the test instead of looping forever when done never turns true.
				Assert.True(watch.ElapsedMilliseconds < 5000, "no answer within 5 s");
				OnlineManager.instance.Update();
				Thread.Sleep(5);
			}
		}

		/// <summary>
		/// Connects as Main does; saved_id, when given, is the device id in the save file ("" for none).
		/// </summary>
		static void Connect(string server_url, string saved_id = null)
		{
			// Null leaves any existing save file as it is. An empty string writes an empty
			// deviceID element, which the first test expects to lead to a fresh registration.
			if (saved_id != null)
				File.WriteAllText(OnlineDefinitions.SAVE_FILE, "<SaveData><deviceID>" + saved_id + "</deviceID></SaveData>");
			OnlineManager.instance.Connect(server_url);
			Pump(() => !OnlineManager.instance.signing_in);
		}

		static T Run<T>(T trans) where T : Transaction
		{
			OnlineManager.instance.Add_Transaction(trans);
			Pump(() => trans.completed);
			return trans;
		}

		static string Row(Online.highscore h)
		{
			// For example "1 Ann 3000 True": rank, name, score and whether the row is this
			// device's.
			return h.rank + " " + h.name + " " + h.score + " " + h.isPlayer;
		}

		[Fact]
		public void Registers_signs_in_with_the_saved_id_and_registers_anew_for_an_unknown_one()
		{
			Connect(url, "");
			string id = OnlineManager.instance.device_id;
			Assert.True(OnlineManager.instance.signed_in);
			Assert.False(string.IsNullOrEmpty(id));

			// No save file is written here, so the id stored by the previous sign-in is expected
			// to be reused.
			Connect(url);
			Assert.True(OnlineManager.instance.signed_in);
			Assert.Equal(id, OnlineManager.instance.device_id);

			Connect(url, "nosuchdevice");
			Assert.True(OnlineManager.instance.signed_in);
			Assert.NotEqual("nosuchdevice", OnlineManager.instance.device_id);
			Assert.NotEqual(id, OnlineManager.instance.device_id);
		}

		[Fact]
		public void Boards_rank_each_devices_best_with_the_player_marked()
		{
			Connect(url, "");
			string first = OnlineManager.instance.device_id;
			// This device has posted nothing yet, so asking for the board around it gives
			// NOT_FOUND.
			Assert.Equal(Errors.NOT_FOUND, Run(new GetScoresAroundMe(1, 1, 2)).errorCode);
			Assert.Empty(Run(new GetScores(1, 0, 10)).response.highscores);
			Assert.True(Run(new PostHighScore("Ann", 1, 3000, "EN")).succeeded);
			Assert.True(Run(new PostHighScore("Zoë & co", 1, 1000, "EN")).succeeded);

			Connect(url, "");
			Assert.True(Run(new PostHighScore("Bob", 1, 2000, "EN")).succeeded);
			// The first device posted 3000 as Ann, then 1000 under a new name. Its row takes the
			// latest name but keeps the best score. Bob's row is marked because the second device
			// is signed in.
			string[] board = { "1 Zoë & co 3000 False", "2 Bob 2000 True" };
			Assert.Equal(board, Run(new GetScores(1, 0, 10)).response.highscores.Select(Row));
			Assert.Equal(board, Run(new GetScoresAroundMe(1, 1, 2)).response.highscores.Select(Row));
			// Offset 1 skips the top row.
			Assert.Equal(new[] { "2 Bob 2000 True" }, Run(new GetScores(1, 1, 10)).response.highscores.Select(Row));

			Connect(url, first);
			Assert.Equal(new[] { "1 Zoë & co 3000 True" }, Run(new GetScoresAroundMe(1, 1, 2)).response.highscores.Select(Row));
		}

		[Fact]
		public void A_fractional_score_time_posts_with_a_dot_under_a_comma_culture()
		{
			Connect(url, "");
			System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CurrentCulture;
			// de-DE writes decimals with a comma. The post must still succeed, and the board shows
			// 2500.5 as 2500.
			System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
			try { Assert.True(Run(new PostHighScore("Ann", 1, 2500.5f, "EN")).succeeded); }
			finally { System.Globalization.CultureInfo.CurrentCulture = culture; }
			Assert.Equal(new[] { "1 Ann 2500 True" }, Run(new GetScores(1, 0, 10)).response.highscores.Select(Row));
		}

		[Fact]
		public void An_update_after_a_long_gap_pauses_the_queue()
		{
			Connect(url, "");
			// The first Update sets the time reference. After the 500 ms gap, the next Update must
			// leave the transaction pending, and later pumping finishes it.
			OnlineManager.instance.Update();
			GetScores trans = new GetScores(1, 0, 10);
			OnlineManager.instance.Add_Transaction(trans);
			Thread.Sleep(500);
			OnlineManager.instance.Update();
			Assert.False(trans.completed);
			Pump(() => trans.completed);
		}

		[Fact]
		public void A_server_that_is_down_ends_in_an_error()
		{
			// Nothing listens on a port that was just freed, so sign-in fails and transactions end
			// unsuccessful.
			Connect("http://127.0.0.1:" + Free_Port() + "/surge/", "");
			Assert.True(OnlineManager.instance.failed_signed_in);
			Assert.False(Run(new GetScores(1, 0, 10)).succeeded);
		}
	}
}

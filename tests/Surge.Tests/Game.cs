using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Surge.Tests
{
	/// <summary>
	/// The program booted once per test run as the start command boots it: /Application linked to
	/// the project folder, /Documents to a fresh folder, the score server stand-in on a free loopback
	/// port, then the real Main.Init; frames run as AppMain's loop runs them, driven by input-script lines.
	/// </summary>
	public static class Game
	{
		public static Main main;
		public static ScoreServer.Server server;
		public static string documents;
		public static string url;
		static GraphicsContext graphics;
		static DisplayContainer menu_root;

		public static void Boot()
		{
			if (main != null) return;
			string root = AppContext.BaseDirectory;
			while (!File.Exists(Path.Combine(root, "Surge.sln"))) root = Path.GetDirectoryName(root);
			documents = Path.Combine(Path.GetTempPath(), "surge-documents-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(documents);
			Link("/Application", root);
			Link("/Documents", documents);
			server = new ScoreServer.Server();
			int port = Free_Port();
			server.Start(port);
			url = "http://127.0.0.1:" + port + "/";
			System.Environment.SetEnvironmentVariable("SURGE_SCORE_URL", url);
			InputScript.Push("wait 1");
			Time.Init();
			graphics = new GraphicsContext();
			main = new Main();
			main.Init(graphics);
			Frames(30);
		}

		/// <summary>
		/// Signs the online client in at this run's server again (OnlineTests point it at others).
		/// </summary>
		public static void Reconnect()
		{
			Online.OnlineManager.instance.Connect(url);
			for (int i = 0; i < 300 && Online.OnlineManager.instance.signing_in; i++) Frames(1);
		}

		public static string T(string keys) { return LocalisationManager.Translate_String(keys); }

		public static byte[] Save_File() { return File.ReadAllBytes(Path.Combine(documents, "game.dat")); }

		/// <summary>
		/// What a press at (x, y) hits; the finger slides off before lifting, so nothing is tapped.
		/// </summary>
		public static IDisplay Hit(int x, int y)
		{
			Script(1, "down " + x + " " + y);
			IDisplay hit = TouchManager.Instance.Get_Touch(0).current_hit as IDisplay;
			Script(2, "move 940 540", "up 940 540");
			return hit;
		}

		/// <summary>
		/// The root container of the display list that holds node.
		/// </summary>
		public static DisplayContainer Root(IDisplay node)
		{
			object at = node;
			while (!(at is DisplayList)) at = ((IDisplay)at).parent;
			return ((DisplayList)at).main_container;
		}

		/// <summary>
		/// The visible displays of type D at and under node.
		/// </summary>
		public static void Collect<D>(IDisplay node, List<D> found) where D : class, IDisplay
		{
			if (!node.Visible) return;
			if (node is D) found.Add((D)node);
			DisplayContainer container = node as DisplayContainer;
			for (int i = 0; container != null && i < container.Child_Count; i++) Collect(container.Get_Child(i), found);
		}

		/// <summary>
		/// The visible, non-empty texts of the menu screen on top of the stack, in display order;
		/// the first is its title. The menu layer is found from a press on the main menu.
		/// </summary>
		public static List<FontPlotter> Menu_Fields()
		{
			if (menu_root == null) menu_root = Root(Hit(880, 20));
			DisplayContainer screens = (DisplayContainer)menu_root.Get_Child(1);
			List<FontPlotter> fields = new List<FontPlotter>();
			if (screens.Child_Count > 0) Collect(screens.Get_Child(screens.Child_Count - 1), fields);
			return fields.Where(f => f.Get_String() != "").ToList();
		}

		static void Link(string path, string target)
		{
			if (File.Exists(path) || Directory.Exists(path)) File.Delete(path);
			File.CreateSymbolicLink(path, target);
		}

		public static int Free_Port()
		{
			TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			int port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			return port;
		}

		/// <summary>
		/// Runs n passes of AppMain's loop at 60 frames a second.
		/// </summary>
		public static void Frames(int n)
		{
			for (int i = 0; i < n; i++)
			{
				Time.Delta = 1f / 60f;
				SystemEvents.CheckEvents();
				main.Update();
				main.Render();
			}
		}

		/// <summary>
		/// Feeds input-script lines and runs the frames they take, then settle frames more.
		/// </summary>
		public static void Script(int settle, params string[] lines)
		{
			int frames = 0;
			foreach (string line in lines)
			{
				InputScript.Push(line);
				frames += line.StartsWith("wait ") ? int.Parse(line.Substring(5)) : 1;
			}
			Frames(frames + settle);
		}

		/// <summary>
		/// A press and release at pixel (x, y) of the 960x544 screen, then half a second.
		/// </summary>
		public static void Tap(int x, int y)
		{
			Script(30, "down " + x + " " + y, "up " + x + " " + y);
		}
	}
}

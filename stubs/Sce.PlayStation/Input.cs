// Stand-in of the device runtime (Sce.PlayStation.Core.Input): the touch screen is driven by the input script.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using Sce.PlayStation.Core.Environment;

namespace Sce.PlayStation.Core.Input
{
	public enum TouchStatus { None, Down, Up, Move, Canceled }

	/// <summary>X and Y run from -0.5 to 0.5 across the whole screen, Y down (as TouchManager.Touch_To_Screen reads them).</summary>
	public struct TouchData
	{
		public int ID;
		public TouchStatus Status;
		public float X, Y;
		public bool Skip;
	}

	public static class Touch
	{
		public static List<TouchData> GetData(int deviceIndex) { return InputScript.Next_Frame(); }
	}

	/// <summary>
	/// Stand-in only: the input script (down/move/up X Y in pixels of the 960x544 screen, wait N, text WORDS, quit),
	/// read line by line from standard input on a background thread, or pushed by tests. Touch.GetData takes at most
	/// one command per frame; the end of the input is a quit.
	/// </summary>
	public static class InputScript
	{
		const float SCREEN_WIDTH = 960, SCREEN_HEIGHT = 544;
		static readonly ConcurrentQueue<string> commands = new ConcurrentQueue<string>();
		static int started;
		static int wait_frames;
		static bool finger_down;
		static float finger_x, finger_y;
		static volatile bool quit;

		/// <summary>Test hook: queues a script line. Once used before the first frame, standard input is never read.</summary>
		public static void Push(string line)
		{
			Interlocked.Exchange(ref started, 1);
			commands.Enqueue(line);
		}

		static void Start()
		{
			if (Interlocked.Exchange(ref started, 1) == 1)
				return;
			Thread reader = new Thread(Read_Input);
			reader.IsBackground = true;
			reader.Start();
		}

		static void Read_Input()
		{
			string line;
			while ((line = Console.In.ReadLine()) != null)
				commands.Enqueue(line);
			commands.Enqueue("quit");
		}

		internal static bool Quit_Requested()
		{
			Start();
			return quit;
		}

		/// <summary>One frame of touch data. A finger that stays down with no new command reports Move where it is.</summary>
		internal static List<TouchData> Next_Frame()
		{
			Start();
			TouchStatus status = finger_down ? TouchStatus.Move : TouchStatus.None;
			string line = null;
			if (wait_frames > 0)
				wait_frames--;
			else
				line = Peek();
			string[] words = (line == null) ? null : Words(line);
			// A text answer waits at the head of the script until a dialog is open.
			if (words != null && (words[0] != "text" || TextInputDialog.open != null))
			{
				commands.TryDequeue(out line);
				switch (words[0])
				{
				case "down":
				case "move":
				case "up":
					finger_x = float.Parse(words[1], CultureInfo.InvariantCulture);
					finger_y = float.Parse(words[2], CultureInfo.InvariantCulture);
					status = (words[0] == "down") ? TouchStatus.Down : (words[0] == "move") ? TouchStatus.Move : TouchStatus.Up;
					finger_down = status != TouchStatus.Up;
					break;
				case "wait":
					wait_frames = int.Parse(words[1], CultureInfo.InvariantCulture) - 1;
					break;
				case "text":
					TextInputDialog.open.Finish(line.Trim().Substring(4).Trim());
					break;
				case "quit":
					quit = true;
					break;
				}
			}
			List<TouchData> data = new List<TouchData>(1);
			if (status != TouchStatus.None)
				data.Add(new TouchData { ID = 0, Status = status, X = finger_x / SCREEN_WIDTH - 0.5f, Y = finger_y / SCREEN_HEIGHT - 0.5f });
			return data;
		}

		/// <summary>The next well-formed line; blank, unknown or malformed lines are dropped.</summary>
		static string Peek()
		{
			string line;
			while (commands.TryPeek(out line))
			{
				if (Valid(Words(line)))
					return line;
				commands.TryDequeue(out line);
			}
			return null;
		}

		static string[] Words(string line)
		{
			return line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
		}

		static bool Valid(string[] words)
		{
			float f;
			int n;
			switch (words.Length == 0 ? "" : words[0])
			{
			case "down":
			case "move":
			case "up":
				return words.Length == 3 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out f)
					&& float.TryParse(words[2], NumberStyles.Float, CultureInfo.InvariantCulture, out f);
			case "wait":
				return words.Length == 2 && int.TryParse(words[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out n);
			case "text":
				return true;
			case "quit":
				return words.Length == 1;
			}
			return false;
		}
	}
}

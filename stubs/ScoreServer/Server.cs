// Stand-in of the game's score server (the real one can't be had): answers what src/Online sends,
// on 127.0.0.1, with the <response> XML its classes deserialise. Scores are kept in memory only.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;

namespace ScoreServer
{
	public class Server
	{
		class Entry
		{
			public string id;
			public string name;
			public int score;
			public long order;
		}

		HttpListener listener;
		Thread thread;
		HashSet<string> devices = new HashSet<string>();
		Dictionary<string, Entry> scores = new Dictionary<string, Entry>();
		long next_order = 0;

		/// <summary>
		/// Listens on http://127.0.0.1:port/ and answers on a background thread until Stop.
		/// </summary>
		public void Start(int port)
		{
			listener = new HttpListener();
			listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", port));
			listener.Start();
			thread = new Thread(Serve) { IsBackground = true };
			thread.Start();
		}

		public void Stop()
		{
			listener.Close();
		}

		void Serve()
		{
			while (true)
			{
				HttpListenerContext context;
				try { context = listener.GetContext(); }
				catch (Exception) { return; }
				string url = context.Request.RawUrl;
				int q = url.IndexOf('?');
				string path = q < 0 ? url : url.Substring(0, q);
				NameValueCollection args = HttpUtility.ParseQueryString(q < 0 ? "" : url.Substring(q + 1));
				byte[] body = Encoding.ASCII.GetBytes(Answer(path.Substring(path.LastIndexOf('/') + 1), args));
				try
				{
					context.Response.StatusCode = 200;
					context.Response.ContentType = "text/xml";
					context.Response.ContentLength64 = body.Length;
					context.Response.OutputStream.Write(body, 0, body.Length);
					context.Response.Close();
				}
				catch (Exception) { }
			}
		}

		string Answer(string service, NameValueCollection args)
		{
			string id = args["id"] ?? "";
			switch (service)
			{
				case "register.php":
					string new_id = Guid.NewGuid().ToString("N");
					devices.Add(new_id);
					return Reply(0, "<deviceID>" + new_id + "</deviceID>", null);
				case "signin.php":
					if (!devices.Contains(id))
						return Reply(201, "<banned>0</banned>", "Unknown device id");
					return Reply(0, "<banned>0</banned>", null);
				case "add_score.php":
					if (!devices.Contains(id))
						return Reply(201, "<sid>0</sid>", "Unknown device id");
					double time;
					if (!double.TryParse(args["time"] ?? "0", NumberStyles.Float, CultureInfo.InvariantCulture, out time))
						return Reply(500, "<sid>0</sid>", "Bad score time");
					int score = (int)time;
					Entry entry;
					if (!scores.TryGetValue(id, out entry))
						scores[id] = entry = new Entry { id = id, score = int.MinValue };
					entry.name = args["name"] ?? "";
					if (score > entry.score)
					{
						entry.score = score;
						entry.order = next_order++;
					}
					return Reply(0, "<sid>0</sid>", null);
				case "get_scores.php":
					List<Entry> board = Board();
					int offset = Number(args["offset"]);
					return Reply(0, "", null, board, offset, offset + Number(args["count"]), id);
				case "around_me.php":
					List<Entry> ranked = Board();
					int at = ranked.FindIndex(e => e.id == id);
					if (at < 0)
						return Reply(504, "", "No score for this device");
					// offset rows above the player, count rows in all, never past the player's own row
					int top = at - Number(args["offset"]);
					return Reply(0, "", null, ranked, top, Math.Min(at + 1, top + Number(args["count"])), id);
			}
			return Reply(600, "", "Unknown service");
		}

		List<Entry> Board()
		{
			List<Entry> board = new List<Entry>(scores.Values);
			board.Sort((a, b) => a.score != b.score ? b.score.CompareTo(a.score) : a.order.CompareTo(b.order));
			return board;
		}

		static int Number(string text)
		{
			int value;
			return int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : 0;
		}

		/// <summary>
		/// The reply for every service: result, error, the service's own fields, then the rows
		/// [from, to) of the board (always present, empty when there are none).
		/// </summary>
		static string Reply(int result, string fields, string error, List<Entry> board = null, int from = 0, int to = 0, string id = null)
		{
			StringBuilder xml = new StringBuilder("<response>");
			xml.AppendFormat("<result>{0}</result><error>{1}</error>{2}<highscores>", result, Escape(error ?? ""), fields);
			for (int i = Math.Max(0, from); board != null && i < Math.Min(to, board.Count); i++)
				xml.AppendFormat("<highscore><rank>{0}</rank><name>{1}</name><time>{2}</time><isPlayer>{3}</isPlayer></highscore>",
					i + 1, Escape(board[i].name), board[i].score, board[i].id == id ? "true" : "false");
			return xml.Append("</highscores></response>").ToString();
		}

		/// <summary>
		/// XML text in ASCII: markup characters and everything outside ASCII as character references.
		/// </summary>
		static string Escape(string text)
		{
			StringBuilder s = new StringBuilder();
			for (int i = 0; i < text.Length; i++)
			{
				char c = text[i];
				if (c == '<') s.Append("&lt;");
				else if (c == '>') s.Append("&gt;");
				else if (c == '&') s.Append("&amp;");
				else if (c < ' ') continue;
				else if (char.IsSurrogatePair(text, i)) s.AppendFormat("&#{0};", char.ConvertToUtf32(text, i++));
				else if (c > '~') s.AppendFormat("&#{0};", (int)c);
				else s.Append(c);
			}
			return s.ToString();
		}
	}
}

// Stand-in of the game's score server: `ScoreServer PORT` serves on http://127.0.0.1:PORT/ until killed.
using System;
using System.Threading;

namespace ScoreServer
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			int port = int.Parse(args[0]);
			new Server().Start(port);
			Console.WriteLine("ScoreServer listening on http://127.0.0.1:{0}/", port);
			Thread.Sleep(Timeout.Infinite);
		}
	}
}

// Stand-in of the device runtime (Sce.PlayStation.Core.Environment): driven by the input script (Input.cs).
using System;
using Sce.PlayStation.Core.Input;

namespace Sce.PlayStation.Core.Environment
{
	public enum CommonDialogResult { OK }
	public enum CommonDialogState { None, Running, Finished }
	public enum TextInputMode { Letter }

	public static class SystemEvents
	{
		/// <summary>Ends the program with status 0 once the input script has asked to quit.</summary>
		public static void CheckEvents()
		{
			if (InputScript.Quit_Requested())
			{
				Console.Out.Flush();
				System.Environment.Exit(0);
			}
		}
	}

	/// <summary>Answered by the input script's `text` command while open.</summary>
	public class TextInputDialog
	{
		internal static TextInputDialog open;

		public string Text { get; set; }
		public TextInputMode Mode { get; set; }
		public CommonDialogState State { get; private set; }
		public CommonDialogResult Result { get; private set; }

		public void Open()
		{
			State = CommonDialogState.Running;
			open = this;
		}

		internal void Finish(string text)
		{
			Text = text;
			Result = CommonDialogResult.OK;
			State = CommonDialogState.Finished;
			open = null;
		}

		public void Dispose()
		{
			if (open == this)
				open = null;
		}
	}

	public static class Shell
	{
		public struct Action
		{
			internal string url;

			public static Action BrowserAction(string url) { return new Action { url = url }; }
		}

		/// <summary>A browser action prints the address it would open.</summary>
		public static void Execute(ref Action action)
		{
			if (action.url != null)
				Console.WriteLine("Shell: open " + action.url);
		}
	}
}

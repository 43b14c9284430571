/*
 * Runs the app's frame loop. Initialize builds the graphics context and the single Main instance,
 * so it must run before the loop. Each pass stores the seconds since the previous pass in
 * Time.Delta, checks system events, then calls Update and Render on Main. A thread abort ends the
 * loop and is reset, then all online transactions are killed before Main returns.
 */
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Graphics;
using System.Diagnostics;

namespace Surge
{
	public class AppMain
	{
		private static GraphicsContext graphics;
		
		private static Stopwatch Timer;
		
		private static Main main;

		public static void Main (string[] args)
		{
			Timer = new System.Diagnostics.Stopwatch();
			Timer.Start();
			
			Time.Init();
			
			Initialize();
			
			System.Diagnostics.Stopwatch sw = new System.Diagnostics.Stopwatch();
			
			try
			{
				while (true)
				{
					// Stop, read, reset and restart so each pass measures only the time since the
					// previous pass.
					Timer.Stop();
					
					// Milliseconds become seconds: a 16 ms frame gives a Delta of 0.016.
					float time = (float)Timer.ElapsedMilliseconds * 0.001f;
					
					Timer.Reset();
					Timer.Start();
					
					Time.Delta = time;
					
					SystemEvents.CheckEvents();

					sw.Reset();
					sw.Start();
					Time.Start_Perf_Timer();
					Update();
					long update_ticks = sw.ElapsedTicks; 
					
					sw.Reset();
					 sw.Start();
					Time.Start_Perf_Timer();
					Render();
					long render_ticks = sw.ElapsedTicks;
				}
			}
			catch (System.Threading.ThreadAbortException e)
			{
			   Console.WriteLine("ThreadAbort: {0}", e.Message);
			   System.Threading.Thread.ResetAbort();
			}
			Online.OnlineManager.instance.Kill_All_Transactions();
		}
		
		public static void Initialize()
		{
			graphics = new GraphicsContext();
			
			main = new Main();
			
			main.Init(graphics);
		}
		
		public static void Update()
		{
			main.Update();
		}
		
		public static void Render()
		{
			main.Render();
		}
	}
}

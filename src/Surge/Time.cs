/*
 * Static clocks. start_timer runs from Init for overall time, and game_timer is started, paused
 * and resumed by game code and reports seconds. perf_timer measures ticks between labelled points.
 * Init must be called first, since every method uses these stopwatches.
 */
using System;
using System.Diagnostics;

namespace Surge
{
    public class Time
    {
		public static float Delta;
		public static float game_delta;
		public static float prev_game_time;

        private static Stopwatch start_timer;
        private static Stopwatch game_timer;
		private static Stopwatch perf_timer;

        private static long prev_perf_tick;
		private static long prev_perf_mill;
		
		/// <summary>
		/// Ids are tested by bitwise AND: with all bits set any nonzero id passes, and id 0 never
		/// does.
		/// </summary>
		public static uint perf_mask = 0xFFFFFFFF;
		
        public Time() {
        }
        public static void Init() {
            start_timer = new  Stopwatch();
            start_timer.Start ();
            game_timer = new Stopwatch();
            perf_timer = new Stopwatch();
        }
        public static long Get_Timer() {
            return start_timer.ElapsedMilliseconds;
        }
        /// <summary>
        /// Stopwatch ticks, whose length depends on Stopwatch.Frequency rather than being fixed.
        /// </summary>
        public static long Get_Ticks() {
            return start_timer.ElapsedTicks;
        }
        /// <summary>
        /// The game timer does not run until this is first called; prev_game_time is zeroed with
        /// it.
        /// </summary>
        public static void Reset_Game_Timer()
        {
            game_timer.Reset();
            game_timer.Start();
			prev_game_time = 0f;
        }
        public static void Pause_Game_Timer()
        {
            game_timer.Stop();
        }
        public static void Resume_Game_Timer()
        {
            game_timer.Start();
        }
        public static bool Is_Game_Timer_Running
        {
            get { return game_timer.IsRunning; }
        }
        public static float Get_Game_Timer()
        {
            // Milliseconds to seconds, e.g. 1500 ms gives 1.5f.
            return ((float) game_timer.ElapsedMilliseconds) * 0.001f;
        }
        public static long Get_Game_Ticks()
        {
            return game_timer.ElapsedTicks;
        }
        public static void Start_Perf_Timer() {
            prev_perf_tick = 0;
			prev_perf_mill = 0;
            perf_timer.Reset ();
            perf_timer.Start();
        }
        public static void Update_Perf_Tick(uint id) {
            if((id & perf_mask) != 0) {
                prev_perf_tick = perf_timer.ElapsedTicks;
				prev_perf_mill = perf_timer.ElapsedMilliseconds;
            }
        }
        /// <summary>
        /// For a passing id, prints the ticks since the last start, update or poll, then makes now
        /// the new baseline.
        /// </summary>
        public static void Poll_Perf_Timer(string message, uint id) {
            if((id & perf_mask) != 0) {
                long now_tick = perf_timer.ElapsedTicks;
				long now_mill = perf_timer.ElapsedMilliseconds;
                Console.Write("  " +  message + ", " + (now_tick - prev_perf_tick) + "\n");
                prev_perf_tick = now_tick;
				prev_perf_mill = now_mill;
            }
        }
    }
}

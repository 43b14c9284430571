using System;
using System.Collections.Generic;
using Sce.PlayStation.Core;

namespace Surge
{
	/// <summary>
	/// The round timer: a bar along the bottom box that runs down over round_time seconds and raises
	/// timer_handler when the round's time runs out. After a clear, the time left runs out
	/// CLEARED_TIME_MULTIPLIER times faster and is handed to the scorer as it goes.
	/// </summary>
	public class SurgeTimer
	{
		public event EventHandler<SurgeTimerEventArgs> timer_handler;
		
		/// <summary>
		/// Sparks from the running end of the bar while a cleared round's time is paid out. The
		/// game adds it to its particle manager.
		/// </summary>
		public ParticleEmitter emitter;
		
		/// <summary>
		/// Length of the current round in seconds. Set_Level sets it; setting it directly (as the
		/// tutorial does) changes only the round under way, until the next Set_Level.
		/// </summary>
		public float round_time;
		
		/// <summary>
		/// While false the time stands still and the bar is grey.
		/// </summary>
		public bool Enabled { get; set; }
		
		/// <summary>
		/// While true, New_Round leaves Enabled as the tutorial set it; otherwise a new round
		/// turns the timer back on.
		/// </summary>
		public bool Tutorial { get; set; }
		
		private const float ROUND_TIME = 20.0f;
		private const float ROUND_TIME_LEVEL_DECREASE = 1.0f;
		private const float ROUND_TIME_MIN = 8.0f;
		/// <summary>
		/// Seconds the time stands still for each freeze tile in a destroyed chain.
		/// </summary>
		private const float FREEZE_TIME = 5.0f;
		
		private DisplayContainer container;
		private Rectangle area;
		private SurgeScorer scorer;
		
		private QuadTexture back;
		private QuadTexture bar;
		private float bar_width;
		private float bar_height;
		
		private ParticleEmitterZonePoint zone;
		
		private bool arrow_on;
		private SurgeTutorialArrow tut_arrow;
		
		private float time_acc;
		private float freeze_acc;
		private bool cleared;
		private bool round_over;
		
		public SurgeTimer ()
		{
		}
		
		public void Init (DisplayContainer display_container, Rectangle play_area, SurgeScorer surge_scorer)
		{
			container = display_container;
			area = play_area;
			scorer = surge_scorer;
			
			TextureInfo info = TextureManager.Instance.Get_Texture_Info (TextureDefinitions.ID_GAME_TIMER_BACK);
			bar_width = info.frame_width;
			bar_height = info.frame_height;
			
			// The bar spans the bottom box below the play area, centred under it, and runs down
			// from right to left.
			float left = area.X + area.Width * 0.5f - bar_width * 0.5f;
			
			back = new QuadTexture ();
			back.AlignV = QuadAlign.Bottom;
			back.AlignH = QuadAlign.Left;
			back.PositionX = left;
			back.PositionY = Definitions.Height;
			back.Texture = TextureDefinitions.ID_GAME_TIMER_BACK;
			back.frame = 0;
			
			bar = new QuadTexture ();
			bar.AlignV = QuadAlign.Bottom;
			bar.AlignH = QuadAlign.Left;
			bar.PositionX = left;
			bar.PositionY = Definitions.Height;
			bar.Texture = TextureDefinitions.ID_GAME_TIMER_BACK;
			bar.frame = 1;
			
			container.Add_Child (back);
			container.Add_Child (bar);
			
			zone = new ParticleEmitterZonePoint ();
			zone.centre_x = left + bar_width;
			zone.centre_y = Definitions.Height - bar_height * 0.5f;
			
			emitter = new ParticleEmitter ();
			emitter.zone = zone;
			emitter.intenstity = 40.0f;
			emitter.min_speed_x = -60.0f;
			emitter.max_speed_x = 60.0f;
			emitter.min_speed_y = -200.0f;
			emitter.max_speed_y = -40.0f;
			emitter.damping = 0.95f;
			emitter.emit_life = 0.6f;
			emitter.Active = false;
			
			// The arrow sits on the bar's top edge at its running end, pointing down at it.
			tut_arrow = new SurgeTutorialArrow ();
			tut_arrow.Set_Arrow (1);
			tut_arrow.angle = 180.0f;
			tut_arrow.position_y = Definitions.Height - bar_height;
			arrow_on = false;
		}
		
		public void Show_Arrow (DisplayContainer container)
		{
			if (!container.Contains (tut_arrow.display)) container.Add_Child (tut_arrow.display);
			arrow_on = true;
		}
		
		public void Hide_Arrow ()
		{
			if (tut_arrow.display.parent != null) {
				((DisplayContainer)tut_arrow.display.parent).Remove_Child (tut_arrow.display);
			}
			arrow_on = false;
		}
		
		public void New_Game ()
		{
			Tutorial = false;
			Enabled = true;
			Set_Level (0);
			New_Round ();
			Hide_Arrow ();
		}
		
		/// <summary>
		/// Starts the count of a new round from a full bar.
		/// </summary>
		public void New_Round ()
		{
			time_acc = 0;
			freeze_acc = 0;
			cleared = false;
			round_over = false;
			emitter.Active = false;
			if (!Tutorial) Enabled = true;
			Update_Bar ();
		}
		
		/// <summary>
		/// The round gets ROUND_TIME_LEVEL_DECREASE seconds shorter per level, down to
		/// ROUND_TIME_MIN. It takes effect at once, on the round under way.
		/// </summary>
		public void Set_Level (int level)
		{
			round_time = FMath.Max (ROUND_TIME_MIN, ROUND_TIME - ROUND_TIME_LEVEL_DECREASE * level);
		}
		
		/// <summary>
		/// Each freeze tile in a destroyed chain holds the time still for FREEZE_TIME seconds. A
		/// tile in a frenzy acts only as its frenzy colour, as it does in the scorer.
		/// </summary>
		public void Tiles_Destroyed (List<SurgeTile> tiles, int colour_id, bool include_increment)
		{
			for (int i = 0; i < tiles.Count; i++) {
				if (tiles[i].type == TileType.FREEZE && !tiles[i].frenzy) {
					freeze_acc += FREEZE_TIME;
				}
			}
		}
		
		/// <summary>
		/// The board is clear: the time left now runs out faster, each part handed to the scorer
		/// as it passes, and the round ends when it is gone. A disabled timer hands nothing, and
		/// the game ends that round itself.
		/// </summary>
		public void Cleared ()
		{
			if (!Enabled || round_over) return;
			cleared = true;
			freeze_acc = 0;
			emitter.Active = true;
		}
		
		public void Update ()
		{
			// After the time has run out, the timer waits for New_Round.
			if (round_over) return;
			
			float step = 0;
			if (cleared) {
				step = FMath.Min (Time.game_delta * GameDefinitions.CLEARED_TIME_MULTIPLIER, FMath.Max (0.0f, round_time - time_acc));
				if (step > 0) scorer.Cleared_Time (step);
			}
			else if (Enabled) {
				if (freeze_acc > 0) freeze_acc = FMath.Max (0.0f, freeze_acc - Time.game_delta);
				else step = Time.game_delta;
			}
			time_acc += step;
			
			Update_Bar ();
			
			if ((Enabled || cleared) && time_acc >= round_time) {
				Round_Over ();
			}
		}
		
		private void Round_Over ()
		{
			// Set before the event, as its handler may start the next round at once.
			round_over = true;
			cleared = false;
			emitter.Active = false;
			if (timer_handler != null) timer_handler (this, new SurgeTimerEventArgs ());
		}
		
		private void Update_Bar ()
		{
			float unit = round_time > 0 ? JMath.Clamp (1.0f - time_acc / round_time) : 0.0f;
			
			bar.SetWidth (bar_width * unit);
			bar.Set_Coords_Unit_H (unit);
			
			if (!Enabled && !cleared) {
				bar.colour[0] = bar.colour[1] = bar.colour[2] = 0.6f;
			}
			else if (freeze_acc > 0) {
				// Frozen time shows in ice blue.
				bar.colour[0] = 0.5f;
				bar.colour[1] = 0.85f;
				bar.colour[2] = 1.0f;
			}
			else {
				bar.colour[0] = bar.colour[1] = bar.colour[2] = 1.0f;
			}
			
			float end_x = bar.PositionX + bar_width * unit;
			zone.centre_x = end_x;
			
			if (arrow_on) {
				tut_arrow.Update ();
				tut_arrow.position_x = end_x;
			}
		}
	}
}

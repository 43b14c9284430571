/*
 * Tracks one side's pressure and draws it as a vertical gauge bar. Each frame, pressure builds at
 * a rate that depends on the level and drains through the open vents. Vent states arrive through
 * Update_Vent, and the other side's vent states through opposite_vent_report. Update reports each
 * drop in pressure to the scorer as points, tints and flashes the bar as it fills, and does
 * nothing between Round_Over and New_Round. Init must run first, because it builds every quad, the
 * tutorial arrow and the warning overlay.
 */
using System;
using System.Linq;
using Sce.PlayStation.Core;

namespace Surge
{
	public class SurgeSidePressureGauge
	{
		/// <summary>
		/// Update divides pressure by this to get the 0–1 fill fraction, so it must be set before
		/// Update runs; Init does not set it.
		/// </summary>
		public float max_pressure;
		/// <summary>
		/// When true, Update pulls pressure back down to cap_unit of max_pressure. Init sets the
		/// default cap to 0.8.
		/// </summary>
		public bool capped;
		public float cap_unit;
		
		/// <summary>
		/// Each open vent's release grows linearly with this level.
		/// </summary>
		private int current_level;
		
		private Rectangle rect;
		private DisplayContainer container;
		
		private QuadTexture back;
		private QuadTexture bar;
		
		private float _pressure;
		private float _pressure_rate;
		/// <summary>
		/// Net change for the last frame, build plus (negative) release, before clamping; read
		/// through actual_pressure_rate.
		/// </summary>
		private float _current_pressure_rate;
		
		private bool cleared;
		/// <summary>
		/// Set by Round_Over, and Update returns at once while it is set.
		/// </summary>
		private bool mid_round;
		
		/// <summary>
		/// Time left on the warning overlay; when it counts down to zero or below, Update removes
		/// the overlay.
		/// </summary>
		private float flash_time_acc;
		
		private QuadColour warning_quad;
		
		private bool arrow_on;
		private SurgeTutorialArrow tut_arrow;
		
		private SurgeScorer scorer;
		
		/// <summary>
		/// Index 0 drains at the top release rate and the last index at the bottom rate.
		/// </summary>
		private bool[] vents;
		/// <summary>
		/// Read at the same indices as vents in Update, so it needs at least vents.Length entries.
		/// </summary>
		private bool[] opposite_report;
		
		public bool Enabled { get; set; }
		
		/// <summary>
		/// Flash phase in radians, kept within one turn by the modulo in Update.
		/// </summary>
		private float osc = 0.0f;
		
		public SurgeSidePressureGauge ()
		{
		}
		
		public void Init (int vent_count, int side_id, Rectangle gauge_rect, DisplayContainer display_container, SurgeScorer surge_scorer)
		{
			rect = gauge_rect;
			container = display_container;
			scorer = surge_scorer;
			
			vents = new bool[vent_count];
			
			back = new QuadTexture ();
			back.AlignV = QuadAlign.Bottom;
			back.AlignH = QuadAlign.Left;
			// Both quads hang from the rect's bottom edge at its horizontal centre, so SetHeight
			// grows the bar upward.
			back.PositionX = rect.X + rect.Width * 0.5f;
			back.PositionY = rect.Y + rect.Height;
			arrow_on = false;
			
			tut_arrow = new SurgeTutorialArrow ();
			tut_arrow.Set_Arrow (1);
			
			if (side_id == 0) {
				tut_arrow.position_x = rect.X + rect.Width;
				tut_arrow.angle = 90.0f;
			} else {
				tut_arrow.position_x = rect.X;
				tut_arrow.angle = 270.0f;
			}
			
			back.Texture = TextureDefinitions.ID_GAME_GAUGE_BACK;
			back.frame = 0;

			bar = new QuadTexture ();
			bar.AlignV = QuadAlign.Bottom;
			bar.AlignH = QuadAlign.Left;
			bar.PositionX = rect.X + rect.Width * 0.5f;
			bar.PositionY = rect.Y + rect.Height;
			
			warning_quad = new QuadColour ();
			warning_quad.Render_Flags = 2;
			warning_quad.AlignV = QuadAlign.Top;
			warning_quad.AlignH = QuadAlign.Centre;
			warning_quad.SetHeight (rect.Y * 4);
			warning_quad.PositionY = 0;

			// Side 0 covers the left half from x = 0; side 1 starts at the right screen edge and
			// uses a negative width to cover the right half.
			if (side_id == 0) {
				warning_quad.PositionX = 0;
				warning_quad.SetWidth (Definitions.Width * 0.5f);
			} else {
				warning_quad.PositionX = Definitions.Width;
				warning_quad.SetWidth (-Definitions.Width * 0.5f);
			}
			
			warning_quad.SetVertexColour (0, 0x22FF0000);
			warning_quad.SetVertexColour (1, 16711680); // red is ARGB
			warning_quad.SetVertexColour (2, 16711680); // red is ARGB
			warning_quad.SetVertexColour (3, 0x88FF0000);

			// Side 1's gauge is mirrored horizontally.
			if (side_id == 1) {
				bar.ScaleX = back.ScaleX = -1;
			}
			
			bar.Texture = TextureDefinitions.ID_GAME_GAUGE_BACK;
			bar.frame = 1;
			
			capped = false;
			cap_unit = 0.8f;
			
			container.Add_Child (back);
			container.Add_Child (bar);
		}

		public void Show_Arrow (DisplayContainer container)
		{
			// The Contains check stops repeated calls from adding the arrow twice.
			if (!container.Contains (tut_arrow.display)) container.Add_Child (tut_arrow.display);
			arrow_on = true;
		}
		
		public void Hide_Arrow ()
		{
			// Removing the arrow through its own parent works whatever container Show_Arrow was
			// given.
			if (tut_arrow.display.parent != null) {
				((DisplayContainer)tut_arrow.display.parent).Remove_Child (tut_arrow.display);
			}
			arrow_on = false;
		}

		public float pressure {
			get {
				return _pressure;
			}
			set {
				_pressure = value;
			}
		}
		
		public float pressure_rate {
			get {
				return _pressure_rate;
			}
			set {
				_pressure_rate = value;
			}
		}
		
		public bool[] opposite_vent_report {
			set {
				opposite_report = value;
			}
		}
		
		public float actual_pressure_rate {
			get {
				return _current_pressure_rate;
			}
		}
		
		public void Update_Vent (int index, bool status)
		{
			vents[index] = status;
		}
		
		public void Update ()
		{
			if (mid_round) return;

			float mod = Time.game_delta;
			
			// A zero multiplier stops both build and release, so pressure holds while the bar is
			// still redrawn grey.
			if (!Enabled) mod = 0;
			
			// After Cleared, building and venting both run at the cleared speed multiplier.
			if (cleared) mod *= GameDefinitions.CLEARED_TIME_MULTIPLIER;

			float add = _pressure_rate * mod;
		
			float release = 0;
			
			// Release per open vent is interpolated by position. With 5 vents, index 2 gives 2/4 =
			// 0.5, halfway between the top and bottom rates, plus the per-level increase; the
			// total is multiplied by the pair multiplier when the opposite vent is open.
			for (int i = 0; i < vents.Length; i++) {
				if (vents[i]) {
					release -= (GameDefinitions.VENT_TOP_PRESSURE_RELEASE + 
					(GameDefinitions.VENT_BOTTOM_PRESSURE_RELEASE - GameDefinitions.VENT_TOP_PRESSURE_RELEASE) * (i / ((float)vents.Length - 1.0f)) +
					GameDefinitions.VENT_PRESSURE_RELEASE_LEVEL_INCREASE * current_level) * (opposite_report[i] ? GameDefinitions.VENT_PRESSURE_PAIR_MULTIPLIER : 1.0f);
				}
			}
			
			float release_amount = release * mod;
			// Build is applied and clamped first, and old_pressure is captured after it, so points
			// come only from venting.
			_pressure = FMath.Min (max_pressure, _pressure + add);
			_current_pressure_rate = add + release_amount;
			
			float old_pressure = _pressure;
			
			_pressure += release_amount;

			_pressure = FMath.Max (0.0f, _pressure);
			_pressure = FMath.Min (max_pressure, _pressure);
			
			float p_unit = _pressure / max_pressure;

			if (capped) {
				if (p_unit > cap_unit) {
					// Pressure is set to cap_unit × max_pressure; for example, 0.8 × 100 = 80.
					_pressure = JMath.Map (cap_unit, 0.0f, 1.0f, 0.0f, max_pressure);
				}
			}

			// Points are the fall in the pressure-to-points curve over this frame, so they are
			// positive only when pressure dropped.
			float score = Score_Value_For_Pressure (old_pressure) - Score_Value_For_Pressure (_pressure);

			if (score > 0) {
				scorer.Pressure_Vented (score);
			}
			
			// Above the flash threshold, the flash speed rises with fill and the bar's alpha
			// swings between 0.5 and 1.
			if (p_unit > GameDefinitions.PRESSURE_GAUGE_FLASH_START_UNIT && Enabled) {
				float osc_speed = JMath.Map (p_unit, GameDefinitions.PRESSURE_GAUGE_FLASH_START_UNIT, 1.0f, GameDefinitions.PRESSURE_GAUGE_FLASH_START_RATE, GameDefinitions.PRESSURE_GAUGE_FLASH_END_RATE);
				// This uses the raw frame delta, not mod, so the flash keeps normal speed after
				// Cleared.
				osc += osc_speed * Time.game_delta;
				osc %= 2 * (float)Math.PI;
				bar.colour [3] = JMath.Map (FMath.Sin (osc), -1.0f, 1.0f, 0.5f, 1.0f);
			} else {
				bar.colour [3] = 1.0f;
			}
			
			if (Enabled) {
				// The tint goes from (0, 1, 231/255) when empty to (1, 0, 0) at half full.
				bar.colour [0] = JMath.Map (p_unit, 0.0f, 0.5f, 0.0f, 1.0f);
				bar.colour [1] = JMath.Map (p_unit, 0.0f, 0.5f, 1.0f, 0.0f);
				bar.colour [2] = JMath.Map (p_unit, 0.0f, 0.5f, 231.0f / 255.0f, 0.0f);
			} else {
				bar.colour [0] = 0.6f;
				bar.colour [1] = 0.6f;
				bar.colour [2] = 0.6f;
			}
			
			// The bar's height follows the fill: a rect 200 high at p_unit 0.25 gives a bar 50
			// high.
			bar.SetHeight (rect.Height * p_unit);
			bar.Set_Coords_Unit_V (p_unit);
			
			if (arrow_on) {
				tut_arrow.Update ();
				// The arrow tracks the top of the bar: its bottom edge minus the filled height.
				tut_arrow.position_y = bar.PositionY - rect.Height * p_unit;
			}
			
			if (flash_time_acc > 0) {
				flash_time_acc -= Time.game_delta;
				if (flash_time_acc <= 0) {
					container.Remove_Child (warning_quad);
				}
			}
		}
		
		public void New_Game ()
		{
			pressure = 0;
			capped = false;
			// Level 0 resets the build rate to its base value.
			Set_Level (0);
			New_Round ();
			Hide_Arrow ();
		}
		
		public void Round_Over ()
		{
			cleared = false;
			mid_round = true;
		}
		
		public void New_Round ()
		{
			cleared = false;
			mid_round = false;
		}
		
		public void Set_Level (int level)
		{
			current_level = level;
			pressure_rate = GameDefinitions.VENT_PRESSURE_BUILD_RATE + (level) * GameDefinitions.VENT_PRESSURE_BUILD_RATE_LEVEL_INCREASE;
		}
		
		public void Cleared ()
		{
			cleared = true;
		}
		
		public void Flash_Pressure_Warning ()
		{
			// Calling again while the overlay is shown restarts the countdown.
			flash_time_acc = GameDefinitions.VENT_WARNING_FLASH_TIME;
			container.Add_Child (warning_quad);
		}

		private float Score_Value_For_Pressure (float pressure)
		{
			// The pressure is raised to a power and then scaled; after Cleared, the bonus
			// multiplier applies as well.
			float value = FMath.Pow (pressure, GameDefinitions.GAUGE_PRESSURE_POINTS_POW) * GameDefinitions.GAUGE_PRESSURE_POINTS_MULTIPLIER;
			if (cleared) value *= GameDefinitions.CLEARED_VENT_BONUS_MULTIPLIER;
			return value;
		}
	}
}

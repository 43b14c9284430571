/*
 * Shows a score readout over a translucent strip that pops in scale and fades out, all timed by
 * game time accumulated in Update. Init must run first, since it binds the container and builds
 * both quads. Add attaches them and restarts the clock, Pop and Fade record start times against
 * that clock, and Update turns those times into scale and alpha each frame. Once a fade ends,
 * Update does nothing until the next Add.
 */
using Sce.PlayStation.Core;

namespace Surge
{
	public class SurgeEndRoundScoreDisplay
	{
		private DisplayContainer container;
		private FontPlotter field;
		private QuadSimple field_back;
		private float back_alpha = 0.7f;
		private float scale = 0.8f;
		private int displayed_score;
		private int actual_score;
		/// <summary>
		/// Clock time at which the current pop started; a pop plays while less than 0.15 s have
		/// passed since then.
		/// </summary>
		private float pop_time;
		private float time_acc;
		private bool added;
		private bool do_fade;
		private float fade_time;

		public SurgeEndRoundScoreDisplay()
		{

		}

		public void Init(DisplayContainer display_container)
		{
			container = display_container;
			field = new FontPlotter();
			field.align = QuadAlign.Left;
			field.alignV = QuadAlign.Top;
			field.font_id = (int)Fonts.FONT_SPECIAL_WHITE;
			field_back = new QuadSimple();
			field_back.AlignH = QuadAlign.Left;
			field_back.AlignV = QuadAlign.Top;
			field_back.SetWidth(Definitions.Width);
			field_back.SetHeight(FontManager.Instance.Get_Font_Map(field.font_id).CharPixelHeight);
			field_back.PositionX = Definitions.Width * 0.5f;
			field_back.Set_Colour(0);
			// Digits are forced to one width, 20 units narrower than the font's number width, so
			// every digit takes the same space.
			field.Set_Force_Monospace(true, FontManager.Instance.Get_Font_Map(field.font_id).Get_Numbers_Char_Width() - 20.0f);
			displayed_score = 0;
			actual_score = 0;
		}

		public void Set_Position(float px, float py)
		{
			field.PositionX = px;
			field.PositionY = py;
			field_back.PositionY = py;
		}

		public void Add()
		{
			// With both times zeroed, the first Updates fall inside the 0.15 s pop window, so the
			// readout pops as it appears.
			time_acc = 0.0f;
			pop_time = 0.0f;
			added = true;
			container.Add_Child(field_back);
			container.Add_Child(field);
			field_back.colour[3] = back_alpha;
			do_fade = false;
		}

		public void Pop()
		{
			// Calls within 0.15 s of the last pop start are ignored, so a pop still playing is not
			// restarted.
			if (time_acc - pop_time > 0.15f)
				pop_time = time_acc;
		}

		public void Fade()
		{
			// The number disappears at once; only the strip fades, timed from fade_time.
			container.Remove_Child(field);
			do_fade = true;
			fade_time = time_acc;
		}

		public void Set_Score(int score)
		{
			actual_score = score;
		}

		public void Update()
		{
			// Nothing advances before Add or after a finished fade.
			if (!added)
				return;

			time_acc += Time.game_delta;

			float ratio;
			if (do_fade)
			{
				ratio = (time_acc - fade_time) / 0.2f;
				field_back.colour[3] = JMath.Map(ratio, 0.0f, 1.0f, back_alpha, 0.0f);

				// After 0.2 s the strip is removed and added is cleared, so Update goes idle.
				if (ratio > 1.0f)
				{
					container.Remove_Child(field_back);
					added = false;
					do_fade = false;
				}
			}

			float scale_val = scale;
			float p_time = (time_acc - pop_time);
			if (p_time < 0.15f)
			{
				// 22.439947 is π / 0.14, so the sine runs one half wave as p_time goes from 0.01
				// to 0.15 s. The mapped value multiplies the base scale of 0.8.
				scale_val *= JMath.Map(FMath.Sin((p_time - 0.01f) * 22.439947f), -0.5f, 0.0f, 0.8f, 1.0f);
			}
			// The shown score jumps straight to the latest Set_Score value each frame.
			displayed_score = actual_score;
			field.ScaleX = field.ScaleY = scale_val;
			field.Set_String(displayed_score.ToString());
		}
	}

	public enum ArrowDirection
	{
		LEFT,
		RIGHT,
		UP,
		DOWN
	}

	/// <summary>
	/// Members are cast to int and used as font_id for FontManager lookups.
	/// </summary>
	public enum Fonts
	{
		FONT_MAIN,
		FONT_MAIN_BOLD,
		FONT_DBG,
		FONT_MENU,
		FONT_MENU_BOLD,
		FONT_SMALL,
		FONT_SMALL_BOLD,
		FONT_SPECIAL,
		FONT_SPECIAL_WHITE
	}

	public enum GameEventType
	{
		GAME_OVER,
		PAUSE
	}

	public enum LeaderBoardShow
	{
		GLOBAL,
		LOCAL
	}

	public enum MenuBacking
	{
		BACKING_MAIN,
		BACKING_POPUP
	}

	public struct PopupInfo
	{
		public PopupType type;
		public string message;
	}

	public enum PopupType
	{
		POPUP_HIGHSCORE,
		POPUP_TROPHY
	}

	public struct ScoreSubmissionResult
	{
		public ScoreSubmissionState state;
		public int previous_best;
		public int new_score;
	}

	public enum ScoreSubmissionState
	{
		BETTER,
		NO_BETTER,
		PENDING
	}

	public enum SurgeMenuEventArgs
	{
		PLAY_GAME,
		RESUME_GAME,
		RESTART_GAME,
		MAIN_MENU
	}

	public enum SurgeMenus
	{
		MENU_MAIN,
		MENU_PRE_GAME,
		MENU_OPTIONS,
		MENU_MORE_GAMES,
		MENU_LEADERBOARDS,
		MENU_SCORE_SUBMIT,
		MENU_LANGUAGE,
		MENU_CREDITS,
		MENU_INSTRUCTIONS,
		MENU_INSTRUCTIONS_OVERVIEW,
		MENU_INSTRUCTIONS_CONTROLS,
		MENU_INSTRUCTIONS_BLOCKS,
		MENU_TROPHY,
		MENU_TROPHY_DETAIL,
		MENU_PAUSED,
		MENU_PAUSED_RESTART,
		MENU_PAUSED_MAIN,
		MENU_GAME_OVER
	}

	public enum SurgeScoreEventType
	{
		SCORE,
		MULTIPLIER,
		COMBO,
		CLEARANCE,
		CLEARANCE_SPECIAL,
		CLEARANCE_MEGA,
		CLEARANCE_ULTRA,
		CLEARANCE_INSANE
	}

	internal struct SurgeSidePathTile
	{
		public int row;
		public int column;
		public bool is_routed;
		public bool top_routed;
		public bool bottom_routed;
		public bool left_routed;
		public bool right_routed;
		public bool is_occupied;
		public bool flood_done;
	}

	public enum SurgeVentEventType
	{
		VENT_AVAILABLE,
		VENT_UNAVAILABLE,
		VENT_OPENED,
		VENT_CLOSED
	}

	internal struct TileAnimationData
	{
		public bool active;
		public bool done;
		public bool delayed;
		public float start_time;
		public float delay;
		public float time;
		public float initial_x;
		public float final_x;
		public float initial_y;
		public float final_y;
		public SurgeTile tile;
	}

	public enum TileChangeType
	{
		ADDED,
		REMOVED
	}

	internal struct TileColumn
	{
		public int side;
		public int column;
	}

	/// <summary>
	/// Only X2, X3, the three switchers, BOMB, WILDCARD and FRENZY have type_texts entries, so the
	/// block tutorial ignores the other types.
	/// </summary>
	public enum TileType
	{
		NORMAL,
		FREEZE,
		WILDCARD,
		SWITCHER2,
		SWITCHER3,
		SWITCHER4,
		BOMB,
		X2,
		X3,
		ROCKET,
		ROCK,
		FRENZY
	}
}

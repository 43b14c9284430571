namespace Surge
{
	/// <summary>
	/// The game's tuning values and settings. Times are in seconds, rates per second, distances in
	/// layout units (1196x720), colours 0xRRGGBB with no alpha unless noted.
	/// </summary>
	public class GameDefinitions
	{
		/// <summary>
		/// One colour per vent row (the board has 6 rows); the vent of row i has colour i. Index
		/// COLOUR_COUNT is the open colour of uncoloured tiles and of a selection not yet fixed.
		/// </summary>
		public const int COLOUR_COUNT = 6;
		public static uint[] COLOURS = new uint[] { 0xFF2222, 0xFF9900, 0xFFEE00, 0x33FF33, 0x00CCFF, 0xCC44FF, 0xFFFFFF };
		public static uint[] DIM_COLOURS = new uint[] { 0x801111, 0x804C00, 0x807700, 0x198019, 0x006680, 0x662280, 0x808080 };
		public static uint ON_SCREEN_LINE_COLOUR = 0xFFFFFF;
		public static uint ON_SCREEN_LINE_COLOUR_DIM = 0x808080;
		/// <summary>
		/// Leaderboard text colours, with alpha.
		/// </summary>
		public const uint HIGHSCORE_COLOUR_PLAYER = 0xFFFFD800;
		public const uint HIGHSCORE_COLOUR_OTHER = 0xFFFFFFFF;

		/// <summary>
		/// Settings kept in the save data. The tutorial runs while DO_TUTORIAL is set; a block
		/// tutorial (indices 2..7, by SurgeBlockTutorialMessage.type_texts) shows until its flag
		/// is set.
		/// </summary>
		public static bool DO_TUTORIAL = true;
		public static bool[] BLOCK_TUTORIALS = new bool[8];

		public const string SCORE_FORMAT = "#,0";
		public const string GAME_SCORE_FORMAT = "00000000";

		/// <summary>
		/// Scoring.
		/// </summary>
		public const int POINTS_PER_TILE = 100;
		public const int POINTS_PER_STAR_TILE = 500;
		public const float ONE_VENT_MULTIPLIER = 2f;
		public const float TWO_VENT_MULTIPLIER = 4f;
		public const int CLEARED_BONUS = 10000;
		public const int TILES_CLEARANCE_SPECIAL = 6;
		public const int TILES_CLEARANCE_MEGA = 9;
		public const int TILES_CLEARANCE_ULTRA = 12;
		public const int TILES_CLEARANCE_INSANE = 15;
		public const int POINTS_CLEARANCE_SPECIAL = 25000;
		public const int POINTS_CLEARANCE_MEGA = 50000;
		public const int POINTS_CLEARANCE_ULTRA = 100000;
		public const int POINTS_CLEARANCE_INSANE = 250000;
		public const float CLEARED_TIME_BONUS_PER_SECOND = 1000f;
		public const float GAUGE_PRESSURE_POINTS_POW = 1.5f;
		public const float GAUGE_PRESSURE_POINTS_MULTIPLIER = 10f;
		public const float CLEARED_VENT_BONUS_MULTIPLIER = 2f;
		public const float SCORE_FREEZE_TICK_TIME = 1.5f;

		/// <summary>
		/// Scores that end levels 0..4; past them each level needs LEVEL_INCREASE_POST_THRESHOLD
		/// more.
		/// </summary>
		public static int[] LEVEL_THRESHOLDS = new int[] { 100000, 250000, 500000, 800000, 1200000 };
		public const int LEVEL_INCREASE_POST_THRESHOLD = 500000;
		public const int LEVEL_BONUS = 50000;

		/// <summary>
		/// Pressure gauges and vents.
		/// </summary>
		public const float VENT_PRESSURE_MAX = 100f;
		public const float VENT_PRESSURE_BUILD_RATE = 1f;
		public const float VENT_PRESSURE_BUILD_RATE_LEVEL_INCREASE = 0.15f;
		public const float VENT_TOP_PRESSURE_RELEASE = 4f;
		public const float VENT_BOTTOM_PRESSURE_RELEASE = 10f;
		public const float VENT_PRESSURE_RELEASE_LEVEL_INCREASE = 0.25f;
		public const float VENT_PRESSURE_PAIR_MULTIPLIER = 2f;
		public const float CLEARED_TIME_MULTIPLIER = 3f;
		public const float VENT_OPEN_TIME = 3f;
		public const float VENT_OPEN_TIME_LEVEL_DECREASE = 0.1f;
		public const float VENT_PAIR_OPEN_TIME = 5f;
		public const float VENT_PAIR_OPEN_TIME_LEVEL_DECREASE = 0.15f;
		public const float VENT_EMIT_RATE_OPEN = 30f;
		public const float VENT_EMIT_RATE_PAIR = 60f;
		public const float VENT_ARROW_INSET = 60f;
		public const float VENT_WARNING_ARROW_SCALE = 0.6f;
		public const float VENT_WARNING_FLASH_TIME = 0.3f;
		public const float PRESSURE_GAUGE_FLASH_START_UNIT = 0.7f;
		public const float PRESSURE_GAUGE_FLASH_START_RATE = 4f;
		public const float PRESSURE_GAUGE_FLASH_END_RATE = 20f;
		public const float PRESSURE_WARNING_SOUND_START_UNIT = 0.75f;
		public const float PRESSURE_WARNING_SOUND_INTERVAL = 1f;

		/// <summary>
		/// The band drawn across a row while both its vents are open.
		/// </summary>
		public const float VENT_PAIR_INSET_X = 10f;
		public const float VENT_PAIR_INSET_Y_UNIT = 0.8f;
		public const float VENT_PAIR_WHITE_UNIT = 0.3f;
		public const float VENT_PAIR_OPEN_EFFECT_TIME = 0.3f;
		public const float VENT_PAIR_OPEN_EFFECT_POW = 0.5f;
		public const float VENT_PAIR_CLOSE_TIME = 0.3f;
		public const float VENT_PAIR_CLOSE_POW = 2f;

		/// <summary>
		/// Frames of game_icons_all.png (4x4 grid): each type's frame is its TileType value; the
		/// star sits in NORMAL's frame 0, since only normal tiles are starred.
		/// </summary>
		public const int TILE_FRAME_STAR = 0;
		public const int TILE_FRAME_FREEZE = 1;
		public const int TILE_FRAME_WILDCARD = 2;
		public const int TILE_FRAME_SWITCH2 = 3;
		public const int TILE_FRAME_SWITCH3 = 4;
		public const int TILE_FRAME_SWITCH4 = 5;
		public const int TILE_FRAME_BOMB = 6;
		public const int TILE_FRAME_X2 = 7;
		public const int TILE_FRAME_X3 = 8;
		public const int TILE_FRAME_FRENZY_BAD = 11;

		/// <summary>
		/// Tiles.
		/// </summary>
		public const float TILE_SWITCH_TIME_2 = 2f;
		public const float TILE_SWITCH_TIME_3 = 1.75f;
		public const float TILE_SWITCH_TIME_4 = 1.5f;
		public const float TILE_INACTIVE_UNIT = 0.5f;
		public const float TILE_SELECTION_PAD_OUT = 1.5f;
		public const float TILE_OVERDRAW_KILL_DELAY = 0.15f;
		public const float TILE_DROP_TIME = 0.4f;
		public const float TILE_DROP_MINIMUM = 8f;
		public const float TILE_DROP_LEVEL_INCREMENT = 0.5f;
		public const float TILE_DROP_MAXIMUM = 12f;
		public const float STAR_BLOCK_CERTAINTY = 0.2f;
		public const int STAR_BLOCK_CERTAINS = 6;
		public const float FRENZY_TIME = 8f;
		public const float LINE_FAIL_SHOW_TIME = 0.5f;

		/// <summary>
		/// Odds of each tile type by level; levels past the end use the last row.
		/// </summary>
		public static Level_Tile_Distribution_Table[] tile_probabilities = new Level_Tile_Distribution_Table[] {
			//                                normal  wild  sw2   sw3   sw4   bomb  x2    x3    frenzy
			new Level_Tile_Distribution_Table(1f,     0f,   0f,   0f,   0f,   0f,   0f,   0f,   0f),
			new Level_Tile_Distribution_Table(0.96f,  0f,   0f,   0f,   0f,   0f,   1f,   0f,   0f),
			new Level_Tile_Distribution_Table(0.94f,  1f,   0f,   0f,   0f,   0f,   1f,   0f,   0f),
			new Level_Tile_Distribution_Table(0.92f,  1f,   1f,   0f,   0f,   0f,   1f,   0f,   0f),
			new Level_Tile_Distribution_Table(0.9f,   1f,   1f,   0f,   0f,   1f,   1f,   0.5f, 0f),
			new Level_Tile_Distribution_Table(0.88f,  1f,   1f,   0.5f, 0f,   1f,   1f,   0.5f, 0.5f),
			new Level_Tile_Distribution_Table(0.86f,  1f,   1f,   0.5f, 0.5f, 1f,   1f,   0.75f,0.75f),
			new Level_Tile_Distribution_Table(0.84f,  1f,   1f,   0.75f,0.5f, 1f,   1f,   1f,   1f),
		};

		/// <summary>
		/// Effects.
		/// </summary>
		public const float BLOCK_SPARKLE_SPEED = 40f;
		public const float BLOCK_SPARKLE_DAMP = 0.96f;
		public const float BLOCK_SPARKLE_LIFE = 0.6f;
		public const float BLOCK_SPARKLE_SINGLE = 4f;
		public const float BLOCK_SPARKLE_PAIR = 10f;
		public const float BLOCK_SHAKE_SINGLE = 1.5f;
		public const float BLOCK_SHAKE_PAIR = 3f;
		public const float BLOCK_PULSE_RATE = 2f;
		public const int BLOCK_SELECTION_PARTICLE_COUNT = 16;
		public const float BLOCK_SELECTION_PARTICLE_POWER = 200f;
		public const float BLOCK_SELECTION_PARTICLE_DAMP = 0.92f;
		public const float BLOCK_SELECTION_PARTICLE_LIFE = 0.5f;
		public const float BLOCK_SHATTER_LIFE = 0.6f;
		public const float BLOCK_SHATTER_THROW_MIN = 2f;
		public const float BLOCK_SHATTER_THROW_MAX = 6f;
		public const float BLOCK_SHATTER_THROW_CORNER_VARIANCE = 20f;
		public const float BLOCK_SHATTER_THROW_DAMP = 0.97f;
		public const float BLOCK_SHATTER_THROW_CENTRE_FACTOR = 0.5f;
		public const float BOMB_SCREEN_SHAKE_TIME = 0.5f;
		public const float BOMB_SCREEN_SHAKE_INTENSITY = 8f;
		public const float SCORE_PARTICLE_LIFE = 0.8f;
		public const float SCORE_PARTICLE_SCALE = 0.4f;
		public const float GAME_MESSAGE_PARTICLE_LIFE = 1.5f;
		public const float GAME_MESSAGE_PARTICLE_SCALE = 0.8f;
		public const float GAME_MESSAGE_PARTICLE_DAMP = 0.98f;
		public const float MENU_LIGHTNING_ANIM_TIME_MIN = 0.03f;
		public const float MENU_LIGHTNING_ANIM_TIME_MAX = 0.1f;

		/// <summary>
		/// Messages: Y positions as a share of the screen height.
		/// </summary>
		public const float POPUP_MESSAGE_POSITION_Y_UNIT = 0.4f;
		public const float POPUP_MESSAGE_DISPLAY_TIME = 3f;
		public const float POPUP_FADE_TIME = 0.5f;
		public const float TUT_MESSAGE_Y_UNIT = 0.35f;
		public const float TUT_MESSAGE_Y_UNIT_VENTS = 0.2f;
		public const float TUT_MESSAGE_Y_UNIT_STAR = 0.8f;
		public const float TUT_MESSAGE_LIFE = 4f;
		public const float TUT_MESSAGE_LIFE_STAR = 3f;
	}

	/// <summary>
	/// One level's tile odds. normal is the chance of a plain tile; failing that, a roll over
	/// aggregate (the sum of the special odds) picks the first type whose running total exceeds
	/// it, so each special field holds the running total up to and including its type.
	/// </summary>
	public class Level_Tile_Distribution_Table
	{
		public float normal, wildcard, switch_2, switch_3, switch_4, bomb, x2, x3, frenzy, aggregate;

		public Level_Tile_Distribution_Table(float normal, float wildcard, float switch_2, float switch_3, float switch_4, float bomb, float x2, float x3, float frenzy)
		{
			this.normal = normal;
			this.wildcard = wildcard;
			this.switch_2 = this.wildcard + switch_2;
			this.switch_3 = this.switch_2 + switch_3;
			this.switch_4 = this.switch_3 + switch_4;
			this.bomb = this.switch_4 + bomb;
			this.x2 = this.bomb + x2;
			this.x3 = this.x2 + x3;
			this.frenzy = this.x3 + frenzy;
			aggregate = this.frenzy;
		}
	}
}

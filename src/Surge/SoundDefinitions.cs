/*
 * Registers every music track and sound effect with SoundManager and keeps the returned handles in
 * static fields, which other code passes back to SoundManager to play them. Init_Sounds must run
 * before any of these fields is used; until then each one holds 0, the int default.
 */
namespace Surge
{
public class SoundDefinitions
{
	public static int ID_SOUND_BUTTON;
	public static int ID_NEW_BEST;
	
	public static int ID_LEVEL_UP;
	public static int ID_CLEARANCE;
	public static int ID_SHATTER;
	public static int ID_CONNECTION;
	public static int ID_CONNECTION_SUPER;
	public static int ID_CONNECTION_SUPER_SPECIAL;
	public static int ID_CONNECTION_FAIL;
	public static int ID_POINTS_TICK;
	
	public static int ID_VENT_RELEASE;
	public static int ID_VENT_PAIR_RELEASE;
	public static int ID_VENT_LOOP;
	public static int ID_VENT_AVAILABLE;
	public static int ID_VENT_AVAILABLE_RELEASE;
	
	public static int ID_BOMB_CONNECTED;
	public static int ID_BOMB_DESTROYED;
	
	public static int ID_X2_CONNECTED;
	public static int ID_X3_CONNECTED;
	public static int ID_WILDCARD_CONNECTED;
	public static int ID_SWITCHER_CONNECTED;
	public static int ID_FRENZY_CONNECTED_POSITIVE;
	public static int ID_FRENZY_CONNECTED_NEGATIVE;
	public static int ID_FRENZY_DESTROYED_NEGATIVE;
	public static int ID_FRENZY_MUSIC;

	public static int ID_BLOCK_FALL;
	public static int ID_PRESSURE_WARNING;
	
	public static int ID_CYBORGS;
	
	// Music
	public static int ID_BGM_MAIN;
	public static int ID_BGM_MENU;

	public SoundDefinitions()
	{
	}
	
	public static void Init_Sounds()
	{
		// Music
		string musdir = "/Application/assets/sound/music/";
		// Only these two tracks go through Add_Music. Everything below goes through Add_Sound,
		// including ID_FRENZY_MUSIC.
		ID_BGM_MAIN = SoundManager.Add_Music(musdir+"game_music.mp3");
		ID_BGM_MENU = SoundManager.Add_Music(musdir+"menu_music.mp3");

		string sfxdir = "/Application/assets/sound/sound/";
		
		ID_SOUND_BUTTON = SoundManager.Add_Sound(sfxdir+"menu_select.wav");
		
		ID_NEW_BEST = SoundManager.Add_Sound(sfxdir+"new_best_score.wav");
		// Where a second float argument is given, it is passed through to Add_Sound; calls that
		// omit it leave that value to Add_Sound.
		ID_LEVEL_UP = SoundManager.Add_Sound(sfxdir+"levelup_awarded.wav", 0.7f);
		ID_CLEARANCE = SoundManager.Add_Sound(sfxdir+"completion_awarded.wav");
		ID_SHATTER = SoundManager.Add_Sound(sfxdir+"block_destroyed_augmented.wav");
		
		ID_POINTS_TICK = SoundManager.Add_Sound(sfxdir+"points_awarded.wav");
		ID_CONNECTION = SoundManager.Add_Sound(sfxdir+"block_connected.wav");
		ID_CONNECTION_SUPER = SoundManager.Add_Sound(sfxdir+"block_connected_super.wav");
		ID_CONNECTION_SUPER_SPECIAL = SoundManager.Add_Sound(sfxdir+"block_connected_super_special.wav");
		ID_CONNECTION_FAIL = SoundManager.Add_Sound(sfxdir+"failed_connection.wav", 0.9f);
		
		ID_VENT_RELEASE = SoundManager.Add_Sound(sfxdir+"vent_release.wav", 0.7f);
		ID_VENT_PAIR_RELEASE = SoundManager.Add_Sound(sfxdir+"vent_release_double.wav", 0.7f);
		// ID_VENT_LOOP passes 0 for the second argument, the lowest value passed anywhere in this
		// list.
		ID_VENT_LOOP = SoundManager.Add_Sound(sfxdir+"vent_loop.wav", 0);
		ID_VENT_AVAILABLE = SoundManager.Add_Sound(sfxdir+"vent_available.wav", 0.2f);
		
		ID_BOMB_CONNECTED = SoundManager.Add_Sound(sfxdir+"bomb_connected.wav", 0.8f);
		ID_BOMB_DESTROYED = SoundManager.Add_Sound(sfxdir+"bomb_destroyed.wav");
		
		ID_X2_CONNECTED = SoundManager.Add_Sound(sfxdir+"x2_block.wav");
		ID_X3_CONNECTED = SoundManager.Add_Sound(sfxdir+"x2_block.wav");
		ID_WILDCARD_CONNECTED = SoundManager.Add_Sound(sfxdir+"wildcard_block.wav", 0.6f);
		ID_SWITCHER_CONNECTED = SoundManager.Add_Sound(sfxdir+"switcher_block.wav", 0.4f);
		ID_FRENZY_CONNECTED_POSITIVE = SoundManager.Add_Sound(sfxdir+"frenzy_switcher_connected_positive.wav", 0.8f);
		ID_FRENZY_CONNECTED_NEGATIVE = SoundManager.Add_Sound(sfxdir+"frenzy_switcher_connected_negative.wav", 0.8f);
		ID_FRENZY_DESTROYED_NEGATIVE = SoundManager.Add_Sound(sfxdir+"frenzy_switcher_destroyed_negative.wav", 0.8f);
		ID_FRENZY_MUSIC = SoundManager.Add_Sound(sfxdir+"frenzy_music.wav", 0.8f);

		ID_BLOCK_FALL = SoundManager.Add_Sound(sfxdir+"blocks_falling.wav", 0.8f);
		ID_PRESSURE_WARNING = SoundManager.Add_Sound(sfxdir+"pressure_alert_single.wav", 0.3f);
		
		ID_CYBORGS = SoundManager.Add_Sound(sfxdir+"cyborg_wide.wav", 1.0f);
		
	}
}
}

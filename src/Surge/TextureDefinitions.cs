/*
 * Maps texture file names to integer IDs that TextureManager assigns. Register_Splash loads only
 * the splash image. Register_Textures loads the rest from the textures folder and its more_games/
 * and instructions/ subfolders, and stores each returned ID in a static field. Other code such as
 * SurgeSideVent reads these fields, so each one holds the int default until its registration has
 * run. Textures given a TextureInfo go through the two-argument overload and the others through
 * the path-only overload; the popup and game backgrounds are chosen by screen width.
 */
namespace Surge
{
	/// <summary>
	/// Texture definitions.
	/// </summary>
	public class TextureDefinitions {
		
		/// <summary>
		/// The texture locations.
		/// </summary>
		public const string	TEX_SPLASH 					= "splash_screen.png";
		
		/// <summary>
		/// These constants hold bare file names, some containing spaces, and are used exactly as
		/// written. The Register_ methods put the textures folder in front of them.
		/// </summary>
		public const string	TEX_VENT_EMPTY				= "vent_colours_grey.png";
		public const string	TEX_VENT_FULL 				= "vent_full.png";
		public const string	TEX_VENT_RELEASE 			= "vent release_red_green.png";
		public const string	TEX_SCREEN_POPUP 			= "popup.png";
		/// <summary>
		/// These are smaller versions of the popup and game backgrounds, used when
		/// Definitions.Actual_Width is 960 or less.
		/// </summary>
		public const string TEX_SCREEN_POPUP_SMALLER	= "popup_901x544.png";
		public const string TEX_SCREEN_GAME				= "game_background.png";
		public const string TEX_SCREEN_GAME_SMALLER		= "game_background_901x544.png";
		public const string	TEX_SCREEN_NET 				= "net_s.png";
		
		public const string	TEX_BUTTON_LARGE 			= "button_large.png";
		public const string TEX_BUTTON_LEADERBOARD		= "button_leaderboard.png";
		public const string TEX_BUTTON_BACK				= "button_back.png";
		public const string TEX_BUTTON_PAUSE			= "button_pause.png";
		public const string TEX_BUTTON_ARROW			= "button_arrow.png";
		public const string TEX_BUTTON_TROPHY			= "trophy.png";
		public const string	TEX_POPUP	 				= "trophy_unlocked.png";
		
		public const string TEX_MENU_TOP				= "menu_title.png";
		public const string TEX_MENU_SLIDER_BACK		= "dragbox_background.png";
		public const string TEX_MENU_SLIDER_HANDLE		= "options_dragbox.png";
		
		public const string	TEX_EFFECT_LENS_FLARE 		= "lens_flare.png";
		public const string TEX_EFFECT_TEXT_LINE		= "electric text line.png";
		
		public const string TEX_GAME_BLOCK				= "blocks_combined.png";
		public const string TEX_GAME_BLOCK_LIT			= "gameBlocks_lit.png";
		public const string TEX_GAME_BLOCK_EDGES		= "gameBlocks_edges.png";
		public const string TEX_GAME_BLOCK_ICONS		= "game_icons_all.png";
		public const string TEX_GAME_BLOCK_ICON_FRENZY	= "frenzy_block_stripe_animation.png";
		public const string TEX_GAME_BLOCK_ELECTRIC		= "Block_electric_grey.png";
		
		public const string TEX_GAME_TIMER_BACK			= "timers.png";
		public const string TEX_GAME_GAUGE_BACK			= "pressure_gauges.png";
		public const string TEX_GAME_PAUSE_HOLDER		= "level_pause_holder.png";
		
		public const string TEX_GAME_BLOCK_STARS		= "star_block_large.png";
		
		public const string TEX_PULSE					= "pulse.png";
		public const string	TEX_TUT_ARROW				= "tutorial_arrow.png";
		
		//More games
		public const string MORE_LOCATION				= "more_games/";
		/// <summary>
		/// These are the image files loaded from the more_games/ subfolder.
		/// </summary>
		public const string TEX_VELOCITY				= "velocity.png";
		public const string TEX_COCONUTS				= "coconut.png";
		public const string TEX_FUEL					= "fuel.png";
		
		//Instructions
		public const string INSTR_LOCATION				= "instructions/";
		public const string TEX_INST_0					= "instructions_0.png";
		public const string TEX_INST_1					= "instructions_1.png";
		public const string TEX_INST_2					= "instructions_2.png";
		public const string TEX_INST_3					= "instructions_3.png";
		public const string TEX_INST_4					= "instructions_4.png";
		public const string TEX_INST_5					= "instructions_5.png";
		public const string TEX_INST_6					= "instructions_6.png";
		public const string TEX_INST_7					= "instructions_7.png";
		public const string TEX_INST_STAR_1				= "instructions_starred_1.png";
		public const string TEX_INST_STAR_2				= "instructions_starred_2.png";
		public const string TEX_INST_X2_1				= "instructions_x2_1.png";
		public const string TEX_INST_X2_2				= "instructions_x2_2.png";
		public const string TEX_INST_X3_1				= "instructions_x3_1.png";
		public const string TEX_INST_X3_2				= "instructions_x3_2.png";
		public const string TEX_INST_SWITCH_1			= "instructions_switch_1.png";
		public const string TEX_INST_SWITCH_2			= "instructions_switch_2.png";
		public const string TEX_INST_BOMB_1				= "instructions_bomb_1.png";
		public const string TEX_INST_BOMB_2				= "instructions_bomb_2.png";
		public const string TEX_INST_WILD_1				= "instructions_wild_1.png";
		public const string TEX_INST_WILD_2				= "instructions_wild_2.png";
		public const string TEX_INST_FRENZY_1			= "instructions_frenzy_1.png";
		public const string TEX_INST_FRENZY_2			= "instructions_frenzy_2.png";
		
		/// <summary>
		/// The texture IDs for registed textures.
		/// </summary>
		public static int ID_SPLASH;
		public static int ID_OFF_SCREEN;
		public static int ID_OFF_SCREEN2;
		public static int ID_OFF_SCREEN3;
		
		/// <summary>
		/// Each field here is filled with the ID that TextureManager returns for its file, and
		/// holds the int default until then.
		/// </summary>
		public static int ID_VENT_EMPTY;
		public static int ID_VENT_FULL;
		public static int ID_VENT_RELEASE;

		/// <summary>
		/// ID_SCREEN_POPUP and ID_SCREEN_GAME receive whichever size variant Register_Textures
		/// picked, so code that reads them does not choose between the two files.
		/// </summary>
		public static int ID_SCREEN_POPUP;
		public static int ID_SCREEN_GAME;
		public static int ID_SCREEN_NET;
		
		public static int ID_BUTTON_LARGE;
		public static int ID_BUTTON_LEADERBOARD;
		public static int ID_BUTTON_BACK;
		public static int ID_BUTTON_PAUSE;
		public static int ID_BUTTON_ARROW;
		public static int ID_BUTTON_TROPHY;
		
		public static int ID_POPUP;
		
		public static int ID_MENU_TOP;
		public static int ID_MENU_SLIDER_BACK;
		public static int ID_MENU_SLIDER_HANDLE;
		
		public static int ID_EFFECT_LENS_FLARE;
		public static int ID_EFFECT_TEXT_LINE;
		
		public static int ID_GAME_BLOCKS;
		public static int ID_GAME_BLOCKS_LIT;
		public static int ID_GAME_BLOCKS_EDGES;
		public static int ID_GAME_BLOCK_ICONS;
		public static int ID_GAME_BLOCK_ICON_FRENZY;
		public static int ID_GAME_BLOCK_ELECTRIC;
		
		public static int ID_GAME_TIMER_BACK;
		public static int ID_GAME_GAUGE_BACK;
		public static int ID_GAME_PAUSE_HOLDER;
		
		public static int ID_GAME_BLOCKS_STARS;
		
		public static int ID_PULSE;
		public static int ID_TUT_ARROW;
		
		/// <summary>
		/// These three fields come from the more_games/ subfolder.
		/// </summary>
		public static int ID_MORE_VELOCITY;
		public static int ID_MORE_COCONUT;
		public static int ID_MORE_FUEL;
		
		/// <summary>
		/// These fields are filled from the instructions/ subfolder, one per TEX_INST_ constant, in
		/// the order the constants are declared.
		/// </summary>
		public static int ID_INSTR_0;
		public static int ID_INSTR_1;
		public static int ID_INSTR_2;
		public static int ID_INSTR_3;
		public static int ID_INSTR_4;
		public static int ID_INSTR_5;
		public static int ID_INSTR_6;
		public static int ID_INSTR_7;
		public static int ID_INST_STAR_1;
		public static int ID_INST_STAR_2;
		public static int ID_INST_X2_1;
		public static int ID_INST_X2_2;
		public static int ID_INST_X3_1;
		public static int ID_INST_X3_2;
		public static int ID_INST_SWITCH_1;
		public static int ID_INST_SWITCH_2;
		public static int ID_INST_BOMB_1;
		public static int ID_INST_BOMB_2;
		public static int ID_INST_WILD_1;
		public static int ID_INST_WILD_2;
		public static int ID_INST_FRENZY_1;
		public static int ID_INST_FRENZY_2;
		
		public TextureDefinitions () {
		}
		
		/// <summary>
		/// This loads the splash image separately from Register_Textures and sets only ID_SPLASH.
		/// It uses the same root folder.
		/// </summary>
		public static void Register_Splash () {
			string folder = "/Application/assets/textures/";
			
			ID_SPLASH 			= Register_Texture (folder + TEX_SPLASH);
		}
		
		/// <summary>
		/// Register_Textures stores each load result in its matching field. When a TextureInfo is
		/// given, it is passed unchanged to TextureManager.Load_Texture.
		/// </summary>
		public static void Register_Textures () {
			
			string folder = "/Application/assets/textures/";
			
			// SurgeSideVent reads frame_width and frame_height for ID_VENT_EMPTY and
			// ID_VENT_RELEASE through Get_Texture_Info, so these registrations must finish before
			// any vent's Init runs.
			ID_VENT_EMPTY		= Register_Texture (folder + TEX_VENT_EMPTY,		new TextureInfo(128, 256, 32, 128, 0));
			ID_VENT_FULL		= Register_Texture (folder + TEX_VENT_FULL,			new TextureInfo(512, 256, 128, 128, 0));
			ID_VENT_RELEASE		= Register_Texture (folder + TEX_VENT_RELEASE,		new TextureInfo(1024, 1024, 256, 128, 28));
			
			// An Actual_Width above 960 picks the full-size files, while 960 or less picks the
			// _901x544 files. Both choices get the same TextureInfo, built from Definitions.Width
			// and Definitions.Height.
			ID_SCREEN_POPUP		= Register_Texture (folder + ((Definitions.Actual_Width > 960) ? TEX_SCREEN_POPUP : TEX_SCREEN_POPUP_SMALLER),		new TextureInfo(Definitions.Width, Definitions.Height));
			ID_SCREEN_GAME		= Register_Texture (folder + ((Definitions.Actual_Width > 960)? TEX_SCREEN_GAME : TEX_SCREEN_GAME_SMALLER),			new TextureInfo(Definitions.Width, Definitions.Height));
			// The net texture is registered with TextureWrapMode.Repeat, so sampling past its
			// edges wraps around instead of clamping.
			ID_SCREEN_NET		= Register_Texture (folder + TEX_SCREEN_NET,		new TextureInfo(32, 32, Sce.PlayStation.Core.Graphics.TextureWrapMode.Repeat));
			
			ID_POPUP			= Register_Texture (folder + TEX_POPUP,				new TextureInfo(512, 256, 512, 108, 0));
			
			ID_MENU_TOP			= Register_Texture (folder + TEX_MENU_TOP,			new TextureInfo(1024, 128));
			// This texture is registered without a TextureInfo, like ID_GAME_PAUSE_HOLDER and the
			// more_games and instruction images. The single-argument Load_Texture decides how
			// these are set up.
			ID_MENU_SLIDER_BACK	= Register_Texture (folder + TEX_MENU_SLIDER_BACK);
			ID_MENU_SLIDER_HANDLE	= Register_Texture (folder + TEX_MENU_SLIDER_HANDLE,	new TextureInfo(128, 256, 70, 70, 0));
			
			ID_EFFECT_LENS_FLARE = Register_Texture (folder + TEX_EFFECT_LENS_FLARE,new TextureInfo(512, 2048, 450, 172, 0));
			ID_EFFECT_TEXT_LINE = Register_Texture (folder + TEX_EFFECT_TEXT_LINE,	new TextureInfo(256, 256, 100, 30, 16));

			ID_BUTTON_LARGE = Register_Texture (folder + TEX_BUTTON_LARGE,			new TextureInfo(512, 256, 512, 116, 0));
			ID_BUTTON_LEADERBOARD 	= Register_Texture (folder + TEX_BUTTON_LEADERBOARD, new TextureInfo(256, 256, 241, 98, 0));
			ID_BUTTON_BACK 		= Register_Texture (folder + TEX_BUTTON_BACK, 		new TextureInfo(256, 256, 203, 114, 0));
			ID_BUTTON_PAUSE 	= Register_Texture (folder + TEX_BUTTON_PAUSE, 		new TextureInfo(128, 128, 76, 58, 0));
			ID_BUTTON_ARROW 	= Register_Texture (folder + TEX_BUTTON_ARROW, 		new TextureInfo(256, 512, 157, 151, 0));
			ID_BUTTON_TROPHY 	= Register_Texture (folder + TEX_BUTTON_TROPHY, 	new TextureInfo(512, 512, 180, 180, 0));

			ID_GAME_BLOCKS 				= Register_Texture (folder + TEX_GAME_BLOCK,			new TextureInfo(512, 512, 106, 106, 0));
			ID_GAME_BLOCKS_LIT 			= Register_Texture (folder + TEX_GAME_BLOCK_LIT,		new TextureInfo(256, 512, 106, 106, 0));
			ID_GAME_BLOCKS_EDGES 		= Register_Texture (folder + TEX_GAME_BLOCK_EDGES,		new TextureInfo(128, 256, 106, 24, 0));
			ID_GAME_BLOCK_ICONS 		= Register_Texture (folder + TEX_GAME_BLOCK_ICONS,		new TextureInfo(512, 512, 106, 106, 0));
			ID_GAME_BLOCK_ICON_FRENZY 	= Register_Texture (folder + TEX_GAME_BLOCK_ICON_FRENZY,new TextureInfo(512, 512, 75, 75, 25));
			ID_GAME_BLOCK_ELECTRIC		= Register_Texture (folder + TEX_GAME_BLOCK_ELECTRIC,	new TextureInfo(512, 1024, 128, 128, 21));
			
			ID_GAME_TIMER_BACK 			= Register_Texture (folder + TEX_GAME_TIMER_BACK,		new TextureInfo(1196, 50, 1196, 25, 0));
			ID_GAME_GAUGE_BACK 			= Register_Texture (folder + TEX_GAME_GAUGE_BACK,		new TextureInfo(60, 662, 30, 662, 0));
			ID_GAME_PAUSE_HOLDER		= Register_Texture (folder + TEX_GAME_PAUSE_HOLDER);
			
			ID_GAME_BLOCKS_STARS		= Register_Texture (folder + TEX_GAME_BLOCK_STARS,		new TextureInfo(512, 1024, 250, 250, 0));
			
			ID_TUT_ARROW		= Register_Texture (folder + TEX_TUT_ARROW,			new TextureInfo(128, 121, 61, 118, 0));
			
			// Appending here turns folder into the more_games/ path. The instructions block then
			// resets folder from the root, because appending again would place instructions/ under
			// more_games/.
			folder += TextureDefinitions.MORE_LOCATION;
			
			ID_MORE_VELOCITY 	= Register_Texture (folder + TEX_VELOCITY);
			ID_MORE_COCONUT 	= Register_Texture (folder + TEX_COCONUTS);
			ID_MORE_FUEL	 	= Register_Texture (folder + TEX_FUEL);
			
			folder	= "/Application/assets/textures/"+ TextureDefinitions.INSTR_LOCATION;
			
			// Twenty-two instruction images are loaded by path alone, in the same order as their
			// constants.
			ID_INSTR_0	 		= Register_Texture (folder + TEX_INST_0);
			ID_INSTR_1	 		= Register_Texture (folder + TEX_INST_1);
			ID_INSTR_2	 		= Register_Texture (folder + TEX_INST_2);
			ID_INSTR_3	 		= Register_Texture (folder + TEX_INST_3);
			ID_INSTR_4	 		= Register_Texture (folder + TEX_INST_4);
			ID_INSTR_5	 		= Register_Texture (folder + TEX_INST_5);
			ID_INSTR_6	 		= Register_Texture (folder + TEX_INST_6);
			ID_INSTR_7	 		= Register_Texture (folder + TEX_INST_7);
			ID_INST_STAR_1		= Register_Texture (folder + TEX_INST_STAR_1);
			ID_INST_STAR_2		= Register_Texture (folder + TEX_INST_STAR_2);
			ID_INST_X2_1		= Register_Texture (folder + TEX_INST_X2_1);
			ID_INST_X2_2		= Register_Texture (folder + TEX_INST_X2_2);
			ID_INST_X3_1		= Register_Texture (folder + TEX_INST_X3_1);
			ID_INST_X3_2		= Register_Texture (folder + TEX_INST_X3_2);
			ID_INST_SWITCH_1	= Register_Texture (folder + TEX_INST_SWITCH_1);
			ID_INST_SWITCH_2	= Register_Texture (folder + TEX_INST_SWITCH_2);
			ID_INST_BOMB_1		= Register_Texture (folder + TEX_INST_BOMB_1);
			ID_INST_BOMB_2		= Register_Texture (folder + TEX_INST_BOMB_2);
			ID_INST_WILD_1		= Register_Texture (folder + TEX_INST_WILD_1);
			ID_INST_WILD_2		= Register_Texture (folder + TEX_INST_WILD_2);
			ID_INST_FRENZY_1	= Register_Texture (folder + TEX_INST_FRENZY_1);
			ID_INST_FRENZY_2	= Register_Texture (folder + TEX_INST_FRENZY_2);
		}
		
		/// <summary>
		/// These two overloads forward to TextureManager.Instance.Load_Texture and return its ID
		/// unchanged. They differ only in whether a TextureInfo is passed along.
		/// </summary>
		public static int Register_Texture (string name) {
			return TextureManager.Instance.Load_Texture (name);
		}
		
		public static int Register_Texture (string name, TextureInfo info) {
			return TextureManager.Instance.Load_Texture (name, info);
		}
		
	}
}

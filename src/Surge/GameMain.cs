/*
 * Owns the display layers, the menu stack, the popup layer and the game, and switches between
 * menus and play by toggling layer visibility. Init builds the layers, wires both event handlers,
 * initialises the game and the menus, adds a masked full-screen background to list 0, and opens
 * the main menu. Menu events lead to play, resume, restart or quit, and game events lead to game
 * over or pause. Update advances the game clock, then updates the debug panel, menus, popups and
 * game in that order, polling a perf timer after each.
 */
using System;

namespace Surge
{
	
	public class GameMain
	{
		//manager
		DisplayManager display;
		
		DisplayList debug_layer;
		
		DisplayList over_layer;
		
		DisplayList menu_layer;
		DisplayList ui_layer;
		DisplayList game_layer;
		DisplayList under_layer;
		BucketManager bucket_manager;
		
		DebugPanel debug;

		//menus
		SurgeMenuStack menus;
		
		SurgeGame surge;
		
		//background
		QuadTextureOffScreen background;

		public GameMain ()
		{
		}
		
		public void Init(DisplayManager display_manager)
		{
			display = display_manager;
			
			Console.WriteLine("init time");
			
			// List 0 already exists in the display manager, and the other five lists are created
			// one after another.
			under_layer = display.Get_Display_List(0);
			game_layer = display.Create_New_Display_List();
			ui_layer = display.Create_New_Display_List();
			menu_layer = display.Create_New_Display_List();
			over_layer = display.Create_New_Display_List();
			debug_layer = display.Create_New_Display_List();
			
			Console.WriteLine("layers done");
			
			bucket_manager = new BucketManager();
			bucket_manager.Init();

			Console.WriteLine("buckets done");

			debug = new DebugPanel();
			debug.Init(debug_layer);
			
			debug_layer.Visible = false;

			Console.WriteLine("menus time");

			menus = new SurgeMenuStack();
			
			menus.debug = this.debug;
			
			// Both handlers are attached before surge.Init and menus.Init, so an event raised
			// during either call would already be routed.
			menus.menu_event_handler += Menu_Event_Handler;

			PopupManager.Init(over_layer.main_container);
			
			Console.WriteLine("game time");
			
			surge = new SurgeGame();
			
			surge.debug = debug;
			
			surge.game_event_handler += Game_Event_Handler;
			
			surge.Init(game_layer, ui_layer, bucket_manager);
			
			menus.Init(menu_layer);
			
			// The game and ui layers stay hidden until Play_New_Game shows them.
			game_layer.Visible = false;
			ui_layer.Visible = false;
			
			Console.WriteLine("show menu");
				
			background = new QuadTextureOffScreen();
			background.autosize_on_texture_set = false;
			background.blend_enabled = false;
			background.Texture = TextureDefinitions.ID_SCREEN_GAME;
			background.masker_id = TextureDefinitions.ID_SCREEN_NET;
			background.SetWidth(Definitions.Width * 1f);
			background.SetHeight(-Definitions.Height * 1f);
			background.PositionX = Definitions.Width * 0.5f;
			background.PositionY = Definitions.Height * 0.5f;
			background.rgb_mult = 1f;
			background.rgb_mult = 0.25f;
			TextureInfo game_info = TextureManager.Instance.Get_Texture_Info(TextureDefinitions.ID_SCREEN_GAME);
			TextureInfo net_info = TextureManager.Instance.Get_Texture_Info(TextureDefinitions.ID_SCREEN_NET);
			// Per-axis size ratio of the game-screen texture to the net texture, plus fixed
			// offsets: widths 960 and 480 give 2, then 2.375 after the offset.
			float ratio_x = game_info.width / net_info.width;
			float ratio_y = game_info.height / net_info.height;
			background.Set_Mask_Ratio(ratio_x + 0.375f, ratio_y + 0.5f);
			under_layer.main_container.Add_Child(background);
			
			ScoreManager.Retrieve_Online_Score();
			
			menus.Show_Menu(SurgeMenus.MENU_MAIN, null);
			
			SoundManager.Play_Music(SoundDefinitions.ID_BGM_MENU);
			// Off-screen drawing is switched on last, once every layer and the background exist.
			display.do_off_screen = true;
		}
		
		public void Update()
		{
			float game_time = Time.Get_Game_Timer();
			// game_delta is the change in the game timer since the previous Update, and
			// prev_game_time carries the value across calls.
			Time.game_delta = game_time - Time.prev_game_time;
			Time.prev_game_time = game_time;
			
			// The 8u argument is the same bit that Main tests in Time.perf_mask for update timing.
			Time.Update_Perf_Tick(8u);
			
			debug.Update();
			
			Time.Poll_Perf_Timer("debug", 8u);
			
			menus.Update();
			
			Time.Poll_Perf_Timer("menus", 8u);
			
			PopupManager.Update();
			
			Time.Poll_Perf_Timer("popup", 8u);
			
			surge.Update();
			
			Time.Poll_Perf_Timer("surge", 8u);
		}
		
		public void Play_New_Game()
		{
			// The stack is cleared and the back element hidden so no menu remains over play.
			menus.Clear_Stack();
			menus.Hide_Back();
			
			SoundManager.Play_Music(SoundDefinitions.ID_BGM_MAIN);
			
			menu_layer.Visible = false;
			game_layer.Visible = true;
			ui_layer.Visible = true;
			surge.New_Game();
		}
		
		public void Resume_Game()
		{
			menus.Clear_Stack();
			menus.Hide_Back();
			
			menu_layer.Visible = false;
			// Resume leaves the game and ui layers as they are, because Pause_Game never hides
			// them.
			surge.Resume();
		}
		
		public void Pause_Game()
		{
			// The game layers stay visible, and the paused menu is drawn over them with a popup
			// backing.
			menu_layer.Visible = true;
			menus.Show_Back();
			menus.Set_Backing(MenuBacking.BACKING_POPUP);
			menus.Show_Menu(SurgeMenus.MENU_PAUSED, null);
		}
		
		public void Restart_Game()
		{
			// A restart is handled exactly like a new game.
			Play_New_Game();
		}
		
		public void Quit_Game()
		{
			// Game state is wiped first, then music and layers return to the main menu.
			surge.Wipe();
			
			SoundManager.Play_Music(SoundDefinitions.ID_BGM_MENU);
			
			game_layer.Visible = false;
			ui_layer.Visible = false;
			menu_layer.Visible = true;
			menus.Clear_Stack();
			
			menus.Show_Back();
			menus.Set_Backing(MenuBacking.BACKING_MAIN);
			menus.Show_Menu(SurgeMenus.MENU_MAIN, null);
		}
		
		private ScoreSubmissionResult Game_Over(int score)
		{
			ScoreSubmissionResult result = ScoreManager.New_Score(score);
			
			// The score is recorded and save data written before the result reaches the game-over
			// menu.
			SaveManager.Save();
			
			return result;
		}
		
		
		 void Menu_Event_Handler(object sender, SurgeMenuStackEventArgs args)
		 {
		 	if (args.type == SurgeMenuEventArgs.PLAY_GAME)
		 	{
		 		Play_New_Game();
		 	}
		 	else if (args.type == SurgeMenuEventArgs.RESUME_GAME)
		 	{
		 		Resume_Game();
		 	}
		 	else if (args.type == SurgeMenuEventArgs.RESTART_GAME)
		 	{
		 	    Restart_Game();
		 	}
		 	else if (args.type == SurgeMenuEventArgs.MAIN_MENU)
		 	{
		 		Quit_Game();
		 	}
		 }
		 
		 void Game_Event_Handler(object sender, SurgeGameEventArgs args)
		 {
		 	if (args.type == GameEventType.GAME_OVER)
		 	{
		 		// NO_BETTER is the default when the event data is not an int, so the game-over
		 		// menu always receives a result.
		 		ScoreSubmissionResult result = new ScoreSubmissionResult();
		 		result.state = ScoreSubmissionState.NO_BETTER;

		 		if (args.data is Int32)
		 		{
		 			result = Game_Over((int)args.data);
		 		}
		 		
		 		SoundManager.Play_Music(SoundDefinitions.ID_BGM_MENU);
		 		game_layer.Visible = false;
		 		ui_layer.Visible = false;
		 		menu_layer.Visible = true;
		 		
		 		menus.Set_Backing(MenuBacking.BACKING_MAIN);
				menus.Show_Back();
		 		menus.Show_Menu(SurgeMenus.MENU_GAME_OVER, result);
		 	}
		 	else if (args.type == GameEventType.PAUSE)
		 	{
		 		Pause_Game();
		 	}
		 }
	}
}

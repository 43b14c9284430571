/*
 * Brings the app up in a fixed order and then forwards per-frame work. Init derives a letterboxed
 * viewport and a scale from the frame buffer and the intended size. It then sets up shaders and
 * shows a splash by rendering directly. After that it registers textures, sound, localisation,
 * fonts, touch, trophies, save data and online, removes the splash and starts GameMain. Update
 * runs touch, online, sound, system events and the game, and Render hands drawing to the display
 * manager. Bit 8 of Time.perf_mask prints update ticks and bit 16 prints render ticks.
 */
using System;

using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Input;
using Online;

namespace Surge
{
	public class Main
	{
		GraphicsContext graphics;
		
		//manager
		DisplayManager display_manager;
		
		GameMain game_main;
		
		// splash
		QuadTexture splash_quad;

		public Main ()
		{
		}

		public void Init(GraphicsContext graphics_context)
		{
			graphics = graphics_context;
			
			// A zero mask turns off both tick prints tested in Update and Render.
			Time.perf_mask = 0;
			
			//get ratio to base switch
			int frame_width = graphics.GetFrameBuffer().Width;
			int frame_height = graphics.GetFrameBuffer().Height;
			float frame_ratio = graphics.GetFrameBuffer().AspectRatio;
			
			float width_ratio = ((float)frame_width / SurgeDefintions.INTENDED_WIDTH);
			float height_ratio = ((float)frame_height / SurgeDefintions.INTENDED_HEIGHT);
			
			float base_ratio = (float)SurgeDefintions.INTENDED_WIDTH / SurgeDefintions.INTENDED_HEIGHT;
			
			//calculate how much to divide by to make largest num as 1.0f
			float div = FMath.Max(width_ratio, height_ratio);
			
			//divide each by div to get scale
			width_ratio = width_ratio	/ div;
			height_ratio = height_ratio	/ div;
			
			// After the division the larger ratio is 1 and scale is the smaller one. For an
			// intended 800x400 on a 1600x1000 frame, the ratios 2 and 2.5 become 0.8 and 1, so
			// scale is 0.8.
			float scale = FMath.Min(width_ratio, height_ratio);
			
			Definitions.Ratio = frame_ratio;
			
			Definitions.Width = SurgeDefintions.INTENDED_WIDTH;
			Definitions.Height = SurgeDefintions.INTENDED_HEIGHT;
			
			Definitions.Ratio = base_ratio;
			
			Definitions.Actual_Width = frame_width;
			Definitions.Actual_Height = frame_height;
			
			Definitions.Viewport_Width = frame_width;
			Definitions.Viewport_Height = frame_height;
			
			// In that example the base ratio 2 is above the frame ratio 1.6, so the viewport
			// height becomes 800 with a Y offset of 100.
			if (base_ratio > frame_ratio) // wider than target, so letterboxed top and bottom
			{
				Definitions.Viewport_Height = (int)(frame_height *scale);
				Definitions.Viewport_X = 0;
				Definitions.Viewport_Y = (frame_height - Definitions.Viewport_Height) / 2;
			}
			else if (base_ratio < frame_ratio) // narrower than target, so letterbox left and right
			{
				Definitions.Viewport_Width = (int)(frame_width * scale);
				Definitions.Viewport_X = (frame_width - Definitions.Viewport_Width) / 2;
				Definitions.Viewport_Y = 0;
			}
			else
			{
				Definitions.Viewport_X = 0;
				Definitions.Viewport_Y = 0;				
			}
			
			// Intended units per frame pixel, by height only: 400/1000 gives 0.4 in the example.
			// DebugPanel uses this value to scale its text.
			Definitions.Scale = (float)Definitions.Height / frame_height;
			
			// Shaders and the texture manager must exist before the splash can be drawn.
			ShaderManager.Initialise();
			
			Console.WriteLine("shaders");
			
			//get manager ready
			display_manager = new DisplayManager();
			
			//add splash
			TextureManager.Initialise();
			
			TextureDefinitions.Register_Splash();
			
			Console.WriteLine("doing splash");

			Display_Splash();

			//unload and dump
			TextureManager.Instance.Dispose_Texture(TextureDefinitions.ID_SPLASH);
			
			Console.WriteLine("textures");
			
			// The three off-screen textures get ids before Register_Textures runs. The ids are
			// then passed to the display manager and the shaders, which refer to textures by id.
			TextureDefinitions.ID_OFF_SCREEN = TextureManager.Instance.Add_Texture("off_screen", display_manager.Off_Screen_Texture_1);
			
			TextureDefinitions.ID_OFF_SCREEN2 = TextureManager.Instance.Add_Texture("off_screen2", display_manager.Off_Screen_Texture_2);
			
			TextureDefinitions.ID_OFF_SCREEN3 = TextureManager.Instance.Add_Texture("off_screen3", display_manager.Off_Screen_Texture_3);
			
			//add textures
			TextureDefinitions.Register_Textures();
			
			display_manager.off_tex_id_1 = TextureDefinitions.ID_OFF_SCREEN;
			display_manager.off_tex_id_2 = TextureDefinitions.ID_OFF_SCREEN2;
			display_manager.off_tex_id_3 = TextureDefinitions.ID_OFF_SCREEN3;
			
			ShaderManager.Instance.blur_shader.texture_id = TextureDefinitions.ID_OFF_SCREEN;
			
			ShaderManager.Instance.off_shader.off_screen_id = TextureDefinitions.ID_OFF_SCREEN;
			
			//sound
			Console.WriteLine("sounds");
			
			SoundManager.Init();
			
			SoundDefinitions.Init_Sounds();
			
			Console.WriteLine("localisation");
			//localisation
			LocalisationManager.Initialise(SurgeDefintions.LOCALISATION_LOCATION);
			
			LocalisationManager.Instance.elected_language = "en";
			
			Console.WriteLine("fonts");
			
			Init_Font_Manager();
			
			///now add touch
			TouchManager.Initialise(display_manager);
			
			game_main = new GameMain();
			
			TrophyManager.Init();
			
			SaveManager.Load();
			
			Console.WriteLine("Save data");
			
			// The score server address comes from an environment variable, with a built-in
			// fallback when it is unset.
			OnlineManager.instance.Connect(System.Environment.GetEnvironmentVariable("SURGE_SCORE_URL") ?? "http://scores.example/surge/");
			
			Console.WriteLine("Online");
			
			Remove_Splash();
			
			Console.WriteLine("Remove splash");

			// GameMain.Init runs last, after the splash quad has left list 0 and every manager is
			// ready.
			game_main.Init(display_manager);
		}
		
		public void Update()
		{
			Time.Start_Perf_Timer();
			
			Int64 start_tick = Time.Get_Ticks();
			
			//update touch manager
			TouchManager.Instance.Update();
			
			OnlineManager.instance.Update();
			
			Time.Poll_Perf_Timer("touch", 8u);
			
			//update sound
			SoundManager.Update();
			
			Time.Poll_Perf_Timer("sound", 8u);
			
			//do system stuff
			SystemEvents.CheckEvents();
			
			Time.Poll_Perf_Timer("system events", 8u);
			
			//update game

			game_main.Update();
			
			Time.Poll_Perf_Timer("game update", 8u);
			
			// Total update ticks print only when bit 8 of perf_mask is set.
			if ((Time.perf_mask & 8u) != 0) Console.Write("update, {0} \n", Time.Get_Ticks() - start_tick);
		}
		
		public void Render()
		{
			Int64 start_tick = Time.Get_Ticks();
			
			display_manager.Render(graphics);

			if ((Time.perf_mask & 16u) != 0) Console.Write("render total, {0} \n", Time.Get_Ticks() - start_tick);
		}
		
		private void Display_Splash()
		{
			DisplayList list = display_manager.Get_Display_List(0);
			splash_quad = new QuadTexture();
			splash_quad.autosize_on_texture_set = false;
			splash_quad.Texture = TextureDefinitions.ID_SPLASH;
			splash_quad.PositionX = Definitions.Width * 0.5f;
			splash_quad.PositionY = Definitions.Height * 0.5f;
			splash_quad.SetWidth(Definitions.Width);
			splash_quad.SetHeight(Definitions.Height);
			list.main_container.Add_Child(splash_quad);
			// Rendering here, outside the frame loop, puts the splash on screen while Init goes on
			// loading.
			Render();
			Render();
		}
		
		private void Remove_Splash()
		{
			DisplayList list = display_manager.Get_Display_List(0);
			list.main_container.Remove_Child(splash_quad);
			// Reset, Dispose, then null, so the removed quad cannot be reused.
			splash_quad.Reset();
			splash_quad.Dispose();
			splash_quad = null;
		}
		
		private void Init_Font_Manager()
		{
			FontManager.Initialise();
			FontDefintions.Init_Fonts();
		}
	}
}

/*
 * Runs the game's menu system. SurgeMenuStack registers every screen under a SurgeMenus id,
 * switches between a popup backdrop and a lightning backdrop based on the top screen's Show_Popup,
 * and re-raises four game-level events to menu_event_handler. Screens built on SurgeMenuScreen lay
 * out a title, a back button and stacked MenuButtons. They navigate by dispatching
 * MenuScreenEventArgs, which the stack's Handle_Menu_Event receives. MenuButton turns raw touches
 * into a pressed frame and a tap event. OptionsMenu keeps its sliders and tutorial switch in step
 * with SoundManager and GameDefinitions, and marks the save dirty so Pop_Menu can run Check_Dirty.
 */
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;

namespace Surge
{
	/// <summary>
	/// Adds a full-screen popup backdrop and a lightning effect to the base stack, and passes
	/// game-level menu events on to outside listeners.
	/// </summary>
	public class SurgeMenuStack : MenuStack
	{
		/// <summary>
		/// Raised only for PLAY_GAME, RESUME_GAME, RESTART_GAME and MAIN_MENU; other menu events
		/// never reach subscribers.
		/// </summary>
		public event EventHandler<SurgeMenuStackEventArgs> menu_event_handler;

		public DebugPanel debug;

		// backing shapes thing
		private QuadTexture backing;
		
		//lightning
		private MenuLightning lightning;

		public SurgeMenuStack()
		{
			
		}

		/// <summary>
		/// Typed wrapper: the enum value is passed as the int id it was registered under in Init.
		/// </summary>
		public void Show_Menu(SurgeMenus id, object data = null)
		{
			base.Show_Menu((int)id, data);
		}

		public override void Init(DisplayList list)
		{
			base.Init(list);
			
			// background
			backing = new QuadTexture();
			backing.AlignH = QuadAlign.Left;
			backing.AlignV = QuadAlign.Top;
			// Autosize is switched off before the texture is assigned, so the quad keeps the
			// screen size set below rather than the texture's own size.
			backing.autosize_on_texture_set = false;
			backing.Texture = TextureDefinitions.ID_SCREEN_POPUP;
			// Starts in the same hidden, unblended state that Set_Backing uses for BACKING_MAIN.
			backing.Visible = false;
			backing.varying_texture = true;
			backing.blend_enabled = false;

			backing.SetWidth(Definitions.Width);
			backing.SetHeight(Definitions.Height);
			
			// lightning
			lightning = new MenuLightning();
			lightning.Init(back_container);
			
			// register containers
			back_container.Add_Child(backing);
			
			// register menus
			Register_Menu((int)SurgeMenus.MENU_MAIN, new MainMenu());
			// Each screen is registered under its SurgeMenus value cast to int. Show_Menu,
			// Push_Screen and Show_Screens send back these same ids, so a new screen needs both an
			// enum value and a line here.
			Register_Menu((int)SurgeMenus.MENU_PRE_GAME, new PreGameMenu());
			Register_Menu((int)SurgeMenus.MENU_OPTIONS, new OptionsMenu());
			Register_Menu((int)SurgeMenus.MENU_MORE_GAMES, new MoreGamesMenu());
			Register_Menu((int)SurgeMenus.MENU_LEADERBOARDS, new LeaderboardMenu());
			Register_Menu((int)SurgeMenus.MENU_LANGUAGE, new LanguageMenu());
			Register_Menu((int)SurgeMenus.MENU_GAME_OVER, new GameOverMenu());
			Register_Menu((int)SurgeMenus.MENU_SCORE_SUBMIT, new ScoreSubmitMenu());
			Register_Menu((int)SurgeMenus.MENU_PAUSED, new PauseMenu());
			Register_Menu((int)SurgeMenus.MENU_CREDITS, new CreditsMenu());
			Register_Menu((int)SurgeMenus.MENU_INSTRUCTIONS, new InstructionsMenu());
			Register_Menu((int)SurgeMenus.MENU_INSTRUCTIONS_OVERVIEW, new InstructionsOverViewMenu());
			Register_Menu((int)SurgeMenus.MENU_INSTRUCTIONS_CONTROLS, new InstructionsControlsMenu());
			Register_Menu((int)SurgeMenus.MENU_INSTRUCTIONS_BLOCKS, new InstructionsBlocksMenu());
			Register_Menu((int)SurgeMenus.MENU_TROPHY, new TrophyMenu());
			Register_Menu((int)SurgeMenus.MENU_TROPHY_DETAIL, new TrophyDetailMenu());
			Register_Menu((int)SurgeMenus.MENU_PAUSED_RESTART, new RestartConfirmMenu());
			Register_Menu((int)SurgeMenus.MENU_PAUSED_MAIN, new MainMenuConfirmMenu());
		}

		public override void Update()
		{
			base.Update();
			
			// The lightning effect is stepped only while it reports itself active.
			if (lightning.active)
				lightning.Update();
		}

		public override void Pop_Menu()
		{
			// After the base stack pops, Check_Dirty runs, so a flag such as the save_dirty set by
			// OptionsMenu's tutorial toggle is dealt with as the user leaves the screen.
			base.Pop_Menu();
			
			// pop off save if needed
			SaveManager.Check_Dirty();
		}

		public void Hide_Back()
		{
			back_container.Visible = false;
		}

		public void Show_Back()
		{
			back_container.Visible = true;
		}

		/// <summary>
		/// Popup mode shows the blended backdrop and removes the lightning. Any other MenuBacking
		/// value hides the backdrop and re-adds the lightning.
		/// </summary>
		public void Set_Backing(MenuBacking menu_backing)
		{
			if (menu_backing == MenuBacking.BACKING_POPUP)
			{
				backing.Visible = true;
				backing.blend_enabled = true;
				lightning.Removed();
			}
			else
			{
				backing.Visible = false;
				backing.blend_enabled = false;
				lightning.Added();
			}
		}

		/// <summary>
		/// Picks the backing from the top screen's Show_Popup and uses the main backing when the
		/// stack is empty. Every screen on display_stack must be a SurgeMenuScreen, or the cast
		/// throws.
		/// </summary>
		protected override void New_Menu()
		{
			if (display_stack.Count > 0)
			{
				if (((SurgeMenuScreen)display_stack.Peek()).Show_Popup)
					Set_Backing(MenuBacking.BACKING_POPUP);
				else
					Set_Backing(MenuBacking.BACKING_MAIN);
			}
			else
			{
				Set_Backing(MenuBacking.BACKING_MAIN);
			}
		}

		protected override void Handle_Menu_Event(object sender, MenuScreenEventArgs args)
		{
			// The base stack handles navigation events first; only Surge-specific event types are
			// examined below.
			base.Handle_Menu_Event(sender, args);

			if (args.type is SurgeMenuEventArgs)
			{
				SurgeMenuEventArgs ev_type = (SurgeMenuEventArgs)args.type;

				// The four game events are forwarded unchanged with no data; any other
				// SurgeMenuEventArgs value is dropped here.
				if (ev_type == SurgeMenuEventArgs.PLAY_GAME)
				{	
					Dispatch(ev_type);
				}
				else if (ev_type == SurgeMenuEventArgs.RESUME_GAME)
				{
					Dispatch(ev_type);
				}
				else if (ev_type == SurgeMenuEventArgs.RESTART_GAME)
				{
					Dispatch(ev_type);
				}
				else if (ev_type == SurgeMenuEventArgs.MAIN_MENU)
				{
					Dispatch(ev_type);
				}
			}
		}
		private void Dispatch(SurgeMenuEventArgs type, object data = null)
		{
			if (menu_event_handler != null)
			{
				menu_event_handler(this, new SurgeMenuStackEventArgs(type, data));
			}
		}
	}

	/// <summary>
	/// Base for Surge screens. Build lays out a title and a hidden back button, and the helper
	/// methods turn navigation requests into MenuScreenEventArgs for the owning stack.
	/// </summary>
	public class SurgeMenuScreen : MenuScreen
	{
		protected QuadTexture title_quad;
		protected FontPlotter title_field;

		protected MenuButton back_button;

		/// <summary>
		/// Running y position used by Add_Button. Every Create_Button call advances it, including
		/// calls given an explicit position.
		/// </summary>
		protected int button_pos = 0;
		/// <summary>
		/// Added to each button's height when button_pos advances; the negative default makes
		/// consecutive buttons overlap by 10 units.
		/// </summary>
		protected int button_spacing = -10;
		private int button_count = 0;
		
		/// <summary>
		/// Read by SurgeMenuStack.New_Menu while this screen is on top, to choose the popup
		/// backing.
		/// </summary>
		public bool Show_Popup = false;

		public SurgeMenuScreen()
		{
			button_count = 0;
		}

		protected override void Build()
		{
			base.Build();
			
			// title
			title_field = new FontPlotter();
			title_field.PositionX = Definitions.Width * 0.5f;
			title_field.PositionY = 8;
			title_field.align = QuadAlign.Centre;
			title_field.font_id = (int)Fonts.FONT_MENU;
			// Placeholder text that subclasses replace through Set_Title.
			title_field.Set_String("Title");

			title_quad = new QuadTexture();
			title_quad.AlignV = QuadAlign.Top;
			title_quad.Texture = TextureDefinitions.ID_MENU_TOP;
			title_quad.PositionX = Definitions.Width * 0.5f;

			// back button
			back_button = new MenuButton();
			back_button.Button_Texture = TextureDefinitions.ID_BUTTON_BACK;
			// Offset by 0.6 of the back texture's frame width and height; the button stays hidden
			// until a subclass such as OptionsMenu shows it.
			back_button.container.PositionX = TextureManager.Instance.Get_Texture_Info(back_button.Button_Texture).frame_width * 0.6f;
			back_button.container.PositionY = TextureManager.Instance.Get_Texture_Info(back_button.Button_Texture).frame_height * 0.6f;
			back_button.container.Visible = false;
			// Uses the same Handle_Button_Tap as the other buttons; the base implementation pops
			// the screen when this button is the sender.
			back_button.tap_handler += new EventHandler<TouchEventArgs>(Handle_Button_Tap);
			
			container.Add_Child(title_quad);
			container.Add_Child(title_field);
			container.Add_Child(back_button.container);
		}

		protected void Set_Title(string title)
		{
			title_field.Set_String(title);
		}

		protected MenuButton Add_Button(string title)
		{
			return Add_Button(title, 1f);
		}
		
		protected MenuButton Add_Button(string title, float scale)
		{
			// Centred horizontally at the current button_pos, so successive calls stack downward.
			return Create_Button(title, (int)(Definitions.Width * 0.5f), button_pos, scale);
		}

		protected MenuButton Create_Button(string title, float unit_y, float scale)
		{
			// unit_y is a fraction of screen height: 0.5 puts the button at Definitions.Height *
			// 0.5, truncated to an int.
			return Create_Button(title, (int)(Definitions.Width * 0.5f), (int)(Definitions.Height * unit_y), scale);
		}
		
		protected MenuButton Create_Button(string title, int pos_x, int pos_y, float scale)
		{
			// buttons
			MenuButton new_button = new MenuButton();
			new_button.title = title;
			new_button.container.PositionX = pos_x;
			new_button.container.PositionY = pos_y;
			new_button.container.ScaleX = new_button.container.ScaleY = scale;
			
			container.Add_Child(new_button.container);
			
			//increment
			button_pos += (int)(TextureManager.Instance.Get_Texture_Info(new_button.Button_Texture).frame_height * scale) + button_spacing;
			
			// touch handlers
			new_button.tap_handler += new EventHandler<TouchEventArgs>(Handle_Button_Tap);
			new_button.Off_Screen_Render = true;
			
			button_count++;
			
			return new_button;
		}
		
		/// <summary>
		/// Subclasses call this base first so the back button keeps working, then test sender
		/// against their own buttons.
		/// </summary>
		protected virtual void Handle_Button_Tap(object sender, TouchEventArgs args)
		{
			if (sender == back_button)
			{
				Pop_Screen();
			}
		}
		
		protected void Play_Game()
		{
			Dispatch_Menu_Event(SurgeMenuEventArgs.PLAY_GAME);
		}

		/// <summary>
		/// Wraps the game event as a MenuScreenEventArgs; SurgeMenuStack.Handle_Menu_Event forwards
		/// it to menu_event_handler.
		/// </summary>
		protected void Dispatch_Menu_Event(SurgeMenuEventArgs arg)
		{
			Dispatch(new MenuScreenEventArgs(arg, null, null));
		}

		protected void Show_Screen(SurgeMenus menu)
		{
			Dispatch(new MenuScreenEventArgs(MenuEventArgs.SHOW_MENU, (int)menu, null));
		}

		protected void Show_Screens(params SurgeMenus[] menus)
		{
			// Enum values are turned into the int ids used at registration and sent together as
			// one SHOW_MENUS event.
			int[] menu_ids = new int[menus.Length];
			
			for (int m = 0; m < menus.Length; m++)
			{
				menu_ids[m] = (int)menus[m];
			}

			Dispatch(new MenuScreenEventArgs(MenuEventArgs.SHOW_MENUS, menu_ids, null));
		}

		protected void Show_Screens(object data, params SurgeMenus[] menus)
		{
			int[] menu_ids = new int[menus.Length];
			
			for (int m = 0; m < menus.Length; m++)
			{
				menu_ids[m] = (int)menus[m];
			}
			
			// Same as the overload above, but also passes data along with the ids.
			Dispatch(new MenuScreenEventArgs(MenuEventArgs.SHOW_MENUS, menu_ids, data));
		}
		
		protected void Push_Screen(SurgeMenus menu)
		{
			Push_Screen(menu, null);
		}

		protected void Push_Screen(SurgeMenus menu, object data)
		{
			Dispatch(new MenuScreenEventArgs(MenuEventArgs.PUSH_MENU, (int)menu, data));
		}
		
		protected void Pop_Screen()
		{
			Dispatch(new MenuScreenEventArgs(MenuEventArgs.POP_MENU, null, null));
		}
	}

	public class MainMenu : SurgeMenuScreen
	{
		private MenuButton play_button;
		private MenuButton scores_button;
		private MenuButton trophies_button;
		private MenuButton instructions_button;
		private MenuButton options_button;

		public MainMenu()
		{
			
		}
		
		protected override void Build()
		{
			base.Build();
			
			// Buttons start a quarter of the way down the screen. Spacing becomes -10 + 5 = -5, so
			// each button overlaps the next by 5 units instead of 10.
			button_pos = (int)(Definitions.Height * 0.25f);
			button_spacing += 5;
			
			play_button = Add_Button("#PLAY#", 1f);
			scores_button = Add_Button("#LEADERBOARDS#", 1f);
			trophies_button = Add_Button("#TROPHIES#", 1f);
			instructions_button = Add_Button("#INSTRUCTIONS#", 1f);
			options_button = Add_Button("#OPTIONS#", 1f);
			
			Set_Title("#MAIN_MENU#");
		}
		
		public override void Added(object data)
		{
			
		}

		protected override void Handle_Button_Tap(object sender, TouchEventArgs args)
		{
			base.Handle_Button_Tap(sender, args);
			
			// Each main button pushes its screen rather than replacing this one.
			if (sender == play_button)
			{
				Push_Screen(SurgeMenus.MENU_PRE_GAME);
			}
			else if (sender == scores_button)
			{
				Push_Screen(SurgeMenus.MENU_LEADERBOARDS);
			}
			else if (sender == options_button)
			{
				Push_Screen(SurgeMenus.MENU_OPTIONS);
			}
			else if (sender == trophies_button)
			{
				Push_Screen(SurgeMenus.MENU_TROPHY);
			}
			else if (sender == instructions_button)
			{
				Push_Screen(SurgeMenus.MENU_INSTRUCTIONS);
			}
		}
	}

	/// <summary>
	/// Holds a touchable quad and a centred text label in one container, and turns raw touches into
	/// a pressed frame and a tap event.
	/// </summary>
	public class MenuButton
	{
		public event EventHandler<TouchEventArgs> tap_handler;
		public event EventHandler<TouchEventArgs> touch_handler;
		
		protected QuadTexture back;
		protected FontPlotter field;
		
		
		protected bool _enabled;
		private bool _toggled;
		/// <summary>
		/// Set to 1 while a touch is down on the button and 0 after it moves out or lifts;
		/// Update_Texture uses it for the pressed frame.
		/// </summary>
		protected int state;
		
		public DisplayContainer container { get; private set; }

		public bool Enabled
		{
			get { return _enabled; }
			set { _enabled = value; back.touch_enabled = value; Update_Texture(); }
		}

		public bool Toggled
		{
			get { return _toggled; }
			// Toggled shows the pressed frame even with no touch; OptionsMenu uses this for the
			// tutorial switch.
			set { _toggled = value; Update_Texture(); }
		}
	
		
		public MenuButton() : this(TextureDefinitions.ID_BUTTON_LARGE)
		{
		}

		public MenuButton(int button_texture)
		{
			container = new DisplayContainer();
			
			back = new QuadTexture();
			back.touch_enabled = true;
			back.touch_handler += Handle_Touch;
			back.Texture = button_texture;
			back.blend_enabled = true;
			// The touch area is 1.1 times the quad.
			back.Set_Touch_Expansion(1.1f);
			
			field = new FontPlotter();
			field.align = QuadAlign.Centre;
			field.alignV = QuadAlign.Centre;
			field.font_id = (int)Fonts.FONT_MENU_BOLD;
			field.PositionY = -3;
			
			container.Add_Child(back);
			container.Add_Child(field);
			
			_enabled = true;
			
			Off_Screen_Render = true;
			
			// disabled_alpha is declared below but already holds 0.6 here, because field
			// initializers run before the constructor body.
			Update_Texture();
		}
		
		public string title
		{
			get { return field.Get_String(); }
			set { field.Set_String(value); }
		}

		public float text_scale
		{
			set { field.ScaleX = field.ScaleY = value; }
		}

		public bool bold
		{
			set { field.font_id = (value) ? (int)Fonts.FONT_MENU_BOLD : (int)Fonts.FONT_MENU; }	
		}
		
		public int Button_Texture
		{
			set { back.Texture = value; }
			get { return back.Texture; }
		}
		
		/// <summary>
		/// On, the back quad draws in both the screen and off-screen passes; off, on screen only.
		/// </summary>
		public bool Off_Screen_Render
		{
			set 
			{ 
				if (value)
				{
					back.Render_Flags = RenderControl.RENDER_FLAG_SCREEN | RenderControl.RENDER_FLAG_OFF_SCREEN;
				}
				else
				{
					back.Render_Flags = RenderControl.RENDER_FLAG_SCREEN;
				}
			}
		}
		
		public float disabled_alpha = 0.6f;
		
		/// <summary>
		/// Press state is updated before any handler runs. Every touch goes to touch_handler. Only
		/// TOUCH_TAP also plays the button sound and raises tap_handler, after touch_handler.
		/// </summary>
		protected void Handle_Touch(object sender, TouchEventArgs args)
		{
			if (args.touch_type == TouchEventType.TOUCH_DOWN)
				state = 1;
			else if (args.touch_type == TouchEventType.TOUCH_MOVE_OUT || args.touch_type == TouchEventType.TOUCH_UP)
				state = 0;
			
			Update_Texture();

			// touch drag or whatever
			if (touch_handler != null)
			{
				touch_handler(this, args);
			}
			if (tap_handler != null && args.touch_type == TouchEventType.TOUCH_TAP)
			{
				SoundManager.Play_Sound(SoundDefinitions.ID_SOUND_BUTTON);
				tap_handler(this, args);
			}
		}

		/// <summary>
		/// Disabled: frame 0 at disabled_alpha, whatever the press or toggle state. Enabled: full
		/// alpha, with frame 1 when pressed or toggled and frame 0 otherwise.
		/// </summary>
		protected virtual void Update_Texture()
		{
			if (!_enabled)
			{
				back.frame = 0;
				back.colour[3] = disabled_alpha;
			}
			else
			{
				back.colour[3] = 1f;
				if (state == 0 && !_toggled)
					back.frame = 0;
				else
					back.frame = 1;
			}
		}
	}

	/// <summary>
	/// Volume sliders that write to SoundManager each frame, plus buttons for language, credits,
	/// more games and a tutorial switch. A change to the switch is applied to the block tutorial
	/// flags when the screen is removed.
	/// </summary>
	public class OptionsMenu : SurgeMenuScreen
	{
		private MenuButton language_button;
		private MenuButton credits_button;
		
		private MenuButton tut_button;

		private MenuButton more_games_button;

		private FontPlotter music_label;
		private FontPlotter sound_label;
		
		private SoundSlider music_slider;
		private SoundSlider sound_slider;

		private bool sound_dragging = false;

		/// <summary>
		/// DO_TUTORIAL as it was when the screen was added; Removed compares it with the current
		/// value.
		/// </summary>
		private bool added_tut_status = false;
		
		public OptionsMenu()
		{
			
		}
		
		protected override void Build()
		{
			base.Build();
			
			DisplayContainer music_container = new DisplayContainer();
			container.Add_Child(music_container);
			
			DisplayContainer sound_container = new DisplayContainer();
			sound_dragging = false;
			container.Add_Child(sound_container);

			Set_Title("#OPTIONS#");

			music_slider = new SoundSlider();
			music_slider.Init(music_container);
			sound_slider = new SoundSlider();
			sound_slider.Init(sound_container);

			music_label = new FontPlotter();
			music_label.Set_String("#MUSIC#");
			music_label.align = QuadAlign.Centre;
			music_label.font_id = (int)Fonts.FONT_MAIN;
			
			sound_label = new FontPlotter();
			sound_label.Set_String("#SOUND#");
			sound_label.align = QuadAlign.Centre;
			sound_label.font_id = (int)Fonts.FONT_MAIN;
			
			music_label.PositionX = Definitions.Width * 0.5f;
			music_container.PositionX = Definitions.Width * 0.5f;
			sound_label.PositionX = Definitions.Width * 0.5f;
			sound_container.PositionX = Definitions.Width * 0.5f;
			
			// Each label sits above its slider: music label at 16% of height, music slider at 31%,
			// sound label at 38%, sound slider at 51%.
			music_label.PositionY = Definitions.Height * 0.16f;
			music_container.PositionY = Definitions.Height * 0.31f;
			sound_label.PositionY = Definitions.Height * 0.38f;
			sound_container.PositionY = Definitions.Height * 0.51f;
			
			container.Add_Child(music_label);
			container.Add_Child(sound_label);

			button_pos = (int)(Definitions.Height * 0.73f);
			// Unlike the base default, this screen shows the back button.
			back_button.container.Visible = true;
			
			
			// Four buttons in a two-by-two grid, at 26% and 74% of width and 70% and 87% of
			// height.
			tut_button = Create_Button("#TUTORIAL#", (int)(Definitions.Width * 0.26f), (int)(Definitions.Height * 0.7f), 1f);
			
			language_button = Create_Button("#LANGUAGE#", (int)(Definitions.Width * 0.26f), (int)(Definitions.Height * 0.87f), 1f);
			
			credits_button = Create_Button("#CREDITS#", (int)(Definitions.Width * 0.74f), (int)(Definitions.Height * 0.7f), 1f);

			more_games_button = Create_Button("#MORE_GAMES#", (int)(Definitions.Width * 0.74f), (int)(Definitions.Height * 0.87f), 1f);
		}

		public override void Added(object data = null)
		{
			base.Added(null);
			
			// Sliders are loaded from the current volumes, so Update writes nothing back until the
			// user moves one.
			music_slider.Value = SoundManager.Music_Volume;
			sound_slider.Value = SoundManager.Sound_Volume;

			added_tut_status = GameDefinitions.DO_TUTORIAL;
			
			Set_Tutorial_Button();
		}
		
		/// <summary>
		/// Only a net change made while the screen was open touches the flags; toggling twice
		/// leaves them as they were.
		/// </summary>
		public override void Removed()
		{	
			base.Removed();
			
			// tutorials were switched on: clear every block tutorial flag
			if (!added_tut_status && GameDefinitions.DO_TUTORIAL)
			{
				for (int b = 0; b < GameDefinitions.BLOCK_TUTORIALS.Length; b++)
				{
					GameDefinitions.BLOCK_TUTORIALS[b] = false;
				}
			}
			// tutorials were switched off: set every block tutorial flag
			else if (added_tut_status && !GameDefinitions.DO_TUTORIAL)
			{
				for (int b = 0; b < GameDefinitions.BLOCK_TUTORIALS.Length; b++)
				{
					GameDefinitions.BLOCK_TUTORIALS[b] = true;
				}
			}
		}

		public override void Update()
		{
			base.Update();

			// A volume is written only when its slider differs, so an untouched slider leaves
			// SoundManager alone.
			if (SoundManager.Music_Volume != music_slider.Value)
			{
				SoundManager.Music_Volume = music_slider.Value;
			}
				
			if (SoundManager.Sound_Volume != sound_slider.Value)
			{
				SoundManager.Sound_Volume = sound_slider.Value;
			}

			// used to prevent the option menu button from making a noise every barely-tap
			if (sound_dragging && !sound_slider.is_dragging)
			{
				SoundManager.Play_Sound(SoundDefinitions.ID_SOUND_BUTTON);
			}
			// Keeping last frame's drag state makes the sound play once, on the frame a drag ends.
			sound_dragging = sound_slider.is_dragging;
		}
		
		private void Set_Tutorial_Button()
		{
			// The title is built from tokens, e.g. "#TUTORIAL# #ON#" when tutorials are on.
			// Toggled mirrors the flag, so the button shows its pressed frame while tutorials are
			// on.
			tut_button.title = "#TUTORIAL# " + (GameDefinitions.DO_TUTORIAL ? "#ON#" : "#OFF#");
			if (GameDefinitions.DO_TUTORIAL)
				tut_button.Toggled = true;
			else
				tut_button.Toggled = false;
		}
		
		protected override void Handle_Button_Tap(object sender, TouchEventArgs args)
		{
			base.Handle_Button_Tap(sender, args);
			
			if (sender == language_button)
			{
				Push_Screen(SurgeMenus.MENU_LANGUAGE);
			}
			else if (sender == credits_button)
			{
				Push_Screen(SurgeMenus.MENU_CREDITS);
			}
			else if (sender == tut_button)
			{
				GameDefinitions.DO_TUTORIAL = !GameDefinitions.DO_TUTORIAL;
				Set_Tutorial_Button();
				// Marks the save dirty so that the Check_Dirty call in SurgeMenuStack.Pop_Menu
				// picks it up when this screen is popped.
				SaveManager.save_dirty = true;
			}
			else if (sender == more_games_button)
			{
				Push_Screen(SurgeMenus.MENU_MORE_GAMES);
			}
		}
	}

	public class SurgeGameEventArgs : EventArgs
	{
		public GameEventType type;
		public object data;
		
		public SurgeGameEventArgs(GameEventType event_type, object event_data)
		{
			type = event_type;
			data = event_data;
		}
	}

	/// <summary>
	/// Payload of SurgeMenuStack.menu_event_handler; its Dispatch always passes null data.
	/// </summary>
	public class SurgeMenuStackEventArgs : EventArgs
	{
		public SurgeMenuEventArgs type;
		public object data;
		
		public SurgeMenuStackEventArgs(SurgeMenuEventArgs event_type, object event_data)
		{
			type = event_type;
			data = event_data;
		}
	}
}

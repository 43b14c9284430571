/*
 * Runs one session of a two-sided tile-linking game: Init builds the display layers and board
 * geometry, creates the subsystems and subscribes to their events, and New_Game resets them.
 * Update then drives every subsystem each frame while playing and not paused. Touches on tiles
 * build a single-colour selection that drawn lightning lines extend, and lifting the last
 * selection touch scores and removes the tiles when there are two or more. Each removal runs
 * Check_Report, which refills lone colours through the dropper and clears the round once no tiles
 * are counted. A cleared round waits for the message text and the score display, runs the star
 * selector, drops new tiles and only then restarts the timer; the game ends when both side gauges
 * are full. The selection list, its colour id, the touch lists and the round flags are shared
 * across all these handlers, so most methods reset or read them in a fixed order.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Environment;


namespace Surge {
	/// <summary>
	/// Coordinates the two board sides, the timer, the scorer, the tutorial and the lightning
	/// lines, and turns raw touch events into tile selections.
	/// </summary>
	public class SurgeGame {

		/// <summary>
		/// Raised through Dispatch with PAUSE, or with GAME_OVER carrying the final score as data.
		/// </summary>
		public event		EventHandler<SurgeGameEventArgs> 	game_event_handler;
		
		/// <summary>
		/// Public and never assigned here.
		/// </summary>
		public DebugPanel									debug;
		
		/// <summary>
		/// Built in Init_Dimensions: its origin is the top-left corner of the top-left tile (that
		/// tile's centre minus half a tile), and its squares are one tile wide; LightningDraw
		/// receives it in Init.
		/// </summary>
		public SurgeGridData								grid_data;
		
		/// <summary>
		/// Holds the board layers; Update_Screen_Shake moves it together with ui_display.
		/// </summary>
		private DisplayList									game_display;
		/// <summary>
		/// Holds the popup and tutorial layers, the HUD and the block tutorial container.
		/// </summary>
		private DisplayList									ui_display;
		
		private BucketManager								buckets;
		
		/// <summary>
		/// Tile centre positions indexed [row, column], filled in Init from top_row_y,
		/// left_column_x and tile_size.
		/// </summary>
		private Vector2[ , ]								tile_positions;
		private int											rows;
		private int											columns;
		private int											block_size;
		private int											tile_size;
		private int											top_row_y;
		private int											left_column_x;

		/// <summary>
		/// Per colour, the left count plus the right count from each side's Report; rebuilt on each
		/// Check_Report.
		/// </summary>
		private int[]										colour_report;
		/// <summary>
		/// Per row, how many of the two sides report a full vent (0, 1 or 2). It stays null until
		/// the first Check_Vent_Report, which New_Game calls before any tile can be selected.
		/// </summary>
		private int[]										vent_report;
		/// <summary>
		/// Set by Cleared and reset at the end of Handle_Round_Over; it stops a round from clearing
		/// twice and steers Handle_Round_Over into the between-rounds path.
		/// </summary>
		private bool										round_cleared;
		/// <summary>
		/// True between a cleared round and the next New_Round. While it is set the timer is not
		/// updated and Update runs the text and score waiting steps instead.
		/// </summary>
		private bool										timer_on_anim;
		/// <summary>
		/// First wait after a clear: the message emitter must finish its text before the score
		/// display is unfrozen.
		/// </summary>
		private bool 										waiting_for_text;
		/// <summary>
		/// Second wait: the scorer must stop being frozen before the star selector begins.
		/// </summary>
		private bool										waiting_for_score;
		
		private bool 										playing;
		private bool 										paused;
		/// <summary>
		/// Frenzy state; frenzy_acc counts down the remaining frenzy time in game seconds.
		/// </summary>
		private bool										in_frenzy;
		private float 										frenzy_acc;
		
		private QuadTexture									off_background;
		
		private SurgeScorer									scorer;
		private SurgeSideTileAnimator						tile_animator;

		private SurgeSide									left_side;
		private SurgeSide									right_side;
		private SurgeVentEffectManager						pair_effect;
		private SurgeTutorialManager						tutorial;
		private SurgeBlockTutorialMessage					block_tut;
		private StarBlockSelector							star_selector;
		private SurgeGameHUD								hud;
		
		private ParticleManager								particles;
		private ParticleEmitter								message_emitter;
		private SurgeTimer									timer;
				
		private TileDropper									tile_dropper;

		private LightningControl							lightning;
		private LightningDraw								drawing;
		
		/// <summary>
		/// Side ids, compared with SurgeTile.side when a selection is removed.
		/// </summary>
		private const int 	 								SIDE_LEFT = 0;
		private const int 	 								SIDE_RIGHT = 1;

		/// <summary>
		/// Remaining shake time in game seconds; zero or below means no shake.
		/// </summary>
		private float 										shake_acc;
		
		private Rectangle 									play_area;
		private Rectangle 									tile_area;
		private Rectangle 									left_gauge_rect;
		private Rectangle 									right_gauge_rect;
		private Rectangle 									pair_effect_rect;
		
		/// <summary>
		/// Colour of the current selection: -1 means none, and COLOUR_COUNT means the selection
		/// began on an uncoloured tile and will still accept any colour.
		/// </summary>
		private int 						 				selected_tiles_id;
		/// <summary>
		/// Tiles in the order they joined the selection; each tile shows its position in this list
		/// as a number.
		/// </summary>
		private List<SurgeTile> 			 				selected_tiles;
		/// <summary>
		/// Touch ids taking part in the selection; the selection is resolved only when the last of
		/// them lifts.
		/// </summary>
		private List<int> 				 					selection_touches;	
		/// <summary>
		/// Touches that left a tile or landed in the play area during a selection; each frame they
		/// are tested for crossing a lightning line.
		/// </summary>
		private List<int>									stray_touches;		
		/// <summary>
		/// Touches that reached a tile which was not yet available; they are retried after
		/// TILE_OVERDRAW_KILL_DELAY.
		/// </summary>
		private List<DelayedTouchArgs>						delayed_touches;

		public SurgeGame () {
		
		}

		/// <summary>
		/// Must run once before New_Game. Init_Dimensions has to come first because rows,
		/// tile_size, the rectangles and grid_data are all read further down.
		/// </summary>
		public void Init ( DisplayList game_display_list, DisplayList ui_display_list, BucketManager bucket_manager ) {
			
			this.ui_display = ui_display_list;
			this.game_display = game_display_list;
			
			// Lets the containers pass touches to child tiles, which is how Tile_Touched receives
			// events.
			game_display_list.main_container.touch_children_enabled = true;
			ui_display_list.main_container.touch_children_enabled = true;
			
			buckets = bucket_manager;
			
			// Sees every touch whether or not it hits a display object; used for stray touches and
			// for touch-up anywhere.
			TouchManager.Instance.global_touch_handler += Global_Touch_Handler;
			
			Init_Dimensions();
			
			DisplayContainer vent_container = new DisplayContainer ( true );
			DisplayContainer lightning_container = new DisplayContainer ( false );
			DisplayContainer tile_container = new DisplayContainer ( true );
			DisplayContainer icon_container = new DisplayContainer ( false );
			DisplayContainer edge_container = new DisplayContainer ( false );
			DisplayContainer swapper_container = new DisplayContainer ( false );
			DisplayContainer emitter_container = new DisplayContainer ( false );
			DisplayContainer effect_container = new DisplayContainer ( false );
			DisplayContainer tutorial_container = new DisplayContainer ( false );
			DisplayContainer over_container = new DisplayContainer ( false );
			DisplayContainer tut_container = new DisplayContainer ( false );
			
			game_display.main_container.Add_Child ( swapper_container );
			game_display.main_container.Add_Child ( effect_container );
			game_display.main_container.Add_Child ( lightning_container );
			game_display.main_container.Add_Child ( vent_container );
			game_display.main_container.Add_Child ( tile_container );
			game_display.main_container.Add_Child ( icon_container );
			game_display.main_container.Add_Child ( edge_container );
			game_display.main_container.Add_Child ( emitter_container );
			game_display.main_container.Add_Child ( tutorial_container );
			
			ui_display.main_container.Add_Child ( over_container );
			ui_display.main_container.Add_Child ( tut_container );
			
			particles = new ParticleManager();
			particles.Init ( emitter_container, over_container );
			particles.Set_Triangles_Texture ( TextureDefinitions.ID_GAME_BLOCKS_LIT );
			particles.Triangles.shatter_life = GameDefinitions.BLOCK_SHATTER_LIFE;
			particles.Triangles.shatter_throw_max = GameDefinitions.BLOCK_SHATTER_THROW_MAX;
			particles.Triangles.shatter_throw_min = GameDefinitions.BLOCK_SHATTER_THROW_MIN;	
			particles.Triangles.shatter_throw_point_variance = GameDefinitions.BLOCK_SHATTER_THROW_CORNER_VARIANCE;
			particles.Triangles.shatter_throw_damp = GameDefinitions.BLOCK_SHATTER_THROW_DAMP; 
			particles.Triangles.shatter_centre_throw_mult = GameDefinitions.BLOCK_SHATTER_THROW_CENTRE_FACTOR;
			
			pair_effect = new SurgeVentEffectManager();
			pair_effect.Init ( effect_container, pair_effect_rect, rows );
			
			message_emitter = new ParticleEmitter();
			message_emitter.font_id = 7;
			message_emitter.emit_text_life = GameDefinitions.GAME_MESSAGE_PARTICLE_LIFE;
			message_emitter.emit_text_scale = GameDefinitions.GAME_MESSAGE_PARTICLE_SCALE;
			message_emitter.emit_text_damp = GameDefinitions.GAME_MESSAGE_PARTICLE_DAMP;
			message_emitter.effect_id_main = TextureDefinitions.ID_EFFECT_LENS_FLARE;
			message_emitter.effect_id_secondary = TextureDefinitions.ID_EFFECT_TEXT_LINE;
			ParticleEmitterZonePoint zone = new ParticleEmitterZonePoint();
			// The popup message point is centred horizontally, with its height set as a fraction
			// of the screen height.
			zone.centre_x = Definitions.Width * 0.5f;
			zone.centre_y = Definitions.Height * GameDefinitions.POPUP_MESSAGE_POSITION_Y_UNIT;
			message_emitter.zone = zone;
			particles.Add_Emitter ( message_emitter );
			
			off_background = new QuadTexture();
			off_background.autosize_on_texture_set = false;
			off_background.Texture = TextureDefinitions.ID_OFF_SCREEN;
			off_background.SetWidth ( Definitions.Width * 1 );
			off_background.SetHeight ( -Definitions.Height * 1 );
			off_background.PositionX = Definitions.Width * 0.5f;
			off_background.PositionY = Definitions.Height * 0.5f;
			off_background.blend_enabled = false;
			
			tile_positions = new Vector2 [ rows, columns ];
			
			colour_report = new int [ GameDefinitions.COLOUR_COUNT ];
			
			// Each side owns four columns. With 11 columns the left side takes columns 0–3, the
			// right side takes 7–10, and columns 4–6 belong to neither side's position table.
			int side_size = 4;
			
			Vector2[ , ] left_positions = new Vector2 [ rows, side_size ];
			Vector2[ , ] right_positions = new Vector2 [ rows, side_size ];
			
			for ( int u = 0; u < rows; u++ ) {
				
				float temp_y = top_row_y + tile_size * u;
				
				for ( int i = 0; i < columns; i++ ) {
					
					float temp_x = left_column_x + tile_size * i;
					tile_positions [ u, i ].X = temp_x;
					tile_positions [ u, i ].Y = temp_y;
					
					if ( i < side_size ) {
						left_positions [ u, i ] = tile_positions [ u, i ];
					}
					
					if ( i >= columns - side_size ) {
						// The right table is mirrored: column 10 maps to index 0 and column 7 to
						// index 3, so index 0 is the outermost column on both sides.
						right_positions [ u, columns - 1 - i ] = tile_positions [ u, i ];
					}
					
				}
				
			}
			
			selected_tiles = new List<SurgeTile>();
			selection_touches = new List<int>();
			stray_touches = new List<int>();
			delayed_touches = new List<DelayedTouchArgs>();
			
			tile_animator = new SurgeSideTileAnimator();
			tile_animator.tile_death_handler += Handle_Tile_Death;
			tile_animator.tiles_dropped_handler += Handle_Tiles_Dropped;
			// Capacity is one entry per side slot: 4 × 6 × 2 = 48.
			tile_animator.Init ( side_size * rows * 2, edge_container, bucket_manager );
						
			left_side = new SurgeSide();
			right_side = new SurgeSide();
						
			hud = new SurgeGameHUD();
			hud.Init ( ui_display_list.main_container, left_side, right_side );
			hud.pause_handler += Handle_HUD_Pause;
			
			scorer = new SurgeScorer();
			scorer.level_change_handler += Handle_Level_Change;
			scorer.score_event_handler += Handle_Score_Event;
			// The scorer writes to HUD displays, so the HUD must exist first.
			scorer.Init ( hud.score_display, hud.target_display, hud.end_round_display );

			timer = new SurgeTimer();
			timer.Init ( swapper_container, play_area, scorer );
			timer.timer_handler += Handle_Round_Over;
			particles.Add_Emitter ( timer.emitter );
				
			lightning = new LightningControl();
			lightning.buckets = buckets;
			lightning.Init ( lightning_container );
			
			tile_dropper = new TileDropper();
			tile_dropper.Init ( buckets, side_size, left_side, right_side );
			
			drawing = new LightningDraw();
			// Needs grid_data, which Init_Dimensions has already built.
			drawing.Init ( lightning, grid_data );
			
			// Buckets are assigned before each side's Init.
			left_side.buckets = buckets;
			right_side.buckets = buckets;
			left_side.Init ( SIDE_LEFT, rows, side_size, tile_size, vent_container, tile_container, 
								icon_container, edge_container, left_positions, left_gauge_rect, 
								scorer, particles, tile_animator );
			right_side.Init ( SIDE_RIGHT, rows, side_size, tile_size, vent_container, tile_container, 
								icon_container, edge_container, right_positions, right_gauge_rect, 
								scorer, particles, tile_animator );
								
			// These three handler pairs connect tile add/remove, tile moves and vent changes on
			// either side back to this class.
			left_side.tile_change_handler += Side_Tile_Change_Handler;
			right_side.tile_change_handler += Side_Tile_Change_Handler;
			
			left_side.tile_move_handler += Side_Tile_Moved_Handler;
			right_side.tile_move_handler += Side_Tile_Moved_Handler;
			
			left_side.vent_change_handler += Side_Vent_Change_Handler;
			right_side.vent_change_handler += Side_Vent_Change_Handler;
			
			star_selector = new StarBlockSelector();
			star_selector.selection_made_handler += Handle_Star_Selection_Made;
			star_selector.Init ( emitter_container, left_side, right_side, message_emitter );
			
			tutorial = new SurgeTutorialManager();
			tutorial.Init ( tut_container, left_side, right_side, tile_dropper, timer, tile_animator, star_selector, message_emitter );
			tutorial.complete_handler += Handle_Tutorial_Complete;
						
			block_tut = new SurgeBlockTutorialMessage();
			block_tut.blocks_done_handler += Handle_Block_Tut_Done;
			block_tut.Init();
						
		}
		
		/// <summary>
		/// Wipe runs first so the previous session's frenzy, particles, lines and tiles are gone
		/// before the subsystems reset. Check_Vent_Report then builds vent_report, which
		/// Select_Tile reads.
		/// </summary>
		public void New_Game() {
		
			Wipe();
			
			System.Console.WriteLine ( buckets.surge_tiles.Count );
			
			Time.Reset_Game_Timer();
			
			timer.New_Game();
			left_side.New_Game();
			right_side.New_Game();
			star_selector.New_Game();
			
			hud.end_round_display.Fade();
			
			tile_dropper.Set_Star_Block ( -1 );
			
			tutorial.New_Game();
			
			// In tutorial mode the scorer and HUD are flagged and the dropper's New_Game is not
			// called here.
			if (GameDefinitions.DO_TUTORIAL) {
				scorer.tutorial = true;
				hud.tutorial = true;
			}
			else {
				scorer.tutorial = false;
				hud.tutorial = false;
				tile_dropper.New_Game();				
			}
			
			hud.Set_Level ( 0 );
			
			Check_Vent_Report();
			
			// Clears any selection colour on the sides and on the lightning drawer.
			Set_Selection_Id ( -1 );			
			scorer.New_Game();

			left_side.playing = true;
			right_side.playing = true;
			
			playing = true;
			paused = false;
			
			round_cleared = false;
						
		}
		
		/// <summary>
		/// Frenzy_End comes first; it only runs Check_Report while playing, so no tiles are dropped
		/// during a wipe in a stopped game.
		/// </summary>
		public void Wipe() {
			
			Frenzy_End();
			tile_animator.Wipe();
			particles.Remove_String_particles();
			particles.Remove_Triangle_Particles();
			left_side.Wipe();
			right_side.Wipe();
			ui_display.main_container.Remove_Child ( block_tut.container );
			
			lightning.Clear_Lines();
			drawing.Stop_All_Draws();
			
		}
		
		/// <summary>
		/// Pauses the game clock so Time.game_delta-based countdowns stop. The frenzy track is
		/// paused in place of the normal music when a frenzy is running.
		/// </summary>
		public void Pause() {
			
			Time.Pause_Game_Timer();
			paused = true;

			Dispatch ( GameEventType.PAUSE );
			
			if ( in_frenzy ) {
				SoundManager.Pause_Sound ( SoundDefinitions.ID_FRENZY_MUSIC );
			}
			else {
				SoundManager.Pause_Music();
			}
			
		}
		
		/// <summary>
		/// Mirrors Pause for the clock and sound but raises no event.
		/// </summary>
		public void Resume() {
			
			Time.Resume_Game_Timer();
			paused = false;
			
			if ( in_frenzy ) {
				SoundManager.Resume_Sound ( SoundDefinitions.ID_FRENZY_MUSIC );
			}
			else {
				SoundManager.Resume_Music();
			}
			
		}
		
		/// <summary>
		/// Does nothing unless playing and not paused. The sides, animator and touch queues are
		/// updated after lightning and drawing, and the gauge check runs last, so Game_Over takes
		/// effect from the next frame.
		/// </summary>
		public void Update() {
		
			if ( playing && !paused ) {
				
				scorer.Update();
				
				if ( !timer_on_anim ) {
					timer.Update();
				}
				else {
					
					// Between-rounds sequence: wait for the message text, unfreeze the score, wait
					// for the score to settle, then start star selection.
					// Handle_Star_Selection_Made continues it from there.
					if (waiting_for_text) {
						if ( !message_emitter.text_busy ) {
							waiting_for_text = false;
							waiting_for_score = true;
							scorer.Unfreeze_Display();
						}
					}
					else if (waiting_for_score) {
						if ( !scorer.frozen ) {
							waiting_for_score = false;
							star_selector.Begin_Selection();
						}
					}
					
				}
				
				// Points carried by an emitted message are added while the scorer is frozen, and
				// the end-of-round display pops.
				if ( message_emitter.emitted_text ) {
					scorer.Add_Freeze_Points ( message_emitter.emitted_float );
					hud.end_round_display.Pop();
				}
				
				if ( in_frenzy ) {
					// Frenzy length counts down in game time; pausing stops it because the game
					// timer is paused.
					frenzy_acc -= Time.game_delta;
					if ( frenzy_acc <= 0 ) {
						Frenzy_End();
					}
				}
				
				if ( star_selector.active ) star_selector.Update();
				
				if ( tutorial.need_update ) tutorial.Update();
				
				Update_Screen_Shake();
				
				lightning.Update();
				drawing.Update();
				
				pair_effect.Update();
				
				left_side.Update();
				right_side.Update();
				
				tile_animator.Update();
				
				Update_Stray_Touches();
				Update_Delayed_Touches();
				
				particles.Update();
				
				hud.Update();
							
				Check_Gauges();
				
			}
		}
		
		/// <summary>
		/// Stops both sides and this game. A tutorial session always reports a final score of 0.
		/// </summary>
		public void Game_Over() {
			
			left_side.playing = false;
			right_side.playing = false;
			
			playing = false;
			
			
			int final_score = scorer.Score;
			
			if ( tutorial.Active ) {
				final_score = 0;
			}
				
			Dispatch ( GameEventType.GAME_OVER, final_score );
			
		}
			
		/// <summary>
		/// Sends nothing when no handler is subscribed.
		/// </summary>
		private void Dispatch ( GameEventType type, object data = null ) {
			if (game_event_handler != null) {
				game_event_handler ( this, new SurgeGameEventArgs ( type, data ) );
			}
		}
		
		/// <summary>
		/// Fixes a 6×11 grid inside the area between the two gauge columns and above the timer box.
		/// For example, a 700×330 play area gives row height 55 and column width 63, so tile_size
		/// is 55.
		/// </summary>
		private void Init_Dimensions() {
			
			rows = 6;
			columns = 11;
			int top_margin = 50;
			
			int mid_column_width = TextureManager.Instance.Get_Texture_Info ( TextureDefinitions.ID_GAME_GAUGE_BACK ).frame_width;
			int gauge_bottom_height = TextureManager.Instance.Get_Texture_Info ( TextureDefinitions.ID_GAME_GAUGE_BACK ).frame_height;
			int bottom_box_height = TextureManager.Instance.Get_Texture_Info ( TextureDefinitions.ID_GAME_TIMER_BACK ).frame_height;
			
			int play_x = mid_column_width;
			int play_y = Definitions.Height - bottom_box_height;
			// The play area is inset on each side by the gauge width; its height runs from the top
			// margin to the timer box, plus 5.
			play_area = new Rectangle ( play_x, top_margin, Definitions.Width - play_x * 2, play_y - top_margin + 5 );
			
			int row_height = (int)( play_area.Height / rows );
			int column_width = (int)( play_area.Width / columns );
			// Square tiles use the smaller of the row and column sizes so the grid fits both ways;
			// the value is also stored in the static SurgeTile.tile_size.
			tile_size = System.Math.Min ( row_height, column_width );
			block_size = SurgeTile.tile_size = tile_size;
			// Centre y of the top row, chosen so the bottom row's centre sits 8 above
			// play_area.Height. With Height 330 and tile 55: 330 − 8 − 275 = 47, and the bottom
			// row's centre is at 322.
			top_row_y = (int)( play_area.Height - 8 - tile_size * ( rows - 1 ) );
			// Centre x of column 0, which centres the grid horizontally. With X 100, Width 700 and
			// tile 55: 100 + 350 − 275 = 175, and column 10 is centred at 725.
			left_column_x = (int)( play_area.X + ( play_area.Width * 0.5f - tile_size * ( columns * 0.5f - 0.5f ) ) );
			
			// Full grid bounds, centred in the play area on both axes; only its width is used
			// below.
			tile_area = new Rectangle ( play_area.X + ( play_area.Width * 0.5f - tile_size * ( columns * 0.5f ) ), 
					play_area.Y + ( play_area.Height * 0.5f - tile_size * ( rows * 0.5f ) ),
					columns * tile_size, 
					rows * tile_size );
			
			// The gauges fill the inset columns on either side, aligned to the bottom of the play
			// area.
			left_gauge_rect = new Rectangle ( 
										play_area.X - mid_column_width,
										play_area.Y + play_area.Height - gauge_bottom_height,
										mid_column_width,
										gauge_bottom_height );
										
			right_gauge_rect = new Rectangle ( 
										play_area.X + play_area.Width,
										play_area.Y + play_area.Height - gauge_bottom_height,
										mid_column_width,
										gauge_bottom_height );

			// Spans the grid width less an inset at each end, and is vertically centred on the top
			// row's centre with a height of VENT_PAIR_INSET_Y_UNIT tiles.
			pair_effect_rect = new Rectangle (
				left_column_x - tile_size * 0.5f + GameDefinitions.VENT_PAIR_INSET_X,
				top_row_y - tile_size * ( GameDefinitions.VENT_PAIR_INSET_Y_UNIT * 0.5f ),
				tile_area.Width - GameDefinitions.VENT_PAIR_INSET_X * 2,
				tile_size * GameDefinitions.VENT_PAIR_INSET_Y_UNIT );
				
			grid_data = new SurgeGridData();
			grid_data.grid_x = left_column_x - tile_size * 0.5f;
			grid_data.grid_y = top_row_y - tile_size * 0.5f;
			grid_data.grid_square_width = tile_size;
			grid_data.grid_square_height = tile_size;
								
		}
		
		/// <summary>
		/// Walks backwards so RemoveAt is safe. When a stray touch's last movement segment crosses
		/// an existing lightning line, any line that touch was drawing ends (its start tile is
		/// selected first), and a new line starts from the crossing point with no start tile. The
		/// touch then stops being stray.
		/// </summary>
		private void Update_Stray_Touches() {
		
			int stray_count = stray_touches.Count;
			
			for ( int i = stray_count - 1; i >= 0; i-- ) {
				
				TouchReference tr = TouchManager.Instance.Get_Touch ( stray_touches[i] );
				
				Vector2 intersect_point = new Vector2();
				if ( tr.HasMoved() ) {
					
					Vector2 p1 = new Vector2( tr.current_screen_x, tr.current_screen_y );
					Vector2 p2 = new Vector2( tr.previous_screen_x, tr.previous_screen_y );
					
					if ( lightning.Check_Line_Intersect ( p2, p1, ref intersect_point ) ) {
						
						if ( drawing.Is_Drawing_Line ( tr.id ) ) {
							
							LightningDrawInfo drawstart = drawing.Info_For_Line ( tr.id );
							if ( drawstart.start_tile != null ) {
								Select_Tile ( drawstart.start_tile );
							}
							drawing.Stop_Draw ( tr.id );
							
						}
						
						drawing.Start_Draw ( tr, intersect_point, null );
						stray_touches.RemoveAt ( i );
						
					}
					
				}
				
			}
			
		}
		
		/// <summary>
		/// Adds game time to each entry. Once an entry is past the delay, a touch still held is
		/// re-run through Tile_Selected with no further delay allowed, so a still-unavailable tile
		/// now kills the selection. The return ends the loop because Kill_Selection_List empties
		/// this list; a touch already lifted just drops its entry.
		/// </summary>
		private void Update_Delayed_Touches() {
			
			if ( delayed_touches.Count == 0 ) return;
			
			for ( int i = delayed_touches.Count - 1; i >= 0; i-- ) {
				
				delayed_touches[i].time_acc += Time.game_delta;
				if ( delayed_touches[i].time_acc > GameDefinitions.TILE_OVERDRAW_KILL_DELAY ) {
					
					if ( TouchManager.Instance.Got_Touch ( delayed_touches[i].args.touch_id ) ) {
						
						Tile_Selected ( delayed_touches[i].tile, delayed_touches[i].args, false );
						return;
						
					}
					else {
						
						delayed_touches.RemoveAt ( i );
						
					}
					
				}
				
			}

		}
		
		/// <summary>
		/// Each board tile is wired here by Side_Tile_Change_Handler. Down or move-over tries to
		/// select the tile; up on a selected tile resolves the touch; leaving a tile with a
		/// selection touch starts a lightning line from that tile.
		/// </summary>
		private void Tile_Touched ( object sender, TouchEventArgs args ) {
			
			SurgeTile tile = sender as SurgeTile;
			
			if ( args.touch_type == TouchEventType.TOUCH_DOWN || args.touch_type == TouchEventType.TOUCH_MOVE_OVER ) {
				
				Tile_Selected ( tile, args, true );
				
			}
			else
			if ( args.touch_type == TouchEventType.TOUCH_UP ) { 
			
				if ( selected_tiles.Contains ( tile ) ) {
					
					if ( args.touch_type == TouchEventType.TOUCH_UP ) Selection_Touch_Up ( args.touch_id );
				}
				
			}

			else
			if ( args.touch_type == TouchEventType.TOUCH_MOVE_OUT ) {
			
				if ( selection_touches.Contains ( args.touch_id ) && tile.available ) {
					
					drawing.Start_Draw ( TouchManager.Instance.Get_Touch ( args.touch_id ), tile );
					// Leaving an unselected tile keeps the touch watched, so it can join by
					// crossing a line.
					if ( !tile.selected ) Stray_Touch ( args.touch_id );

				}
				else {
					// A touch leaving without being part of the selection cancels any pending
					// retry for this tile.
					if ( Got_Delayed_Touch ( tile ) ) Remove_Delayed_Touch ( tile );
					System.Console.WriteLine ( "out, ignore" );
				}

			}
			
		}
		
		/// <summary>
		/// A touch-down that hit nothing inside the play area while a selection exists becomes a
		/// stray touch. Selection_Touch_Up may run twice for one lift; once the id is gone from the
		/// lists, only Kill_Draw repeats.
		/// </summary>
		private void Global_Touch_Handler( object sender, TouchEventArgs args ) {
			
			if ( args.touch_type == TouchEventType.TOUCH_DOWN ) {
				
				TouchReference touch = TouchManager.Instance.Get_Touch ( args.touch_id );
				if ( touch.hit_on_touch == false ) {
					
					// Position is taken relative to the UI container, which shakes along with the
					// board.
					Vector2 local_pos = ui_display.main_container.Get_Touch_Position_Local ( args.touch_id );
					if ( Is_In_Tile_Area ( local_pos ) ) {
						if ( selection_touches.Count > 0 ) {
							Stray_Touch ( args.touch_id );
						}
					}
					
				}
				
			}
			else
			if ( args.touch_type == TouchEventType.TOUCH_UP ) {
				
				if ( selected_tiles.Count > 0 ) {
					Selection_Touch_Up ( args.touch_id );
				}
				else {
					drawing.Kill_Draw ( args.touch_id );	
				}
				
			}
			
		}
		
		/// <summary>
		/// The core selection rule. An empty selection adopts the tile's colour, or COLOUR_COUNT
		/// for an uncoloured tile. A second coloured tile of another colour restarts the selection
		/// on that colour. A matching, uncoloured or any-colour tile may join. A mismatched tile is
		/// retried later if it is unavailable, and otherwise cancels the selection.
		/// </summary>
		private void Tile_Selected ( SurgeTile tile, TouchEventArgs args, bool allow_overdraw_delay ) {
			
			if ( selected_tiles.Count == 0 ) {

				if ( tile.available ) {
					Set_Selection_Id ( tile.coloured ? tile.colour_id : GameDefinitions.COLOUR_COUNT );
				}
				else return;
					
			}
			// relates to gray.
			else if ( selected_tiles_id != tile.colour_id && selected_tiles.Count == 1 && tile.available && selected_tiles_id < GameDefinitions.COLOUR_COUNT && tile.coloured ) {
				Kill_Selection_List ( false, false );
				Set_Selection_Id( tile.colour_id );
			}
			// relates to gray
			if ( selected_tiles_id == tile.colour_id || selected_tiles_id >= GameDefinitions.COLOUR_COUNT || !tile.coloured ) {
				
				if ( tile.available ) {
				
					SurgeTile start;
					
					if ( !selected_tiles.Contains( tile ) ) {
						
						// The touch is drawing a line that has reached this tile: an any-colour
						// selection takes this tile's colour, the line end is pinned to the tile's
						// centre and drawn once more, then the line is stopped.
						if ( drawing.Is_Drawing_Line ( args.touch_id ) ) {
							
							//relates to gray
							if ( selected_tiles_id >= GameDefinitions.COLOUR_COUNT && tile.coloured ) {
								Set_Selection_Id ( tile.colour_id );
							}
							
							start = drawing.Info_For_Line ( args.touch_id ).start_tile;
							
							// This tile joins when the line began at an intersection (no start
							// tile) or its start tile is already selected. If this tile reports
							// itself selected, the start tile is added instead, which links the
							// two.
							bool need_to_select_line_start = start == null;
							if ( start != null ) {
								need_to_select_line_start = start.selected;
								if ( tile.selected ) {
									Select_Tile ( start );
								}
							}
							
							LightningDrawInfo info = drawing.Info_For_Line ( args.touch_id );
							info.ignore_touch_pos = true;
							info.ignore_new_x = tile.PositionX;
							info.ignore_new_y = tile.PositionY;
							
							drawing.Update();
							
							drawing.Stop_Draw ( args.touch_id );
							
							if ( need_to_select_line_start ) {
								Select_Tile ( tile );
							}
							
						}
						else if ( selected_tiles.Count == 0 ) {
							Select_Tile ( tile );
						}
						
					}
					else {
						
						// Reaching a tile that is already in the list can still pull the line's
						// start tile in; Select_Tile ignores duplicates.
						if ( drawing.Is_Drawing_Line ( args.touch_id ) ) {
							start = drawing.Info_For_Line ( args.touch_id ).start_tile;
							if ( start != null ) {
								if ( tile.selected ) {
									Select_Tile ( start );
								}
							}
						}
						
					}
					
					if ( !selection_touches.Contains ( args.touch_id ) ) {
						selection_touches.Add ( args.touch_id );
					}
					
				}
				
			}
			else {
				
				// A tile that is not yet available gets a grace period before a mismatch cancels
				// the selection; the delayed retry passes false here.
				if ( !tile.available && allow_overdraw_delay ) {
					Add_Delayed_Touch ( tile, args );
				}
				else {
					Kill_Selection_List ( false, false );
				}
				
			}
			
		}
		
		private void Add_Delayed_Touch ( SurgeTile tile, TouchEventArgs args ) {
			
			DelayedTouchArgs d = new DelayedTouchArgs ( tile, args );
			delayed_touches.Add ( d );
			
		}
		
		private void Remove_Delayed_Touch ( SurgeTile tile ) {
			
			for ( int i = delayed_touches.Count - 1; i >= 0; i-- ) {
				if ( delayed_touches[i].tile == tile ) delayed_touches.RemoveAt ( i );
			}
			
		}
		
		private bool Got_Delayed_Touch ( SurgeTile tile ) {
			
			for ( int i = 0; i < delayed_touches.Count; i++ ) {
				if ( delayed_touches[i].tile == tile ) return true;
			}
			return false;
			
		}
		
		/// <summary>
		/// Both sides append every tile of the colour to selected_tiles; used when a bomb dies.
		/// </summary>
		private void Select_Colour_Tiles ( int id ) {
		
			left_side.Select_Colour_Tiles ( id, selected_tiles );
			right_side.Select_Colour_Tiles ( id, selected_tiles );
			
		}
		
		/// <summary>
		/// Restyles every selected tile and tells both sides. The drawer maps -1 to COLOUR_COUNT,
		/// so an empty selection draws in the any-colour style.
		/// </summary>
		private void Set_Selection_Id( int id ) {
			
			selected_tiles_id = id;
			
			if ( selected_tiles.Count > 0 ) {
				for ( int i = 0; i < selected_tiles.Count; i++ ) {
					selected_tiles[i].Selection( id );
				}
			}
		
			drawing.colour_id = id < 0 ? GameDefinitions.COLOUR_COUNT : id;
			left_side.Set_Selection_Id ( id );
			right_side.Set_Selection_Id ( id );
			
		}
		
		/// <summary>
		/// Ignores tiles already in the list. The tile's place in the selection is shown as text
		/// with the text's vertical velocity zeroed so it stays on the tile, and the velocity is
		/// then restored.
		/// </summary>
		private void Select_Tile( SurgeTile tile ) {
			
			if ( selected_tiles.IndexOf ( tile ) == -1 ) {
			
				tile.Selection( selected_tiles_id );
				
				selected_tiles.Add( tile );
				
				uint white = 0xFFFFFFFF;
				float vy = tile.emitter.text_velocity_y;
				tile.emitter.text_velocity_y = 0;	
				tile.emitter.Emit_String( selected_tiles.Count.ToString(), false, -1, false, white, null, null, true, uint.MaxValue, -1 );
				tile.emitter.text_velocity_y = vy;
				
				// Pitch follows the selection length through JMath.Map over counts 1–6 and is
				// clamped to 1–2.
				float pitch = JMath.Clamp ( JMath.Map ( selected_tiles.Count, 1, 6, 1, 2 ), 1, 2 );
				int id = SoundDefinitions.ID_CONNECTION;
				// Normal tiles take a stronger connection sound from vent_report indexed by their
				// colour id. Outside a frenzy, each special type overrides this with its own
				// sound, and the first tile plays at 0.7 volume.
				if ( tile.type == TileType.NORMAL ) {
					if ( vent_report[tile.colour_id] == 1 ) id = SoundDefinitions.ID_CONNECTION_SUPER;
					else if ( vent_report[tile.colour_id] == 2 ) id = SoundDefinitions.ID_CONNECTION_SUPER_SPECIAL;
				}
				
				if ( !in_frenzy ) {
					if ( tile.type == TileType.BOMB ) id = SoundDefinitions.ID_BOMB_CONNECTED;
					else if ( tile.type == TileType.X2 ) id = SoundDefinitions.ID_X2_CONNECTED;
					else if ( tile.type == TileType.X3 ) id = SoundDefinitions.ID_X3_CONNECTED;
					else if ( tile.type == TileType.WILDCARD ) id = SoundDefinitions.ID_WILDCARD_CONNECTED;
					else if ( tile.type == TileType.SWITCHER2 || tile.type == TileType.SWITCHER3 || tile.type == TileType.SWITCHER4 ) id = SoundDefinitions.ID_SWITCHER_CONNECTED;
					else if ( tile.type == TileType.FRENZY ) id = SoundDefinitions.ID_FRENZY_CONNECTED_POSITIVE;
				}

				SoundManager.Play_Sound ( id, selected_tiles.Count == 1 ? 0.7f : 1, pitch, 0, false );
				
			}
			
		}
		
		/// <summary>
		/// Guarded by in_frenzy so repeated calls are harmless. Check_Report runs only while
		/// playing, and normal music resumes after the frenzy track stops.
		/// </summary>
		private void Frenzy_End () {
			
			if ( in_frenzy ) {
				
				in_frenzy = false;
					
				left_side.Frenzy_End();
				right_side.Frenzy_End();
				
				if ( playing ) Check_Report();
				
				if ( SoundManager.Playing_Sound ( SoundDefinitions.ID_FRENZY_MUSIC ) ) {
					SoundManager.Stop_Sound ( SoundDefinitions.ID_FRENZY_MUSIC );
				}
				
				SoundManager.Resume_Music();
				
			}
			
		}
		
		/// <summary>
		/// The time is set only when a frenzy starts, so a second frenzy tile during a frenzy does
		/// not extend it.
		/// </summary>
		private void Frenzy_Start ( int colour_id ) {
			
			if ( !in_frenzy ) {
				
				in_frenzy = true;
				
				frenzy_acc = GameDefinitions.FRENZY_TIME;
				
				SoundManager.Pause_Music();
				
				if ( !SoundManager.Playing_Sound ( SoundDefinitions.ID_FRENZY_MUSIC ) ) {
					SoundManager.Loop_Sound ( SoundDefinitions.ID_FRENZY_MUSIC, SoundManager.Music_Volume );
				}
				
				left_side.Frenzy_Start ( colour_id );
				right_side.Frenzy_Start ( colour_id );
				
			}
			
		}
		
		private void Stray_Touch ( int id ) {
			
			if ( !stray_touches.Contains ( id ) ) {
				stray_touches.Add ( id );
			}
			
		}
		
		/// <summary>
		/// Ends this touch's line and stray state. When the last selection touch lifts, the
		/// selection succeeds only with at least two tiles; a single tapped tile is just
		/// deselected, and the fail sound plays only for more than one.
		/// </summary>
		private void Selection_Touch_Up ( int id ) {
			
			drawing.Kill_Draw ( id );
				
			if ( stray_touches.Contains ( id ) ) {
				stray_touches.Remove ( id );
			}
	
			if ( selection_touches.Contains ( id ) ) {
				selection_touches.Remove ( id );
		
				if ( selection_touches.Count == 0 ) {
					Kill_Selection_List ( selected_tiles.Count >= 2, true );
				}
			}
		}
		
		/// <summary>
		/// On success the scorer and timer see the list before the tiles are removed from their
		/// sides; otherwise the tiles are only deselected. Either way lines stop, all selection,
		/// stray and delayed state is reset, and a success then runs Check_Report.
		/// </summary>
		private void Kill_Selection_List( bool success, bool include_increment, bool combo_message = true, bool bomb = false ) {
			
			int count = selected_tiles.Count;

			if ( success ) {
					
				scorer.Tiles_Destroyed ( selected_tiles, selected_tiles_id, include_increment, combo_message );
				timer.Tiles_Destroyed ( selected_tiles, selected_tiles_id, include_increment );
				
				bool all_wild = true;
				
				for ( int i = count - 1; i >= 0; i-- ) {
					
					SurgeTile t = selected_tiles[i];
					if ( t.type != TileType.WILDCARD ) all_wild = false;
					
					if ( t.side == SIDE_LEFT ) {
						left_side.Remove_Tile ( t.row, t.column, true, true );
					}
					else if ( t.side == SIDE_RIGHT ) {
						right_side.Remove_Tile ( t.row, t.column, true, true );
					}
				}
				
				if ( tutorial.Active ) tutorial.Tiles_Destroyed ( selected_tiles.Count );
				
				// A success made only of wildcards needs at least three of them for this trophy.
				if ( all_wild && count >= 3 ) TrophyManager.Award_Trophy ( 9 );
				
			}
			else {
				
				for ( int i = count - 1; i >= 0; i-- ) {
					selected_tiles[i].Deselection();
				}
				
				if ( count > 1 ) {
					SoundManager.Play_Sound ( SoundDefinitions.ID_CONNECTION_FAIL );
				}
				
			}
			
			drawing.Stop_All_Draws();
			if ( success ) {
				lightning.Clear_Lines();
			}
			else {
				lightning.Fail_Lines();
			}
			
			// The trophy thresholds differ between bomb kills and linked selections.
			TrophyManager.Blocks_Destroyed ( count );
			
			if (bomb) {
				if ( count >= 10 ) TrophyManager.Award_Trophy ( 8 );
			}
			else {
				if ( count >= 15 ) TrophyManager.Award_Trophy ( 0 );
				if ( count >= 20 ) TrophyManager.Award_Trophy ( 1 );
			}
			
			// selected_tiles is emptied first, so the Set_Selection_Id(-1) that follows restyles
			// no tiles and only resets the sides and the drawer.
			selected_tiles.RemoveRange ( 0, count );
			selection_touches.RemoveRange ( 0, selection_touches.Count );
			selected_tiles_id = -1;
			count = stray_touches.Count;
			stray_touches.RemoveRange ( 0, count );
			delayed_touches.RemoveRange ( 0, delayed_touches.Count );
			Set_Selection_Id ( -1 );

			if ( success ) {
				// Runs after removal so the gaps are counted. round_cleared may already have been
				// set by Cleared inside Check_Report before the messages are sent.
				Check_Report();
				scorer.Send_Messages ( round_cleared );
			}
			
		}
		
		/// <summary>
		/// The game ends only when both gauges are full at the same time.
		/// </summary>
		private void Check_Gauges() {
			
			if ( left_side.Gauge_Is_Full() ) {
				if ( right_side.Gauge_Is_Full() ) {
					Game_Over();
				}
			}
			
		}
		
		/// <summary>
		/// Sums the per-colour counts of both sides. Any colour with exactly one tile makes the
		/// dropper refill, unless the tutorial intercepts the drop. For example, counts {2, 1, 0,
		/// …} give a drop and a total of 3, so the round is not cleared.
		/// </summary>
		private void Check_Report( bool ignore_tut = false ) {
		
			bool singles = false;
			int colour_total = 0;
			
			for ( int i = 0; i < colour_report.Length; i++ ) {

				colour_total += colour_report[i] = left_side.Report[i] + right_side.Report[i];
				
				if ( colour_report[i] == 1 ) {
					singles = true;
				}
				
			}
			
			if ( singles ) {	
				if ( !tutorial.Active || !tutorial.Intercept_Report_Drop ) {				
					tile_dropper.Drop_Tiles ( colour_report );
					if ( tile_animator.Anim_Count > 0 ) {
						tile_animator.Start_Animating();
					}
				}
			}
			
			bool tut_ok = true;
			// While intercepting, the tutorial can veto the clear through Colour_Report;
			// ignore_tut skips that check.
			if ( !ignore_tut && tutorial.Active && tutorial.Intercept_Report_Drop && !round_cleared ) {
				tut_ok = tutorial.Colour_Report ( colour_report );
			}
			
			// A total of zero clears the round at most once, guarded by round_cleared.
			if ( colour_total == 0 && !round_cleared && tut_ok ) {
				Cleared();
			}
			
		}
		
		/// <summary>
		/// For each row, counts how many sides report a full vent and how many a busy vent (0–2
		/// each). A vent pair opens on both sides only when a row newly reaches 2; the very first
		/// call opens nothing because vent_report is still null. The arrays are sized from the left
		/// side's row count.
		/// </summary>
		private void Check_Vent_Report() {
			
			int[] full_vents = new int[left_side.Row_Count];
			int[] busy_vents = new int[left_side.Row_Count];
			
			bool [] l_rep = left_side.Vent_Report;
			bool [] r_rep = right_side.Vent_Report;
			
			bool [] l_busy = left_side.Vent_Status;
			bool [] r_busy = right_side.Vent_Status;
			
			for ( int i = 0; i < left_side.Row_Count; i++ ) {
				
				full_vents[i] = 0;
				busy_vents[i] = 0;
				
				if ( l_rep[i] ) full_vents[i] += 1;
				if ( r_rep[i] ) full_vents[i] += 1;
				
				if ( l_busy[i] ) busy_vents[i] += 1;
				if ( r_busy[i] ) busy_vents[i] += 1;
				
				if ( vent_report != null ) {
					
					if ( full_vents[i] == 2 && vent_report[i] != 2 ) {
						
						left_side.Open_Vent_Pair ( i );
						right_side.Open_Vent_Pair ( i );
						
					}
					
				}
				
			}
			
			vent_report = full_vents;
			
			// Each side is given the other side's vent flags.
			left_side.Opposite_Vent_Report = r_rep;
			right_side.Opposite_Vent_Report = l_rep;
			
			left_side.Update_Tiles ( full_vents );
			right_side.Update_Tiles ( full_vents );
			
			scorer.vent_report = full_vents;
			
			pair_effect.Vent_Report = full_vents;
			pair_effect.Vent_Status = busy_vents;
			
			if ( tutorial.Active && !round_cleared ) {
				tutorial.Vent_Report ( full_vents );
				tutorial.Vent_Status ( busy_vents );
			}
			
		}
		
		/// <summary>
		/// Merges both sides' type reports into the left dictionary, which is modified and
		/// returned; on a duplicate key the left value is kept.
		/// </summary>
		private Dictionary<TileType, bool> Get_Type_Report() {
			
			Dictionary<TileType, bool>	left = left_side.Get_Type_Report();
			Dictionary<TileType, bool>	right = right_side.Get_Type_Report();
			
			foreach ( KeyValuePair<TileType, bool> kvp in right ) {
				if ( !left.ContainsKey ( kvp.Key ) ) left.Add ( kvp.Key, kvp.Value );
			}
			
			return left;
			
		}

		/// <summary>
		/// Freezes the score display outside the tutorial so the between-rounds steps in Update can
		/// unfreeze it later. When the timer is disabled, the round is finished at once instead of
		/// waiting for its event.
		/// </summary>
		private void Cleared() {
			
			if ( !tutorial.Active ) TrophyManager.Award_Trophy ( 2 );

			if ( tutorial.Active ) tutorial.Cleared();
			Frenzy_End();
			
			if ( !tutorial.Active) scorer.Freeze_Display();
			
			round_cleared = true;
			timer.Cleared();
			
			left_side.Cleared();
			right_side.Cleared();
			
			if ( !timer.Enabled ) {
				Handle_Round_Over ( null, null );
			}
			
		}
		
		/// <summary>
		/// Shake strength falls linearly with the remaining time: at half of BOMB_SCREEN_SHAKE_TIME
		/// the random offset is at most half the intensity. Both displays get the same offset, and
		/// they are reset to 0 when not shaking.
		/// </summary>
		private void Update_Screen_Shake() {
			
			float x = 0;
			float y = 0;
			
			if ( shake_acc > 0 ) {
				
				shake_acc -= Time.game_delta;
				
				float share = JMath.Clamp ( shake_acc / GameDefinitions.BOMB_SCREEN_SHAKE_TIME );
				float intensity = share * GameDefinitions.BOMB_SCREEN_SHAKE_INTENSITY;
				
				x = JMath.Random ( -intensity, intensity );
				y = JMath.Random ( -intensity, intensity );
				
			}
			
			game_display.main_container.PositionX = x;
			game_display.main_container.PositionY = y;
			
			ui_display.main_container.PositionX = x;
			ui_display.main_container.PositionY = y;
			
		}
		
		private void Side_Tile_Moved_Handler( object sender, SideTileMovedArgs args ) {
			
			tile_animator.Add_Tile ( args.tile, args.final_x, args.final_y, args.delay );
			
		}
		
		/// <summary>
		/// Subscribing on add and unsubscribing on remove keeps Tile_Touched attached only to tiles
		/// on the board.
		/// </summary>
		private void Side_Tile_Change_Handler ( object sender, SideTileChangeArgs args ) {
			
			if ( args.type == TileChangeType.ADDED ) {
				args.tile.touch_handler += new EventHandler<TouchEventArgs> ( Tile_Touched );
			}
			else if ( args.type == TileChangeType.REMOVED ) {
				args.tile.touch_handler -= Tile_Touched;
			}
			
		}
		
		private void Side_Vent_Change_Handler( object sender, EventArgs args ) {
			
			Check_Vent_Report();
			
		}
		
		/// <summary>
		/// Called by the timer or by Cleared. Any open selection is cancelled first, and
		/// Check_Report may still clear the round here. An uncleared round starts a new timer round
		/// and drops tiles. A cleared round either hands over to the tutorial or sets timer_on_anim
		/// and starts the text and score waits that Update continues.
		/// </summary>
		private void Handle_Round_Over ( object sender, SurgeTimerEventArgs args ) {
			
			Kill_Selection_List ( false, false );
			
			Check_Report();
			
			if ( !round_cleared ) {
				
				timer.New_Round();
				left_side.New_Round();
				right_side.New_Round();
				tile_dropper.Drop_Tiles ( 0, round_cleared );
				
				tutorial.Timer_Round();
				
			}
			else {
				
				left_side.Round_Over();
				right_side.Round_Over();
				
				if ( tutorial.Active ) {
					
					// Captured before tutorial.Round_Over runs.
					bool tut_done = tutorial.suppress_star_selector;
					tutorial.Round_Over();
					
					if ( tut_done ) {
						left_side.New_Round();
						right_side.New_Round();
					}
					else {
						star_selector.Begin_Selection();
						
						tutorial.Star_Selector_Active();
					}
					
				}
				else {
					
					timer_on_anim = true;
					
					if ( !message_emitter.text_busy ) {
						waiting_for_score = true;
						scorer.Unfreeze_Display();
					}
					
					else waiting_for_text = true;
					
				}
				
			}
			
			Check_Vent_Report();
			
			// Reset last, after both branches have read it.
			round_cleared = false;
			
		}
		
		/// <summary>
		/// Acts only between rounds. If the new tile types need explaining, the block tutorial is
		/// shown and Handle_Block_Tut_Done finishes the step; otherwise the next round starts now.
		/// </summary>
		private void Handle_Tiles_Dropped(object sender, EventArgs args) {
			
			if ( timer_on_anim ) {
				
				Dictionary<TileType, bool> report = Get_Type_Report();
				
				if ( block_tut.Need_To_Show ( report ) ) {
					block_tut.Show_Tutorials ( report );
					ui_display.main_container.Add_Child ( block_tut.container );
				}
				else {
					timer_on_anim = false;
					timer.New_Round();
					left_side.New_Round();
					right_side.New_Round();
				}
				
			}
		}
		
		/// <summary>
		/// Tests play_area with strict bounds, so a touch exactly on an edge counts as outside.
		/// </summary>
		private bool Is_In_Tile_Area ( Vector2 position ) {
			
			if ( position.X > play_area.X && position.X < play_area.X + play_area.Width )
			if ( position.Y > play_area.Y && position.Y < play_area.Y + play_area.Height )
			return true;
			
			return false;
			
		}
		
		private void Handle_HUD_Pause ( object sender, EventArgs e ) {
			
			Pause();
			
		}
		
		/// <summary>
		/// Announces the level-up with its bonus text, then passes the scorer's level to the timer,
		/// both sides, the dropper and the HUD.
		/// </summary>
		private void Handle_Level_Change ( object sender, EventArgs e ) {
			
			message_emitter.Emit_String ( "#EVENT_LEVEL_UP#", true, SoundDefinitions.ID_LEVEL_UP, true, null, "+" + GameDefinitions.LEVEL_BONUS.ToString() );
			
			timer.Set_Level( scorer.Current_Level );
			left_side.Set_Level ( scorer.Current_Level );
			right_side.Set_Level ( scorer.Current_Level );
			tile_dropper.Set_Level ( scorer.Current_Level );
			
			hud.Set_Level ( scorer.Current_Level );
			
		}
		
		/// <summary>
		/// A bomb dying outside a frenzy, with a real selection colour, selects every tile of that
		/// colour on both sides and destroys them as a bomb success with no increment and no combo
		/// message, then shakes the screen. A frenzy tile starts a frenzy of its colour unless the
		/// round is already cleared.
		/// </summary>
		private void Handle_Tile_Death ( object sender, TileDeathEventArgs e ) {
			
			if ( e.tile.type == TileType.BOMB && !in_frenzy ) {
				if ( e.tile.selection_colour_id < GameDefinitions.COLOUR_COUNT ) {
					Select_Colour_Tiles ( e.tile.selection_colour_id );
					Kill_Selection_List ( true, false, false, true );
					if ( !message_emitter.string_timing_out )
						message_emitter.Emit_String ( "#EVENT_BOMB#", false, true );
					shake_acc = GameDefinitions.BOMB_SCREEN_SHAKE_TIME;
				}
			}

			if ( e.tile.type == TileType.FRENZY ) {
				if ( !round_cleared && e.tile.selection_colour_id < GameDefinitions.COLOUR_COUNT ) {
					Frenzy_Start ( e.tile.selection_colour_id );
				}
			}
			
		}
		
		/// <summary>
		/// Sets the chosen star block and drops tiles as a cleared-round drop; Handle_Tiles_Dropped
		/// from the tile animator then ends the between-rounds pause.
		/// </summary>
		private void Handle_Star_Selection_Made ( object sender, EventArgs e ) {
			
			star_selector.End_Selection();
			
			tile_dropper.Set_Star_Block ( star_selector.selected_id );		
			tile_dropper.Drop_Tiles ( 0, true );		

		}
		
		/// <summary>
		/// Builds popup text from the #…# tokens. For example, a 9-tile combo at multiplier 3 gives
		/// "3 x #EVENT_CHAIN_7#", because the chain token is capped at 7. Combos need more than two
		/// tiles, and the extra sound plays only from seven tiles.
		/// </summary>
		private void Handle_Score_Event ( object sender, SurgeScoreEventArgs e ) {
			
			string str, type_msg, score_msg;
			switch ( e.type ) {
				
				case SurgeScoreEventType.MULTIPLIER :
					message_emitter.Emit_String ( "x" + e.multiplier, true, -1, false, null, "+" + ((int)e.points).ToString() );
				break;
				
				case SurgeScoreEventType.COMBO :
					
					if ( tutorial.Active && tutorial.suppress_combo_messages ) return;
					
					int count = e.tile_count;
					if ( count > 2 ) {
						
						int sound_id = count >= 7 ? SoundDefinitions.ID_CYBORGS : -1;
						
						str = e.multiplier > 1 ? e.multiplier.ToString() + " x " : "";
						
						str += "#EVENT_CHAIN_" + System.Math.Min ( count, 7 ) + "#";
						
						type_msg = e.pure_star ? "#CLEARED_STAR_PURE#" : null;
						score_msg = "+" + e.points.ToString();
						
						message_emitter.Emit_String ( str, true, sound_id, false, uint.MaxValue, type_msg, score_msg, true, e.colour, 8 );
					}
					
				break;
				
				case SurgeScoreEventType.SCORE :
				
					if ( tutorial.Active && tutorial.suppress_combo_messages ) return;
					
					// Plain score popups are skipped while other text is still showing.
					if ( !message_emitter.text_busy ) {
						str = "+" + ((int)e.points).ToString();
						message_emitter.Emit_String ( str, true, -1, false, uint.MaxValue, null, null, true, e.colour );
					}
					
				break;
				
				case SurgeScoreEventType.CLEARANCE :
				case SurgeScoreEventType.CLEARANCE_SPECIAL :
				case SurgeScoreEventType.CLEARANCE_MEGA :
				case SurgeScoreEventType.CLEARANCE_ULTRA :
				case SurgeScoreEventType.CLEARANCE_INSANE :
				
					if ( tutorial.Active && tutorial.suppress_clearance_messages ) return;
				
					str = e.multiplier > 1 ? e.multiplier.ToString() + " x " : "";
					type_msg = null;
					score_msg = null;
					// The base clearance token is added by its own test; the special tiers follow
					// as an else-if chain.
					if ( e.type == SurgeScoreEventType.CLEARANCE ) str += "#CLEARED#";
					if ( e.type == SurgeScoreEventType.CLEARANCE_SPECIAL ) str += "#CLEARED_SPECIAL#";
					else if ( e.type == SurgeScoreEventType.CLEARANCE_MEGA ) str += "#CLEARED_MEGA#";
					else if ( e.type == SurgeScoreEventType.CLEARANCE_ULTRA ) str += "#CLEARED_ULTRA#";
					else if ( e.type == SurgeScoreEventType.CLEARANCE_INSANE ) str += "#CLEARED_INSANE#";
					if ( e.pure_star ) type_msg = "#CLEARED_STAR_PURE#";
					else if ( e.star_mix ) type_msg = "#CLEARED_STAR#";
					score_msg = e.points > 0 ? "+" + e.points.ToString() : null;
					message_emitter.Emit_String ( str, true, SoundDefinitions.ID_CLEARANCE, true, uint.MaxValue, type_msg, score_msg, true, e.colour, 8 );
				break;
				
			}
			
		}
		
		/// <summary>
		/// Saves the tutorial as done and sets timer_on_anim so the next tile drop or
		/// block-tutorial finish starts a normal round; the scorer restarts without tutorial mode.
		/// </summary>
		private void Handle_Tutorial_Complete ( object sender, EventArgs e ) {
			GameDefinitions.DO_TUTORIAL = false;
			SaveManager.Save();
			
			timer_on_anim = true;
			
			hud.tutorial = false;
			scorer.tutorial = false;
			scorer.New_Game();
		}
		
		/// <summary>
		/// Starts the next round only if the game is still between rounds.
		/// </summary>
		private void Handle_Block_Tut_Done( object sender, EventArgs e ) {
			
			ui_display.main_container.Remove_Child ( block_tut.container );
			if ( timer_on_anim ) {
				timer_on_anim = false;
				timer.New_Round();
				left_side.New_Round();
				right_side.New_Round();
			}
			
		}
	
		
	}
	
}

using System;
namespace Surge{
	public class SurgeTutorialManager{
		/// <summary>
		/// True from New_Game (when the tutorial is enabled) until Cleared moves past the last
		/// stage; Update runs the per-stage timers only while it is set.
		/// </summary>
		bool _active;
		/// <summary>
		/// Exposed as Intercept_Report_Drop; Round_Over sets it true only for the chain, vent and
		/// timer stages.
		/// </summary>
		bool _intercept_report_drop;
		/// <summary>
		/// Holds one of the STAGE_ constants below; Cleared increments it, and a value above
		/// STAGE_STAR means the tutorial is finished.
		/// </summary>
		int tut_stage;
		float colour_stage_acc;
		/// <summary>
		/// Vent stage timer that does two jobs: it counts up until the gauges appear, then is reset
		/// to 2 and counts down before the gauge hint is marked as done.
		/// </summary>
		float vent_stage_acc;
		int vent_stage_ok_message_count;
		bool vent_stage_gauges_on;
		bool vent_stage_guage_message;
		bool vent_stage_drain_message;
		float vent_stage_drain_acc;
		int vent_stage_report;
		int vent_stage_status;
		/// <summary>
		/// vent_stage_drained and vent_stage_cleared can be set in either order (by Update and
		/// Colour_Report), and whichever comes second advances the stage.
		/// </summary>
		bool vent_stage_draining;
		bool vent_stage_drained;
		bool vent_stage_cleared;
		int bonus_stage_vent_report;
		bool bonus_stage_vents_opened;
		bool timer_stage_well_done;
		bool timer_stage_vents_opened;
		bool timer_stage_timer_on;
		bool timer_stage_screen_on;
		bool timer_stage_timer_dropped;
		/// <summary>
		/// Shared countdown and count-up timer for both the vent bonus stage and the timer stage;
		/// each stage's Round_Over branch resets it.
		/// </summary>
		float timer_stage_acc;
		bool star_stage_selector_on;
		float star_stage_acc;
		int star_stage_message;
		DisplayContainer container;
		SurgeTutorialMessageDisplay message_display;
		SurgeSideTileAnimator animator;
		SurgeSide left;
		SurgeSide right;
		TileDropper dropper;
		SurgeTimer timer;
		StarBlockSelector star_selector;
		ParticleEmitter emitter;
		QuadSimple touch_screen;
		MenuButton ok_button;
		const int STAGE_PAIR=0;
		const int STAGE_COLORS=1;
		const int STAGE_CHAIN=2;
		const int STAGE_FACE=3;
		const int STAGE_VENT=4;
		const int STAGE_VENT_BONUS=5;
		const int STAGE_TIMER=6;
		const int STAGE_STAR=7;
		public event EventHandler complete_handler;
		public bool Active{get{return _active;}}
		public bool Intercept_Report_Drop{get{return _intercept_report_drop;}}
		public bool suppress_clearance_messages{get;private set;}
		public bool suppress_combo_messages{get;private set;}
		public bool suppress_star_selector{get;private set;}
		/// <summary>
		/// Also true while the message display still holds a current or queued message, so the
		/// caller keeps calling Update until that message has faded.
		/// </summary>
		public bool need_update{get{return _active||message_display.got_message;}}
	/// <summary>
	/// Must run before New_Game or Update, because the message display, overlay and OK button are
	/// created here; Round_Over adds and removes the overlay and button from the container later.
	/// </summary>
	public void Init(DisplayContainer container,SurgeSide left_side,SurgeSide right_side,TileDropper tile_dropper,SurgeTimer timer,SurgeSideTileAnimator animator, StarBlockSelector star_selector,ParticleEmitter emitter){
		this.container=container;
		this.left=left_side;
		this.right=right_side;
		this.dropper=tile_dropper;
		this.timer=timer;
		this.animator=animator;
		this.star_selector=star_selector;
		this.emitter=emitter;
		container.touch_children_enabled=true;
		touch_screen=new QuadSimple();
		touch_screen.touch_enabled=true;
		touch_screen.Set_Colour(0x99000000);
		touch_screen.AlignH=QuadAlign.Centre;
		touch_screen.AlignV=QuadAlign.Bottom;
		touch_screen.PositionX=Definitions.Width*0.5f;
		touch_screen.SetWidth(Definitions.Width-55);
		touch_screen.SetHeight(Definitions.Height-15);
		
		ok_button=new MenuButton();
		ok_button.title="#OK#";
		ok_button.container.PositionX=Definitions.Width*0.5f;
		ok_button.container.PositionY=Definitions.Height*0.8f;
		// Taps on the OK button reach Handle_Ok_Tap, which only reacts during the vent stage.
		ok_button.tap_handler+=Handle_Ok_Tap;
		message_display=new SurgeTutorialMessageDisplay();
		message_display.Init(container);
		// The tutorial stays idle until New_Game checks GameDefinitions.DO_TUTORIAL.
		_active=false;
	}
	public void Update(){
		// The message display is updated in every state, so a final message can still fade after
		// the tutorial has gone inactive.
		message_display.Update();
		if(_active){
			if(tut_stage==STAGE_VENT){
				// Vent stage phase one: once more than one second of game time has passed, both
				// gauges are turned on at half of VENT_PRESSURE_MAX and their arrows are shown.
				if(!vent_stage_gauges_on){
					vent_stage_acc+=Time.game_delta;
					if(vent_stage_acc>1){
						left.Enable_Pressure();
						right.Enable_Pressure();
						left.pressure_gauge.pressure=GameDefinitions.VENT_PRESSURE_MAX*0.5f;
						right.pressure_gauge.pressure=GameDefinitions.VENT_PRESSURE_MAX*0.5f;
						left.Show_Pressure_Arrow(container);
						right.Show_Pressure_Arrow(container);
						vent_stage_gauges_on=true;
						// The counter is reused as a 2 second countdown for the next phase.
						vent_stage_acc=2;
					}
				}else if(vent_stage_gauges_on&&(!vent_stage_guage_message)&&vent_stage_status==0){
					vent_stage_acc-=Time.game_delta;
					if(vent_stage_acc<=0){
						vent_stage_guage_message=true;
					}
				}else if(vent_stage_guage_message&&vent_stage_drain_message){
					// The guard of greater than zero makes TUTORIAL_TEXT_9B appear exactly once,
					// on the frame the drain countdown crosses zero.
					if(vent_stage_drain_acc>0){
						vent_stage_drain_acc-=Time.game_delta;
						if(vent_stage_drain_acc<=0){
							Show_Message("#TUTORIAL_TEXT_9B#",GameDefinitions.TUT_MESSAGE_Y_UNIT_VENTS);
						}
					}
				}
				if(vent_stage_draining&&(!vent_stage_drained)){
					// Exact zero comparison: both gauges must be fully drained. If Colour_Report
					// has already seen the vent tiles cleared, the stage advances here; otherwise
					// Colour_Report advances it later.
					if(left.pressure_gauge.pressure==0&&right.pressure_gauge.pressure==0){
						vent_stage_drained=true;
						if(vent_stage_cleared){
							Cleared();
							Round_Over();
						}
					}
				}
			}else if(tut_stage==STAGE_VENT_BONUS){
				// Holds back the vent bonus instruction for TUT_MESSAGE_LIFE seconds after the
				// stage starts, while the well done text is on screen.
				if(timer_stage_well_done){
					timer_stage_acc-=Time.game_delta;
					if(timer_stage_acc<=0){
						timer_stage_well_done=false;
						Show_Message("#TUTORIAL_TEXT_10B#",GameDefinitions.TUT_MESSAGE_Y_UNIT_VENTS);
					}
				}
			}else if(tut_stage==STAGE_TIMER){
				// Timer stage: this count-up starts once Colour_Report opens the vents. After one
				// second the round timer starts with round_time 2 and its arrow is shown.
				if(timer_stage_vents_opened&&(!timer_stage_timer_on)){
					timer_stage_acc+=Time.game_delta;
					if(timer_stage_acc>1){
						timer.New_Round();
						timer.round_time=2;
						timer.Enabled=true;
						timer.Show_Arrow(container);
						timer_stage_timer_on=true;
						Show_Message("#TUTORIAL_TEXT_18#",GameDefinitions.TUT_MESSAGE_Y_UNIT_VENTS);
					}
				}else if(timer_stage_timer_on&&timer_stage_screen_on){
					timer_stage_acc-=Time.game_delta;
					if(timer_stage_acc<=0){
						timer_stage_screen_on=false;
						container.Remove_Child(touch_screen);
					}
				}
			}else if(tut_stage==STAGE_STAR){
				// Star stage, which waits for Star_Selector_Active. The first expiry of the 1.5 s
				// delay shows TUTORIAL_TEXT_17. The second expiry, TUT_MESSAGE_LIFE_STAR seconds
				// later, calls Cleared, which finishes the tutorial and unpauses the selector.
				if(star_stage_selector_on){
					star_stage_acc-=Time.game_delta;
					if(star_stage_acc<=0){
						if(star_stage_message==0){
							Show_Message("#TUTORIAL_TEXT_17#",GameDefinitions.TUT_MESSAGE_Y_UNIT_STAR);
						}else{
							Cleared();
							star_selector.paused=false;
						}
						star_stage_acc=GameDefinitions.TUT_MESSAGE_LIFE_STAR;
						star_stage_message++;
					}
				}
			}
		}else{
			// Inactive and nothing queued or showing, so the text field is taken off screen.
			if(!need_update){
				message_display.Hide();
			}
		}
	}
	/// <summary>
	/// Removes the overlay and OK button in case a previous game left them attached. When the
	/// tutorial is enabled, it locks vents and pressure, caps both gauges, disables the timer and
	/// builds stage 0 through Round_Over.
	/// </summary>
	public void New_Game(){
		tut_stage=0;
		_active=GameDefinitions.DO_TUTORIAL;
		container.Remove_Child(touch_screen);
		container.Remove_Child(ok_button.container);
		if(_active){
			left.Disable_Vents();
			right.Disable_Vents();
			left.Disable_Pressure();
			right.Disable_Pressure();
			left.pressure_gauge.capped=true;
			right.pressure_gauge.capped=true;
			timer.Enabled=false;
			timer.Tutorial=true;
			Round_Over();
		}else{
			message_display.Hide();
		}
	}
	/// <summary>
	/// Advances one stage; it does not set up the new stage's board, so callers such as the vent
	/// stage code call Round_Over afterwards.
	/// </summary>
	public void Cleared(){
		tut_stage++;
		if(tut_stage==STAGE_STAR){
			star_stage_selector_on=false;
			star_stage_message=0;
			star_stage_acc=1.5f;
		}
		// Past the star stage the normal game is restored: vents and pressure are re-enabled and
		// gauges uncapped. The closing message is given a lifetime so it fades by itself, and
		// complete_handler is raised with null event args.
		if(tut_stage>STAGE_STAR){
			left.Enable_Vents();
			right.Enable_Vents();
			left.Enable_Pressure();
			right.Enable_Pressure();
			Show_Message("#TUTORIAL_TEXT_19#",GameDefinitions.TUT_MESSAGE_Y_UNIT_STAR,GameDefinitions.TUT_MESSAGE_LIFE_STAR);
			_active=false;
			left.pressure_gauge.capped=false;
			right.pressure_gauge.capped=false;
			timer.Tutorial=false;
			if(complete_handler!=null)complete_handler(this,null);
		}
	}
	/// <summary>
	/// Sets up the board and flags for the current stage: scripted Drop_Tile calls, the intercept
	/// and suppress flags read by other code, and the stage's opening message.
	/// </summary>
	public void Round_Over(){
		if(tut_stage==STAGE_PAIR){
			dropper.Drop_Tile(0,2,1);
			dropper.Drop_Tile(1,2,1);
			_intercept_report_drop=false;
			suppress_clearance_messages=true;
			suppress_combo_messages=true;
			suppress_star_selector=true;
			Show_Message("#TUTORIAL_TEXT_1#");
		}else if(tut_stage==STAGE_COLORS){
			_intercept_report_drop=false;
			suppress_clearance_messages=true;
			suppress_combo_messages=true;
			suppress_star_selector=true;
			colour_stage_acc=GameDefinitions.TUT_MESSAGE_LIFE*1.3f;
			dropper.Drop_Tile(0,2,1);
			dropper.Drop_Tile(0,2,2);
			dropper.Drop_Tile(1,2,2);
			dropper.Drop_Tile(1,2,1);
			Show_Message("#TUTORIAL_TEXT_1B#");
		}else if(tut_stage==STAGE_CHAIN){
			dropper.Drop_Tile(0,2,3);
			dropper.Drop_Tile(0,2,3);
			dropper.Drop_Tile(1,2,3);
			_intercept_report_drop=true;
			suppress_clearance_messages=true;
			suppress_combo_messages=true;
			suppress_star_selector=true;
			Show_Message("#TUTORIAL_TEXT_2#");
		}else if(tut_stage==STAGE_FACE){
			dropper.Drop_Tile(0,0,2);
			dropper.Drop_Tile(0,0,2);
			dropper.Drop_Tile(0,0,2);
			dropper.Drop_Tile(0,1,2);
			dropper.Drop_Tile(0,1,2);
			dropper.Drop_Tile(0,2,2);
			dropper.Drop_Tile(1,0,2);
			dropper.Drop_Tile(1,0,2);
			dropper.Drop_Tile(1,0,2);
			dropper.Drop_Tile(1,1,2);
			dropper.Drop_Tile(1,1,2);
			dropper.Drop_Tile(1,2,2);
			_intercept_report_drop=false;
			suppress_clearance_messages=true;
			suppress_combo_messages=true;
			suppress_star_selector=true;
			// The second Show_Message call queues TUTORIAL_TEXT_4 and starts fading WELL_DONE at
			// once, so WELL_DONE is only briefly visible.
			Show_Message("#WELL_DONE#");
			Show_Message("#TUTORIAL_TEXT_4#");
		}else if(tut_stage==STAGE_VENT){
			// Resets every vent stage field, because Update and the report handlers test them on
			// every frame and would otherwise carry state from an earlier game.
			left.Enable_Vents();
			right.Enable_Vents();
			left.Show_Vent_Arrows(container,1);
			right.Show_Vent_Arrows(container,1);
			vent_stage_ok_message_count=0;
			vent_stage_report=0;
			vent_stage_status=0;
			vent_stage_acc=0;
			vent_stage_gauges_on=false;
			vent_stage_guage_message=false;
			vent_stage_drain_message=false;
			vent_stage_draining=false;
			vent_stage_drained=false;
			vent_stage_cleared=false;
			dropper.Drop_Tile(0,0,4);
			dropper.Drop_Tile(0,0,4);
			dropper.Drop_Tile(0,0,4);
			dropper.Drop_Tile(0,0,4);
			dropper.Drop_Tile(0,0,4);
			dropper.Drop_Tile(0,0,4);
			
			dropper.Drop_Tile(1,0,4);
			dropper.Drop_Tile(1,0,4);
			dropper.Drop_Tile(1,0,4);
			dropper.Drop_Tile(1,0,4);
			dropper.Drop_Tile(1,0,4);
			dropper.Drop_Tile(1,0,4);
			_intercept_report_drop=true;
			suppress_clearance_messages=true;
			suppress_combo_messages=true;
			suppress_star_selector=true;
			// The overlay and OK button stay up until the second OK tap in Handle_Ok_Tap removes
			// them.
			container.Add_Child(touch_screen);
			container.Add_Child(ok_button.container);
			Show_Message("#TUTORIAL_TEXT_6#",GameDefinitions.TUT_MESSAGE_Y_UNIT_VENTS);
		}else if(tut_stage==STAGE_VENT_BONUS){
			_intercept_report_drop=false;
			suppress_clearance_messages=true;
			suppress_combo_messages=true;
			suppress_star_selector=true;
			// Closes the vents, zeroes the gauges and hides the pressure arrows, leaving only the
			// vent arrows as the hint.
			left.Close_Vents();
			right.Close_Vents();
			timer_stage_well_done=true;
			timer_stage_acc=GameDefinitions.TUT_MESSAGE_LIFE;
			left.Show_Vent_Arrows(container,1);
			right.Show_Vent_Arrows(container,1);
			left.pressure_gauge.pressure=0;
			right.pressure_gauge.pressure=0;
			left.Hide_Pressure_Arrow();
			right.Hide_Pressure_Arrow();
			bonus_stage_vent_report=0;
			bonus_stage_vents_opened=false;
			dropper.Drop_Tile(0,0,0);
			dropper.Drop_Tile(0,0,1);
			dropper.Drop_Tile(0,0,0);
			dropper.Drop_Tile(0,0,1);
			dropper.Drop_Tile(0,1,0);
			dropper.Drop_Tile(0,1,0);
			dropper.Drop_Tile(0,1,1);
			dropper.Drop_Tile(0,2,1);
			dropper.Drop_Tile(0,2,0);
			dropper.Drop_Tile(0,3,1);
			dropper.Drop_Tile(1,0,0);
			dropper.Drop_Tile(1,0,1);
			dropper.Drop_Tile(1,0,0);
			dropper.Drop_Tile(1,0,1);
			dropper.Drop_Tile(1,1,0);
			dropper.Drop_Tile(1,1,0);
			dropper.Drop_Tile(1,1,1);
			dropper.Drop_Tile(1,2,1);
			dropper.Drop_Tile(1,2,0);
			dropper.Drop_Tile(1,3,1);
			// Blocks stay disabled until Vent_Report sees both vents report at least 2.
			left.Disable_Blocks();
			right.Disable_Blocks();
			// An empty message with a lifetime clears the previous text, while WELL_DONE is
			// emitted as particles instead.
			Show_Message("",GameDefinitions.TUT_MESSAGE_Y_UNIT_VENTS,GameDefinitions.TUT_MESSAGE_LIFE);
			emitter.Emit_String("#WELL_DONE#",true,true);
		}else if(tut_stage==STAGE_TIMER){
			left.Close_Vents();
			right.Close_Vents();
			left.Enable_Pressure();
			right.Enable_Pressure();
			left.pressure_gauge.pressure=0;
			right.pressure_gauge.pressure=0;
			left.Hide_Vent_Arrows();
			right.Hide_Vent_Arrows();
			// Unlike the earlier stages, the board comes from the dropper's own level 0 instead of
			// scripted Drop_Tile calls, and clearance messages and the star selector are allowed
			// again.
			dropper.Set_Level(0);
			dropper.Drop_Tiles(0,false);
			animator.Start_Animating();
			timer_stage_acc=0;
			timer_stage_vents_opened=false;
			timer_stage_timer_on=false;
			timer_stage_timer_dropped=false;
			timer_stage_screen_on=false;
			_intercept_report_drop=true;
			suppress_clearance_messages=false;
			suppress_combo_messages=true;
			suppress_star_selector=false;
			Show_Message("",GameDefinitions.TUT_MESSAGE_Y_UNIT_VENTS,GameDefinitions.TUT_MESSAGE_LIFE*3);
		}else if(tut_stage==STAGE_STAR){
			// Only the star stage fields and the flags are reset here; the stage moves on when
			// Star_Selector_Active is called.
			container.Remove_Child(touch_screen);
			timer.Enabled=false;
			_intercept_report_drop=false;
			suppress_clearance_messages=false;
			suppress_combo_messages=false;
			suppress_star_selector=false;
			star_stage_selector_on=false;
			star_stage_message=0;
			star_stage_acc=1.5f;
		}
	}
	/// <summary>
	/// Only the first call in the timer stage has an effect; the timer_stage_timer_dropped flag
	/// ignores later rounds.
	/// </summary>
	public void Timer_Round(){
		if(tut_stage==STAGE_TIMER){
			if(!timer_stage_timer_dropped){
				timer_stage_timer_dropped=true;
				timer.Set_Level(0);
				dropper.Set_Level(0);
				left.Turn_On_Vent_Timeout();
				right.Turn_On_Vent_Timeout();
				if(animator.Anim_Count>0&&(!animator.Is_Animating))animator.Start_Animating();
				timer.Hide_Arrow();
				timer_stage_screen_on=true;
				// Starts the countdown that Update uses to remove the touch overlay, at 20% of
				// TUT_MESSAGE_LIFE.
				timer_stage_acc=GameDefinitions.TUT_MESSAGE_LIFE*0.2f;
				Show_Message("",GameDefinitions.TUT_MESSAGE_Y_UNIT_VENTS,GameDefinitions.TUT_MESSAGE_LIFE*2);
			}
		}
	}
	public void Tiles_Destroyed(int count){
	}
	/// <summary>
	/// Returns false in the cases below and true otherwise. The return value is the only result
	/// given back to the caller.
	/// </summary>
	public bool Colour_Report(int[] report){
		if(tut_stage==STAGE_CHAIN){
			if(report[3]!=0){
				dropper.Drop_Columns();
				// Refills the chain column so that it holds three tiles: report[3] of 1 drops 2
				// more tiles, and 3 drops none.
				for(int i=3-report[3];i>0;i--){
					dropper.Drop_Tile(0,2,3);
				}
				Show_Message("#TUTORIAL_TEXT_3#");
			}
		}else if(tut_stage==STAGE_VENT){
			// One vent tile left gets a replacement dropped in; none left marks the stage as
			// cleared, and it advances only if the gauges have already drained.
			if(report[4]==1){
				dropper.Drop_Columns();
				dropper.Drop_Tile(0,2,4);
			}else if(report[4]==0){
				vent_stage_cleared=true;
				if(vent_stage_drained){
					Cleared();
					Round_Over();
				}
				return false;
			}
		}else if(tut_stage==STAGE_VENT_BONUS){
			// Until both vents have been opened, a cleared index 0 colour is given two new tiles,
			// so the player cannot finish before using the vents.
			if(report[0]==0&&(!bonus_stage_vents_opened)){
				dropper.Drop_Tile(0,2,0);
				dropper.Drop_Tile(0,2,0);
				return false;
			}
		}else if(tut_stage==STAGE_TIMER){
			dropper.Drop_Tiles(report);
			if(animator.Anim_Count>0&&(!animator.Is_Animating))animator.Start_Animating();
			// Sums every entry of report. For example, {3,2,1,0,0} gives 6, which is below 8, so
			// the vents are opened and kept open.
			int total=0;
			for(int i=0;i<report.Length;i++){
				total+=report[i];
			}
			bool had_none=total==0;
			if(!timer_stage_vents_opened){
				if(total<8){
					left.Keep_Vents_Open();
					right.Keep_Vents_Open();
					timer_stage_acc=0;
					timer_stage_vents_opened=true;
					// The overlay is inserted at index 0 of the container instead of being
					// appended with Add_Child.
					container.Add_Child_At(touch_screen,0);
				}
			}
			if(!timer_stage_timer_dropped){
				// Before the first timer round, an empty board is refilled from level 0 and false
				// is returned.
				if(had_none){
					dropper.Set_Level(0);
					dropper.Drop_Tiles(0,false);
					if(animator.Anim_Count>0&&(!animator.Is_Animating))animator.Start_Animating();
					return false;
				}
			}
		}
		return true;
	}
	public void Vent_Status(int[] status){
		if(tut_stage==STAGE_VENT){
			// Runs only until the first nonzero status: the stored maximum becomes nonzero and
			// stops later checks, which also ends phase two of Update.
			if(vent_stage_status==0&&vent_stage_gauges_on){
				int max_status=0;
				for(int i=0;i<status.Length;i++){
					max_status=Math.Max(status[i],max_status);
				}
				if(max_status>0){
					Show_Message("#TUTORIAL_TEXT_6B#",GameDefinitions.TUT_MESSAGE_Y_UNIT_VENTS);
					vent_stage_guage_message=true;
				}
				vent_stage_status=max_status;
			}
		}
	}
	public void Vent_Report(int[] report){
		if(tut_stage==STAGE_VENT){
			// Same one-shot pattern as Vent_Status, keyed on vent_stage_report. The first nonzero
			// report shows TUTORIAL_TEXT_9 and starts the drain countdown and the drained check in
			// Update.
			if(vent_stage_report==0&&vent_stage_gauges_on){
				int max_report=0;
				for(int i=0;i<report.Length;i++){
					max_report=Math.Max(report[i],max_report);
				}
				if(max_report>0){
					Show_Message("#TUTORIAL_TEXT_9#",GameDefinitions.TUT_MESSAGE_Y_UNIT_VENTS);
					vent_stage_drain_message=true;
					vent_stage_drain_acc=GameDefinitions.TUT_MESSAGE_LIFE_STAR*1.5f;
					vent_stage_draining=true;
				}
				vent_stage_report=max_report;
			}
		}else if(tut_stage==STAGE_VENT_BONUS){
			// Reads only indexes 0 and 1. vent_total is the smaller of the two, capped at 2;
			// tile_total is the larger, floored at 0. For example, {1,3} gives vent_total 1 and
			// tile_total 3.
			int vent_total=2;
			int tile_total=0;
			vent_total=Math.Min(vent_total,report[0]);
			vent_total=Math.Min(vent_total,report[1]);
			tile_total=Math.Max(tile_total,report[0]);
			tile_total=Math.Max(tile_total,report[1]);
			if(tile_total==0){
				// Messages appear only after the well done period; they are shown only when
				// timer_stage_acc is strictly negative.
				if(timer_stage_acc<=0||(!timer_stage_well_done)){
					timer_stage_well_done=false;
					if(timer_stage_acc<0)Show_Message("#TUTORIAL_TEXT_10B#",GameDefinitions.TUT_MESSAGE_Y_UNIT_VENTS);
				}
			}else if(tile_total>0){
				if(timer_stage_acc<=0||(!timer_stage_well_done)){
					timer_stage_well_done=false;
					if(timer_stage_acc<0)Show_Message("#TUTORIAL_TEXT_11#",GameDefinitions.TUT_MESSAGE_Y_UNIT_VENTS);
				}
			}
			// Both entries reaching 2 or more unlocks the blocks and hides the vent arrows, once
			// per stage.
			if(vent_total==2&&(!bonus_stage_vents_opened)){
				bonus_stage_vents_opened=true;
				left.Enable_Blocks();
				right.Enable_Blocks();
				left.Hide_Vent_Arrows();
				right.Hide_Vent_Arrows();
			}
			bonus_stage_vent_report=vent_total;
		}
	}
	/// <summary>
	/// Only acts in the star stage. It pauses the selector and starts the countdown that Update
	/// runs, and the selector is unpaused on the final Cleared.
	/// </summary>
	public void Star_Selector_Active(){
		if(tut_stage==STAGE_STAR){
			star_selector.paused=true;
			star_stage_selector_on=true;
			left.Disable_Vents();
			right.Disable_Vents();
			left.Enable_Vents();
			right.Enable_Vents();
			Show_Message("#TUTORIAL_TEXT_15#",GameDefinitions.TUT_MESSAGE_Y_UNIT_STAR,GameDefinitions.TUT_MESSAGE_LIFE_STAR);
		}
	}
	void Show_Message(string message){
		Show_Message(message,GameDefinitions.TUT_MESSAGE_Y_UNIT);
	}
	/// <summary>
	/// Without a lifetime the message stays until another message replaces it.
	/// </summary>
	void Show_Message(string message,float unit_y){
		Show_Message(message,unit_y,false,0);
	}
	/// <summary>
	/// Passing a lifetime makes the message fade out by itself after life seconds.
	/// </summary>
	void Show_Message(string message,float unit_y,float life){
		Show_Message(message,unit_y,true,life);
	}
	void Show_Message(string message,float unit_y,bool disappear,float life_time){
		Console.WriteLine("show message : {0}",message);
		message_display.Show_Message(message,unit_y,disappear,life_time);
	}
	/// <summary>
	/// First tap in the vent stage shows TUTORIAL_TEXT_6A. Every later tap blanks the message and
	/// removes the button and overlay; removing them again on later taps is repeated for every tap.
	/// </summary>
	void Handle_Ok_Tap(object sender,TouchEventArgs e){
		if(tut_stage==STAGE_VENT){
			vent_stage_ok_message_count++;
			if(vent_stage_ok_message_count==1){
				Show_Message("#TUTORIAL_TEXT_6A#");
			}else{
				Show_Message("");
				container.Remove_Child(ok_button.container);
				container.Remove_Child(touch_screen);
			}
		}
	}
	}
public class SurgeTutorialMessageInfo{
	public string message;
	public float unit_y;
	public bool die;
	public float die_time;
}
/// <summary>
/// Shows one message at a time with one queued slot. A new message while one is current becomes the
/// waiting message and starts a fade of fade_time seconds. A further call before that fade ends
/// replaces the waiting message.
/// </summary>
public class SurgeTutorialMessageDisplay{
	DisplayContainer container;
	SurgeTutorialMessageInfo waiting_info;
	SurgeTutorialMessageInfo current_info;
	bool fading;
	float fade_time=0.1f;
	float fade_acc;
	float message_acc;
	FontPlotter message_field;
	public SurgeTutorialMessageDisplay(){
	}
	public void Init(DisplayContainer container){
		this.container=container;
		message_field=new FontPlotter();
		message_field.font_id=8;
		message_field.align=QuadAlign.Centre;
		message_field.Set_Multiline(true);
		// The field is drawn at 0.4 scale, so dividing by 0.4 makes the wrapped width on screen
		// equal to 75% of the display width.
		message_field.Set_Width(Definitions.Width*0.75f/0.4f);
		message_field.PositionX=Definitions.Width*0.5f;
		message_field.ScaleX=message_field.ScaleY=0.4f;
	}
	public bool got_message{get{return current_info!=null||waiting_info!=null;}}
	public void Show(){
		container.Add_Child(message_field);
	}
	public void Hide(){
		container.Remove_Child(message_field);
	}
	public void Update(){
		// When the fade ends, the current message is dropped and the waiting one, if any, is shown
		// through Show_Message, which then finds no current message.
		if(fading){
			fade_acc+=Time.game_delta;
			message_field.Alpha=JMath.Map(fade_acc,0,fade_time,1,0);
			if(fade_acc>=fade_time){
				fading=false;
				current_info=null;
				if(waiting_info!=null){
					Show_Message(waiting_info.message,waiting_info.unit_y,waiting_info.die,waiting_info.die_time);
					waiting_info=null;
				}
			}
		}else if(current_info!=null){
			// Fades in over the first fade_time seconds of a message, then holds full alpha.
			message_acc+=Time.game_delta;
			if(message_acc<fade_time){
				message_field.Alpha=JMath.Map(message_acc,0,fade_time,0,1);
			}else{
				message_field.Alpha=1;
			}
			// Messages without die never trigger this; they leave only when a newer message
			// replaces them.
			if(current_info.die&&message_acc>current_info.die_time){
				fading=true;
				fade_acc=0;
			}
		}
	}
	/// <summary>
	/// With a current message, the new text only becomes the waiting message; the text field is
	/// changed only when the field is free.
	/// </summary>
	public void Show_Message(string message,float unit_y,bool disappear,float life_time){
		if(current_info!=null){
			waiting_info=new SurgeTutorialMessageInfo();
			waiting_info.die=disappear;
			waiting_info.unit_y=unit_y;
			waiting_info.die_time=life_time;
			waiting_info.message=message;
			fade_acc=0;
			fading=true;
		}else{
			current_info=new SurgeTutorialMessageInfo();
			current_info.message=message;
			current_info.unit_y=unit_y;
			current_info.die=disappear;
			current_info.die_time=life_time;
			message_field.PositionY=Definitions.Height*unit_y;
			message_field.Set_String(message);
			message_acc=0;
			message_field.Alpha=0;
			// Add_Child is called for every new message that is shown.
			container.Add_Child(message_field);
		}
	}
	}
	/// <summary>
	/// A bouncing arrow: the public display container holds the arrow texture, and the setters move
	/// and rotate the whole container.
	/// </summary>
	public class SurgeTutorialArrow{
		float time_acc;
		public float bounce_time=0.5f;
		public DisplayContainer display;
		QuadTexture quad;
		public float position_x{
			set{
				display.PositionX=value;
			}
		}
		public float position_y{
			set{
				display.PositionY=value;
			}
		}
		public float angle{
			set{
				display.Rotation=value;
			}
		}
		public SurgeTutorialArrow(){
			quad=new QuadTexture();
			quad.AlignV=QuadAlign.Top;
			quad.AlignH=QuadAlign.Centre;
			quad.Texture=TextureDefinitions.ID_TUT_ARROW;
			display=new DisplayContainer();
			display.Add_Child(quad);
		}
		public void Set_Arrow(int frame){
			quad.frame=frame;
		}
		public void Update(){
			time_acc+=Time.game_delta;
			// Wraps time_acc so each bounce lasts bounce_time seconds.
			if(time_acc>bounce_time)time_acc-=bounce_time;
			// Sine over an angle range of 0 to PI is never negative. The quad therefore moves
			// between 0 and 10 units in PositionY, reaching the top at mid-bounce and returning to
			// 0 at each end.
			float angle=JMath.Map(time_acc,0,bounce_time,0,Sce.PlayStation.Core.FMath.PI);
			float offset=Sce.PlayStation.Core.FMath.Sin(angle);
			quad.PositionY=offset*10;
		}
	}
}

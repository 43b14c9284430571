/*
 * Runs the in-game heads-up display. Init builds the pause button with an enlarged hit area, the
 * score, target, end-round and level fields, and the pressure warning text. After that, Update
 * must be called every frame. Each frame it advances the score displays and reads both sides'
 * gauge pressure and rate. It shows vent arrows for any side that is high and still rising, and at
 * an interval it plays a panned alarm and fades the warning text in and out. Pause taps are
 * forwarded through pause_handler.
 */
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;

namespace Surge
{
	public class SurgeGameHUD
	{
		/// <summary>
		/// Raised with the HUD as sender and the original touch arguments. With no subscribers, the
		/// tap does nothing.
		/// </summary>
		public event EventHandler<EventArgs> pause_handler;
		
		/// <summary>
		/// When true, Update_Pressures leaves the vent arrows alone, but the alarm sound and the
		/// warning text still run.
		/// </summary>
		public bool tutorial;

		DisplayContainer container;
		SurgeGamePauseButton pause_button;
		QuadTexture pause_holder;
		
		FontPlotter score_label;
		public SurgeScoreDisplay score_display;
		
		FontPlotter target_label;
		public SurgeScoreDisplay target_display;

		public SurgeEndRoundScoreDisplay end_round_display;
		
		FontPlotter level_label;
		FontPlotter level_field;

		// pressure field display variables
	    float pressure_field_flash_acc = 0f;
	    /// <summary>
	    /// The warning text lasts 85% of the alarm interval. Because the alarm timer restarts from
	    /// zero, each flash ends before the next alarm can restart it.
	    /// </summary>
	    float pressure_field_flash_time = GameDefinitions.PRESSURE_WARNING_SOUND_INTERVAL * 0.85f;
	    /// <summary>
	    /// Fade-in and fade-out lengths at the start and end of each warning flash, in the same
	    /// time units as Time.game_delta.
	    /// </summary>
	    float press_field_fade_in = 0.1f;
		float press_field_fade_out = 0.4f;
		
		/// <summary>
		/// Vertical position for the top-row labels and score displays. Init reads it, so it must
		/// be set before Init to take effect.
		/// </summary>
		public float py = 0f;

	    bool pressure_field_flash = false;
	    FontPlotter pressure_field_top;
	    FontPlotter pressure_field_bottom;

		// warning flash display variables
	    float warning_time_acc = 0f;
	    QuadColour warning_flash;

	    /// <summary>
	    /// The average of both sides' gauge pressure, stored on each Update_Pressures call.
	    /// </summary>
	    float pressure_unit;

	    // pressure alarm noise control
		// >  >  >  >  >  >  >  >  >  >  >  >  >  >  >  >  >

	    float pressure_sound_acc;

	    /// <summary>
	    /// Both sides must be given through Init before Update runs, because Update_Pressures reads
	    /// them every frame.
	    /// </summary>
	    SurgeSide left;
	    SurgeSide right;

		public SurgeGameHUD()
		{
		}

		/// <summary>
		/// Attaches the pause parts, score, target and level labels to container straight away. The
		/// pressure warning fields are attached only while a flash is running.
		/// </summary>
		public void Init(DisplayContainer container, SurgeSide left_side, SurgeSide right_side)
		{
			this.container = container;
			
			left = left_side;
			right = right_side;
			
			// Pause button
			// > > > > > > > > > > > > > > > >
			
			pause_button = new SurgeGamePauseButton();
			pause_button.Button_Texture = TextureDefinitions.ID_BUTTON_PAUSE;
			pause_button.container.PositionX = Definitions.Width * 0.59f;
			pause_button.container.PositionY = 30;
			
			pause_holder = new QuadTexture();
			pause_holder.AlignV = QuadAlign.Top;
			pause_holder.Texture = TextureDefinitions.ID_GAME_PAUSE_HOLDER;
			pause_holder.PositionX = Definitions.Width * 0.5f;
			pause_holder.blend_enabled = true;
			
			// add a larger hit area to the pause button
			QuadSimple hit_box = new QuadSimple();
			hit_box.Visible = false;
			
			hit_box.AlignV = pause_holder.AlignV;
			hit_box.PositionX = pause_holder.PositionX;
			
			// The invisible hit box is half as wide as the holder frame and 25 units taller. It is
			// top-aligned at the holder's x, giving the pause button a bigger touch target.
			hit_box.SetWidth(TextureManager.Instance.Get_Texture_Info(pause_holder.Texture).frame_width * 0.5f);
			hit_box.SetHeight(TextureManager.Instance.Get_Texture_Info(pause_holder.Texture).frame_height + 25);
			
			pause_button.Set_Larger_Hit(hit_box);
			
			container.Add_Child(pause_holder);
			container.Add_Child(hit_box);
			container.Add_Child(pause_button.container);

			// Create the score field
			// > > > > > > > > > > > > > > > >
			
			score_label = new FontPlotter();
			score_label.font_id = 0;
			score_label.Set_String("#SCORE#");
			score_label.PositionX = Definitions.Width * 0.027f;
			score_label.PositionY = py;
			
			score_display = new SurgeScoreDisplay();
			score_display.Init(container);
			score_display.Set_Position(Definitions.Width * 0.32f, py);

			// Create the score to beat field
			// > > > > > > > > > > > > > > > >

			target_label = new FontPlotter();
			target_label.font_id = 0;
			target_label.Set_String("#TO_BEAT#");
			target_label.PositionX = Definitions.Width * 0.68f;
			target_label.PositionY = py;
			
			target_display = new SurgeScoreDisplay();
			target_display.Init(container);
            target_display.Set_Position(Definitions.Width * 0.973f, py);
			
			// Create the score add fields at each end
			// > > > > > > > > > > > > > > > >
			end_round_display = new SurgeEndRoundScoreDisplay();
			end_round_display.Init(container);
            end_round_display.Set_Position(Definitions.Width * 0.5f, Definitions.Height * 0.894f);
			
			// Create the level label div
			// > > > > > > > > > > > > > > > >
			
			level_label = new FontPlotter();
			level_label.PositionX = Definitions.Width * 0.4f;
			level_label.font_id = 0;
			level_label.Set_String("#LEVEL#: ");
			level_label.PositionY = py;
			
			level_field = new FontPlotter();
			level_field.font_id = 1;
			level_field.Set_String("01");
			level_field.PositionY = py;

			// Create the pressure warning flash
			// > > > > > > > > > > > > > > > >

			warning_flash = new QuadColour();
			warning_flash.AlignV = QuadAlign.Top;
			warning_flash.PositionX = Definitions.Width * 0.5f;
			warning_flash.PositionY = 0f;
			warning_flash.SetWidth(Definitions.Width);
			warning_flash.SetHeight(30f);
			
			warning_flash.SetVertexColour(0, 0x00FF0000);
			warning_flash.SetVertexColour(1, 0x00FF0000);
			warning_flash.SetVertexColour(2, 0x88FF0000);
			warning_flash.SetVertexColour(3, 0x88FF0000);
			
			warning_flash.Render_Flags = RenderControl.RENDER_FLAG_OFF_SCREEN;
			
			// Create the pressure warning field
			// > > > > > > > > > > > > > > > >
			
			pressure_field_top = new FontPlotter();
			pressure_field_top.align = QuadAlign.Left;
			pressure_field_top.PositionX = Definitions.Width * 0.5f;
			pressure_field_top.PositionY = Definitions.Height * 0.145f;
			pressure_field_top.Set_Colour(0xFFFF2213);
			pressure_field_top.font_id = 6;
			pressure_field_top.Set_String("#PRESSURE_WARNING#");
			
			pressure_field_bottom = new FontPlotter();
			pressure_field_bottom.align = QuadAlign.Left;
			pressure_field_bottom.PositionX = Definitions.Width * 0.5f;
			pressure_field_bottom.PositionY = Definitions.Height * 0.86f;
			pressure_field_bottom.Set_Colour(0xFFFF2213);
			pressure_field_bottom.font_id = 6;
			pressure_field_bottom.Set_String("#PRESSURE_WARNING#");
			
			pressure_field_top.ScaleX = pressure_field_top.ScaleY = pressure_field_bottom.ScaleY = pressure_field_bottom.ScaleX = 0.85f;
			
			// Event handler
			// > > > > > > > > > > > > > > > >

			pause_button.tap_handler += this.Handle_Pause_Tap;

			// sounds
			// > > > > > > > > > > > > > > > >
			
			pressure_sound_acc = 0f;
			
			// finish adding
			// > > > > > > > > > > > > > > > >

			container.Add_Child(score_label);
			container.Add_Child(target_label);

			container.Add_Child(level_label);
			container.Add_Child(level_field);
		}

		/// <summary>
		/// Called once per frame. It updates the three score displays, then checks pressures, then
		/// advances the flash timers, all using Time.game_delta.
		/// </summary>
		public void Update()
		{
			score_display.Update();
			target_display.Update();
			end_round_display.Update();

			// update the pressure
			Update_Pressures();
			
			// run the pressure warning flash timer if required
		    if (warning_time_acc > 0f)
		    {
		        warning_time_acc -= Time.game_delta;
		        if (warning_time_acc <= 0f)
		        {
		            // stop the flash
		            container.Remove_Child(warning_flash);
		        }
		    }
		    
		    // run the pressure warning field if required
		    if (pressure_field_flash)
		    {
		        pressure_field_flash_acc += Time.game_delta;
		        // Once the elapsed time reaches the flash length, both warning fields are detached
		        // and the flag is cleared. Until then, their alpha follows the fade curve.
		        if (pressure_field_flash_acc >= pressure_field_flash_time)
		        {
		            container.Remove_Child(pressure_field_top);
		            container.Remove_Child(pressure_field_bottom);
		            pressure_field_flash = false;
		        }
		        else
		        {
		            float alpha = 1f;
		            if (pressure_field_flash_acc < press_field_fade_in)
		            {
		            	// Fade-in maps 0 to 0.1 onto alpha 0 to 1, so at 0.05 the text is at half
		            	// alpha. Between the two fades, alpha stays at 1.
		            	alpha = JMath.Map(pressure_field_flash_acc, 0f, press_field_fade_in, 0f, 1f);
		            }
		            else if (pressure_field_flash_acc > pressure_field_flash_time - press_field_fade_out)
		            {
		                // Fade-out maps the last 0.4 before the flash length onto alpha 1 to 0.
		                // Alpha is 0.5 at 0.2 before the end.
		                alpha = JMath.Map(pressure_field_flash_acc, pressure_field_flash_time - press_field_fade_out, pressure_field_flash_time, 1f, 0f);
		            }
		            
		            pressure_field_top.Alpha = alpha;
		            pressure_field_bottom.Alpha = alpha;
		        }
		    }
		}

		/// <summary>
		/// The level is shown one-based, so level 0 prints 1. On each call the field is placed
		/// right after the label's measured width.
		/// </summary>
		public void Set_Level(int level)
		{
			level_field.PositionX = level_label.PositionX + level_label.Get_Width();
			level_field.Set_String((level + 1).ToString());
		}
		
		public void Update_Pressures()
		{
		    float left_pres = left.Get_Gauge_Pressure_Unit();
		    float right_pres = right.Get_Gauge_Pressure_Unit();
		    
		    float left_pres_rate = left.Get_Gauge_Pressure_Rate();
		    float right_pres_rate = right.Get_Gauge_Pressure_Rate();
		    
		    // For example, left 0.6 and right 0.8 average to 0.7. That maps to 70 and gives the
		    // text "70%".
		    float combined_pres = (left_pres + right_pres) * 0.5f;
		    int mapped_pres = (int)FMath.Round(JMath.Map(combined_pres, 0f, 1f, 0f, 100f));
		    
		    string pressure_text = mapped_pres.ToString() + "%";
		    
		    pressure_unit = combined_pres;
		    
		    float warn_pres = 0f;
		    float react_pan = 0f;
		    
		    bool left_warn = false;
		    bool right_warn = false;
		    
		    // find warnings (for sound and for target arrows)
		    if (left_pres > GameDefinitions.PRESSURE_WARNING_SOUND_START_UNIT && left_pres_rate > 0f)
		    {
		    	// A side warns only when it is above the start threshold and its pressure is still
		    	// rising. With one side warning, the alarm pans to -0.8 or 0.8. With both, the
		    	// pans cancel to 0 and warn_pres holds the right side's value, because that check
		    	// runs second.
		    	react_pan -= 0.8f; // that is to the left
		    	warn_pres = left_pres;
		    	left_warn = true;
		    }
		    
		    if (right_pres > GameDefinitions.PRESSURE_WARNING_SOUND_START_UNIT && right_pres_rate > 0f)
		    {
		    	react_pan += 0.8f; // that is to the right
		    	warn_pres = right_pres;
		    	right_warn = true;
		    }
		    
		    // don't show in the tutorial
		    if (!tutorial)
		    {
			    // show the arrows
			    if (left_warn) left.Show_Vent_Arrows(container, GameDefinitions.VENT_WARNING_ARROW_SCALE); else left.Hide_Vent_Arrows();
			    // Outside the tutorial, arrows are shown for each warning side and hidden for the
			    // other, on every frame.
			    if (right_warn) right.Show_Vent_Arrows(container, GameDefinitions.VENT_WARNING_ARROW_SCALE); else right.Hide_Vent_Arrows();
		    }
		    
		    // find warnings for sounds, if there is warning, then play sound and flash pressure warning
		    if (warn_pres > GameDefinitions.PRESSURE_WARNING_SOUND_START_UNIT)
		    {
		        // accumulate time for the pressure warning sound
		        pressure_sound_acc += Time.game_delta;
		        // The alarm timer advances only while a warning exists, and it is not reset when
		        // the warning clears. A new warning can therefore sound sooner than a full
		        // interval.
		        if (pressure_sound_acc > GameDefinitions.PRESSURE_WARNING_SOUND_INTERVAL)
		        {
		            // play pressure warning sound
		            pressure_sound_acc = 0f;
		            SoundManager.Play_Sound_Pan(SoundDefinitions.ID_PRESSURE_WARNING, react_pan);
		            
		            // and flash the field
		            pressure_field_flash = true;
		            // Restarting the flash resets its clock so the fade-in plays again, and both
		            // warning fields are attached again.
		            pressure_field_flash_acc = 0f;
		            container.Add_Child(pressure_field_top);
		            container.Add_Child(pressure_field_bottom);
		        }
		    }
		}
		
		void Handle_Pause_Tap (object sender, TouchEventArgs e)
		{
			if (this.pause_handler != null) this.pause_handler(this, e);
		}
	}
}

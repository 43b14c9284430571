/*
 * Keeps the running score and level for a round, pushes them to two score displays, and raises
 * score and level-change events. Tiles_Destroyed scores a group of tiles and stores its details in
 * the previous_score fields; a later Send_Messages call turns these into events and clearance
 * bonuses. Freeze_Display holds the displays at the score from before the last group while
 * Cleared_Time builds a separate round total. Unfreeze_Display then lets Update count the main
 * score up and the round total down. Init must run before New_Game, and vent_report must be set
 * before Tiles_Destroyed. SurgeScoreDisplay draws a score with dim leading zeros.
 */
using System;
using System.Collections.Generic;

using Sce.PlayStation.Core;


namespace Surge
{
public class SurgeScorer // class that determines actual surge score
{
	public event EventHandler<EventArgs>		level_change_handler;
	public event EventHandler<SurgeScoreEventArgs>	score_event_handler;
	
	public int[]	vent_report;	//  vent report of each id. [ 0 or 1 or 2 ]
	
	public bool	tutorial;
	
	// display variables
	private SurgeScoreDisplay	display;
	private SurgeScoreDisplay	target;
	
	private SurgeEndRoundScoreDisplay freeze_display;
	private bool			display_frozen;
	private bool			frozen_ticking;
	private float			frozen_tick_acc;
	private float			frozen_tick_unit;


	// highscore business
	private bool got_highscore;
	/// <summary>
	/// Read only when got_highscore is true.
	/// </summary>
	private Online.highscore target_highscore;

	private int	score_to_beat;
	private bool	beaten_score;
	
	// scoring
	private double		freeze_score;
	/// <summary>
	/// The score just before the most recent tile group was added; Freeze_Display starts the frozen
	/// view from this value.
	/// </summary>
	private double		prev_tile_score;
	private double		freeze_display_score;
	private double		score;

	private float[] id_multipliers;

	// previous score description (used for messaging after other events (e.g. clearance)
	private int		previous_score;
	private int		previous_score_tile_count;
	private float		previous_score_multiplier;
	private bool		previous_score_star_mix;
	private bool		previous_score_pure_star;
	private bool		previous_score_combo_message;
	private uint		previous_score_colour;
	
	// level stuff
	private double	next_level;
	private int	current_level;

	public bool frozen
	{
		get {
			return display_frozen;
		}
	}
	
	public double freeze_delta
	{
		get {
			return score - freeze_score;
		}
	}

	public int Score
	{
		get	{
			return (int)score;
		}
	}
	
	public int Current_Level
	{
		get	{
			return current_level;
		}
	}
	

	public SurgeScorer()
	{

	}
	
	public void Init(SurgeScoreDisplay score_display, SurgeScoreDisplay target_display, SurgeEndRoundScoreDisplay round_display)
	{
		display = score_display;
		target = target_display;
		freeze_display = round_display;
		
		// Indexed by a vent_report value: 0 gives 1, and 1 and 2 give the one-vent and two-vent
		// multipliers.
		id_multipliers = new float[] { 1f, GameDefinitions.ONE_VENT_MULTIPLIER, GameDefinitions.TWO_VENT_MULTIPLIER };
	}

	public void New_Game()
	{
		score = 0;
		
		display_frozen = false;
		frozen_tick_unit = 0;
		
		// Level 0 sets next_level to the first threshold.
		Set_Level(0);
		
		score_to_beat = ScoreManager.Get_Score_to_Beat();
		if (ScoreManager.Got_Online_Score) {
			got_highscore = true;
			target_highscore = ScoreManager.Get_Highscore_to_Beat();
		} else {
			got_highscore = false;
		}
		
		beaten_score = false;
		
		display.Set_Score((int)score);
		target.Set_Score(score_to_beat);
	
	}

	public void	Update()
	{

		if (display_frozen) {
			if (frozen_ticking) {
				// update display unit
				frozen_tick_acc += Time.game_delta;
				// The unit stays at 0 for the first 0.8 seconds after unfreezing and then reaches
				// 1 over SCORE_FREEZE_TICK_TIME. With a tick time of 2, 1.8 seconds in gives 0.5,
				// so the main display shows the midpoint between freeze_score and score.
				frozen_tick_unit = (frozen_tick_acc - 0.8f)/GameDefinitions.SCORE_FREEZE_TICK_TIME;
				frozen_tick_unit = FMath.Max(0, frozen_tick_unit);
				
				// Past 1 the final score is shown and the round display fades. Past 1.2 the freeze
				// ends, and Add_Points updates the displays again.
				if (frozen_tick_unit > 1) {
					display.Set_Score((int)score);
					if (beaten_score) target.Set_Score((int)score);
					freeze_display.Fade();
					if (frozen_tick_unit > 1.2f) {
						display_frozen = false;
					}
				} else {
					int score_disp = (int)JMath.Map(frozen_tick_unit, 0, 1, freeze_score, score);
					int round_disp = (int)JMath.Map(frozen_tick_unit, 0, 1, freeze_display_score, 0);
					display.Set_Score(score_disp);
					if (beaten_score) {
						target.Set_Score(score_disp);
					}
					// The tick sound plays only while the count is moving, not during the initial
					// hold.
					if (frozen_tick_unit > 0) SoundManager.Play_Sound(SoundDefinitions.ID_POINTS_TICK, 0.6f, 1f, 40L, true);

					freeze_display.Set_Score(round_disp);
				}
			} else {
				// static
				display.Set_Score((int)freeze_score);
				// Until Unfreeze_Display, the displays are pinned to the frozen values every
				// frame, and Add_Points skips them while frozen.
				if (beaten_score) {
					target.Set_Score((int)freeze_score);
				}
				freeze_display.Set_Score((int)freeze_display_score);
			}
		}
	}

	public void Freeze_Display()
	{
		display_frozen = true;
		frozen_ticking = false;
		
		// Because Tiles_Destroyed sets prev_tile_score before adding its points, the frozen view
		// shows the score from before the clearing group.
		freeze_score = prev_tile_score;
		freeze_display_score = 0;
		
		freeze_display.Add();
	}
	
	public void Unfreeze_Display()
	{
		frozen_ticking = true;
		frozen_tick_acc = 0;
		frozen_tick_unit = 0;
	}
	
	public void Pressure_Vented(float pressure)
	{
		Add_Points (pressure);
	}
	
	public void Send_Messages(bool clear)
	{
		if (clear) {
			
			SurgeScoreEventType clear_type = SurgeScoreEventType.CLEARANCE;
			float clear_score = 0;
			// Tiers are checked from the highest threshold down, so a count that reaches several
			// thresholds gets only the largest bonus. The bonus goes through Add_Points, so it can
			// trigger a level-up.
			if (previous_score_tile_count >= GameDefinitions.TILES_CLEARANCE_INSANE) {
				clear_type = SurgeScoreEventType.CLEARANCE_INSANE;
				clear_score = GameDefinitions.POINTS_CLEARANCE_INSANE;
			} else if (previous_score_tile_count >= GameDefinitions.TILES_CLEARANCE_ULTRA) {
				clear_type = SurgeScoreEventType.CLEARANCE_ULTRA;
				clear_score = GameDefinitions.POINTS_CLEARANCE_ULTRA;
			} else if (previous_score_tile_count >= GameDefinitions.TILES_CLEARANCE_MEGA) {
				clear_type = SurgeScoreEventType.CLEARANCE_MEGA;
				clear_score = GameDefinitions.POINTS_CLEARANCE_MEGA;
			} else if (previous_score_tile_count >= GameDefinitions.TILES_CLEARANCE_SPECIAL) {
				clear_type = SurgeScoreEventType.CLEARANCE_SPECIAL;
				clear_score = GameDefinitions.POINTS_CLEARANCE_SPECIAL;
			} else {
				clear_type = SurgeScoreEventType.CLEARANCE;
				clear_score = GameDefinitions.CLEARED_BONUS;
			}
			
			Add_Points(clear_score);
			
			Dispatch_Score(clear_type, clear_score, previous_score_tile_count,
			               	previous_score_multiplier, previous_score_star_mix, previous_score_pure_star, previous_score_colour);
			
			// For a clearance of more than two tiles, the group's own combo event follows the
			// clearance event.
			if (previous_score_tile_count > 2) {
				// id message as well
				Dispatch_Score(SurgeScoreEventType.COMBO, previous_score,
					previous_score_tile_count, previous_score_multiplier, 
					previous_score_star_mix, previous_score_pure_star, previous_score_colour);
			}
			
		} else {
			
			// Priority goes combo (only when requested), then multiplier, then a plain pair. A
			// single tile with no multiplier sends nothing.
			if (previous_score_tile_count > 2
			   && previous_score_combo_message) {
				// combo message
				Dispatch_Score(SurgeScoreEventType.COMBO, previous_score,
					previous_score_tile_count, previous_score_multiplier, 
					previous_score_star_mix, previous_score_pure_star, previous_score_colour);
			} else if (previous_score_multiplier > 1) {
				Dispatch_Score(SurgeScoreEventType.MULTIPLIER, previous_score,
					previous_score_tile_count, previous_score_multiplier, 
					false, false, previous_score_colour);
			} else if (previous_score_tile_count == 2) {
				// id
				Dispatch_Score(SurgeScoreEventType.SCORE, previous_score,
					previous_score_tile_count, previous_score_multiplier, 
					previous_score_star_mix, previous_score_pure_star, previous_score_colour);
			}
		}
	}
	
	public float Cleared_Time(float time)
	{
		// Adds the bonus to both the score and the round total. A time of 3 gives three times
		// CLEARED_TIME_BONUS_PER_SECOND.
		float bonus = time * GameDefinitions.CLEARED_TIME_BONUS_PER_SECOND;
		Add_Points(bonus);
		Add_Freeze_Points(bonus);
		
		SoundManager.Play_Sound(SoundDefinitions.ID_POINTS_TICK, 0.6f, 1f, 40L, true);
		
		return bonus;
	}
	
	public void	Tiles_Destroyed(List<SurgeTile> tiles, int colour_id, bool include_increment, bool combo_message)
	{
		int count = tiles.Count;
		
		// For an out-of-range colour id the previous colour is kept, and no vent multiplier
		// applies below.
		if (colour_id >= 0 && colour_id < GameDefinitions.COLOUR_COUNT) previous_score_colour = GameDefinitions.COLOURS[colour_id];
		
		float chain_points = 0;
		// With include_increment, each tile scores count times its base value. Three plain tiles
		// score 3 × POINTS_PER_TILE each, 9 × POINTS_PER_TILE together.
		float increment = include_increment ? count : 1;
		
		bool all_star = true;
		bool mixed_star = false;
		// add points
		for (int i = 0; i < tiles.Count; i++) {
			tiles[i].awarded_points = (tiles[i].Starred ? GameDefinitions.POINTS_PER_STAR_TILE : GameDefinitions.POINTS_PER_TILE) * increment;
			chain_points += tiles[i].awarded_points;
			// mixed_star becomes true if any tile is starred; an empty list leaves all_star true.
			if (!tiles[i].Starred) all_star = false; else mixed_star = true;
		}
		
		// apply multipliers
		float multiplier = 1;
		float vent_multiplier = 1;
		
		if (colour_id >= 0 && colour_id < GameDefinitions.COLOUR_COUNT) {
			vent_multiplier = id_multipliers[vent_report[colour_id]];
			chain_points *= id_multipliers[vent_report[colour_id]];
		}
		
		for (int i = 0; i < tiles.Count; i++) {
			// Frenzy tiles are skipped before their type is checked, so they never multiply.
			if (tiles[i].frenzy) {
			} else if (tiles[i].type == TileType.X2) {
				chain_points *= 2;
				vent_multiplier *= 2;
				multiplier *= 2;
			} else if (tiles[i].type == TileType.X3) {
				chain_points *= 3;
				vent_multiplier *= 3;
				multiplier *= 3;
			}
		}
		
		// The product of the X2 and X3 factors reaches 9 with, for example, two X3 tiles, or one
		// X3 and two X2 tiles (12).
		if (multiplier >= 9) {
			TrophyManager.Award_Trophy(10);
		}
		
		// show points
		for (int i = 0; i < tiles.Count; i++) {
			tiles[i].emitter.Remove_Text_Particles();
			// Each tile shows its own points times the vent and tile multipliers, so the figures
			// can add up to more than chain_points only when several tiles are shown.
			tiles[i].emitter.Emit_String(
				(tiles[i].awarded_points * vent_multiplier).ToString(), false, true);
		}

		prev_tile_score = score;
		
		// do score
		Add_Points(chain_points);
		
		// send messages for whatever was the most interesting
		previous_score = (int)chain_points;
		// Without include_increment the group counts as one tile for Send_Messages, whatever its
		// size.
		previous_score_tile_count = include_increment ? count : 1;
		previous_score_multiplier = multiplier;
		previous_score_star_mix = mixed_star;
		previous_score_pure_star = all_star;
		previous_score_combo_message = combo_message;
	}

	public void Add_Freeze_Points(float points)
	{
		freeze_display_score += points;
	}
	
	public double Add_Points(float new_points)
	{
		score += new_points;
		
		if (!tutorial) {
			
			// Checked on every call outside the tutorial, so the award calls repeat once the score
			// passes these values.
			if (score >= 1000000) TrophyManager.Award_Trophy(3);
			if (score >= 5000000) TrophyManager.Award_Trophy(4);
			
			if (!beaten_score) {
				// The popup appears only when there was a positive score to beat, but beaten_score
				// is set either way. From then on the target display follows the score.
				if (score > score_to_beat) {
					if (score_to_beat > 0) {
						PopupInfo popup = new PopupInfo();
						popup.type = PopupType.POPUP_HIGHSCORE;
						popup.message = "#NEW_BEST_SCORE#";
						if (got_highscore) {
							if (!target_highscore.isPlayer) {
								popup.message = String.Format("#YOU_BEAT# {0}", target_highscore.name);
							}
						}
						
						PopupManager.Show_Popup(popup);
					}
					
					beaten_score = true;
				}
			}
		
			// At most one level per call. The level bonus is added without checking again, so a
			// later call can raise the level once more.
			if (score >= next_level) {
				score += GameDefinitions.LEVEL_BONUS;
				Set_Level(current_level + 1);

				if (level_change_handler != null) level_change_handler(this, null);
			}
		}
		
		if (!display_frozen) {
			display.Set_Score((int)score);
			if (beaten_score) {
				target.Set_Score((int)score);
			}
		}
		
		return score;
	}
	
	public void Set_Level(int level)
	{
		current_level = level;
		// Beyond the table, thresholds grow linearly. With five entries, level 6 gets the last
		// entry plus 2 × LEVEL_INCREASE_POST_THRESHOLD.
		if (GameDefinitions.LEVEL_THRESHOLDS.Length > current_level) {
			next_level = GameDefinitions.LEVEL_THRESHOLDS[current_level];
		} else {
			// extended level code
			next_level = GameDefinitions.LEVEL_THRESHOLDS[GameDefinitions.LEVEL_THRESHOLDS.Length - 1] +
					(current_level - (GameDefinitions.LEVEL_THRESHOLDS.Length - 1)) * GameDefinitions.LEVEL_INCREASE_POST_THRESHOLD;
		}
	}
	
	private void Dispatch_Score(SurgeScoreEventType type, float points, int count,
	                    float multiplier, bool star_mix, bool pure_star, uint colour)
	{
		// Events are raised only when a handler is subscribed.
		if (score_event_handler != null) score_event_handler(this, new SurgeScoreEventArgs(
			type, points, count, multiplier, star_mix, pure_star, colour ));
	}
}

public class SurgeScoreDisplay {
	private DisplayContainer container;
	private FontPlotter field;
	private FontPlotter lead_field;
	
	private int displayed_score;
	/// <summary>
	/// Starts at -1 so the first Update always builds and places the leading zeros.
	/// </summary>
	private int displayed_score_length = -1;
	private int actual_score;

	private float mono_width;
	
	public SurgeScoreDisplay()
	{
		
	}
	
	public void Init(DisplayContainer display_container)
	{
		container = display_container;
		
		field = new FontPlotter();
		field.align = QuadAlign.Right;
		field.font_id = 1;
		container.Add_Child(field);
		
		lead_field = new FontPlotter();
		lead_field.align = field.align;
		lead_field.font_id = field.font_id;
		lead_field.Alpha = 0.3f;
		container.Add_Child(lead_field);
		
		// Monospaced digits let Update place the leading zeros from a character count alone.
		mono_width = FontManager.Instance.Get_Font_Map(field.font_id).Get_Numbers_Char_Width();
		field.Set_Force_Monospace(true, mono_width);
		lead_field.Set_Force_Monospace(true, mono_width);
		
		displayed_score = 0;
		actual_score = 0;
		
		
	}
	
	public void Set_Position(float px, float py)
	{
		field.PositionX = px;
		field.PositionY = py;
		
		lead_field.PositionY = field.PositionY;
	}
	
	/// <summary>
	/// Only stored; the next Update draws it.
	/// </summary>
	public void Set_Score(int score)
	{
		actual_score = score;
	}
	
	public void Update()
	{
		displayed_score = actual_score;
		
		int chars = displayed_score.ToString().Length;
		
		if (chars != displayed_score_length) {
			// do lead up
			
			string lead = "";
			// With a format length of 8, score 12345 gets "000", placed five digit widths left of
			// the right-aligned score. A score as long as the format or longer gets no leading
			// zeros.
			int lead_count = GameDefinitions.GAME_SCORE_FORMAT.Length - chars;
			if (lead_count > 0) {
				for (int i = 0; i < lead_count; i++) {
					lead += "0";
				}
			}
			
			lead_field.PositionX = field.PositionX - (chars * mono_width);
			lead_field.Set_String(lead);
		}
		
		displayed_score_length = chars;
		
		field.Set_String(displayed_score.ToString());	
	}
}
}

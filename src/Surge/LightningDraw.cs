using System;
using System.Collections.Generic;
using Sce.PlayStation.Core;


namespace Surge
{
	/// <summary>
	/// Tracks one touch drawing one line. prev_x and prev_y are the last grid point added to the
	/// line.
	/// </summary>
	public class LightningDrawInfo
	{
		public	int 		touch_id;
		public	int 		line_id;

		public	float		prev_x;
		public	float		prev_y;

		/// <summary>
		/// One-frame override: Update uses ignore_new_x and ignore_new_y instead of the touch
		/// position, then clears this flag.
		/// </summary>
		public	bool		ignore_touch_pos;
		public	float		ignore_new_x;
		public	float		ignore_new_y;

		public	SurgeTile	start_tile;

		public LightningDrawInfo ()
		{
		}
	}


	public class LightningDraw
	{
		public int colour_id
		{
			set
			{
				lightning.colour_id = value;
			}
		}
		/// <summary>
		/// Overwritten in Init with the grid's x spacing.
		/// </summary>
		public float		draw_distance = 10f;
		public float		draw_dist_sq;

		private List< LightningDrawInfo >	touches;

		private LightningControl			lightning;
		private SurgeGridData			grid;


		public LightningDraw()
		{
		}


		public void Init( LightningControl lightning_control, SurgeGridData grid_data )
		{
			lightning = lightning_control;
			grid = grid_data;

			// Spacing is squared so Update can compare squared distances without a square root.
			draw_distance = grid.grid_point_spacing_x;
			draw_dist_sq = draw_distance * draw_distance;

			touches = new List< LightningDrawInfo >( 6 );
		}


		public bool Is_Drawing_Line( int touch_id )
		{
			return Index_For_Line( touch_id ) >= 0;
		}


		public int Index_For_Line( int touch_id )
		{
			int count = touches.Count;
			for ( int i = 0; i < count; i++ )
			{
				if ( touches[i].touch_id == touch_id )
					return i;
			}

			return -1;
		}


		public LightningDrawInfo Info_For_Line( int touch_id )
		{
			if ( Is_Drawing_Line( touch_id ) == true )
				return touches[ Index_For_Line( touch_id ) ];
			return null;
		}


		public void Start_Draw( TouchReference touch )
		{
			Start_Draw( touch, touch.previous_screen_x, touch.previous_screen_y, null );
		}
		public void Start_Draw( TouchReference touch, SurgeTile start_tile )
		{
			Start_Draw( touch, start_tile.PositionX, start_tile.PositionY, start_tile );
		}

		public void Start_Draw( TouchReference touch, Vector2 start_position, SurgeTile start_tile )
		{
			Start_Draw( touch, start_position.X, start_position.Y, start_tile );
		}

		/// <summary>
		/// A touch id that is already drawing is ignored, so each touch owns at most one line.
		/// </summary>
		public void Start_Draw( TouchReference touch, float start_x, float start_y, SurgeTile start_tile )
		{
			if ( Is_Drawing_Line( touch.id ) == false )
			{
				touches.Add( new LightningDrawInfo() );

				int index = touches.Count - 1;
				touches[index].touch_id = touch.id;
				touches[index].line_id = lightning.Create_Draw_Line();
				touches[index].start_tile = start_tile;

				float x, y;
				// The line starts at the given start point and its second point snaps to the grid
				// point under the finger.
				grid.Point_Position( touch.current_screen_x, touch.current_screen_y, out x, out y );

				LightningString line = lightning.Get_Line( touches[index].line_id );
				line.Set_Position( 0, start_x, start_y );
				line.Set_Position( 1, x, y );

				touches[index].prev_x = start_x;
				touches[index].prev_y = start_y;
			}
			else
			{
			}
		}


		public void Stop_All_Draws()
		{
			for ( int i = touches.Count - 1; i >= 0; i-- )
			{
				Stop_Draw( touches[i].touch_id );
			}
		}


		/// <summary>
		/// Stops drawing but keeps the line. Setting drawing to false also makes it intersectable
		/// and recolours it.
		/// </summary>
		public void Stop_Draw( int touch_id )
		{
			int index = Index_For_Line( touch_id );

			if ( index == -1 )
			{
				return;
			}

			if ( Is_Drawing_Line( touch_id ) == true )
			{
				LightningString line = lightning.Get_Line( touches[index].line_id );
				line.drawing = false;
			}

			touches[index].start_tile = null;
			touches.RemoveAt( index );
		}


		/// <summary>
		/// Marks the line as failed and then clears it at once, so the fail fade never plays for
		/// this line.
		/// </summary>
		public void Kill_Draw( int touch_id )
		{
			int index = Index_For_Line( touch_id );
			if ( index == -1 ) return;

			if ( Is_Drawing_Line( touch_id ) == true )
			{
				LightningString line = lightning.Get_Line( touches[index].line_id );
				line.drawing = false;
				line.failed = true;
				lightning.Clear_Line( line.id );
			}

			touches[index].start_tile = null;
			touches.RemoveAt( index );
		}


		/// <summary>
		/// Each touch's last line point follows the finger. A new grid point is committed once the
		/// finger is more than one spacing from the previous one.
		/// </summary>
		public void Update()
		{
			int count = touches.Count;
			for ( int i = 0; i < count; i++ )
			{
				TouchReference		t_ref = TouchManager.Instance.Get_Touch( touches[i].touch_id );

				float		new_x = (touches[i].ignore_touch_pos == true) ? touches[i].ignore_new_x : t_ref.current_screen_x;
				float		new_y = (touches[i].ignore_touch_pos == true) ? touches[i].ignore_new_y : t_ref.current_screen_y;
				touches[i].ignore_touch_pos = false;


				float		in_line_x = new_x - touches[i].prev_x;
				float		in_line_y = new_y - touches[i].prev_y;
				float		dist = in_line_x*in_line_x + in_line_y * in_line_y;

				LineString		line = lightning.Get_Line( touches[i].line_id );

				// set the last line position to what the user has touched (still in another grid square)
				line.Set_Position( line.num_points-1, new_x, new_y );

				if ( dist > draw_dist_sq )
				{
					float		dot_x, dot_y;
					int		pos_grid_x, pos_grid_y;
					int		prev_grid_x, prev_grid_y;

					// Cell indices are compared rather than distances, so diagonal steps of one
					// cell need no fill.
					grid.Grid_Position( new_x, new_y, out pos_grid_x, out pos_grid_y );
					grid.Grid_Position( touches[i].prev_x, touches[i].prev_y, out prev_grid_x, out prev_grid_y );

					int		grid_x_dist = System.Math.Abs( prev_grid_x - pos_grid_x );
					int		grid_y_dist = System.Math.Abs( prev_grid_y - pos_grid_y );

					// as we can move faster than a grid square, check
					// if we skipped any grid squares, and if so, fill in the line.
					if ( grid_x_dist > 1 || grid_y_dist > 1 )
					{
						float		fill_x = touches[i].prev_x;
						float		fill_y = touches[i].prev_y;

						Vector2		in_line_fill =  Vector2.Zero;
						// so we need to add a line segment, 1 grid square along the line (normalized), until we are done
						while ( grid_x_dist > 1 || grid_y_dist > 1 )
						{
							// normalized line (of draw distance) in the direction of the new position
							in_line_fill.X = new_x - fill_x;
							in_line_fill.Y = new_y - fill_y;
							// The delta is never zero here, because the loop only runs while the
							// fill point's cell is at least two cells from the target.
							in_line_fill.Normalize( out in_line_fill );
							in_line_fill *= draw_distance;

							// snap the fill line to be on the grid, and put it at the end of the old line
							grid.Point_Position( fill_x + in_line_fill.X, fill_y + in_line_fill.Y, out fill_x, out fill_y );
							line.Set_Position( line.num_points-1, fill_x, fill_y );


							// add a new point at the end of the line to step onward and keep going towards the new point
							line.Add_Point( fill_x, fill_y );


							// recalculate distance
							grid.Grid_Position( fill_x, fill_y, out prev_grid_x, out prev_grid_y );

							grid_x_dist = System.Math.Abs( prev_grid_x - pos_grid_x );
							grid_y_dist = System.Math.Abs( prev_grid_y - pos_grid_y );
						}
					} // if past each x and y cell boundary


					grid.Point_Position( new_x, new_y, out dot_x, out dot_y );
					// Commit the snapped point, then add a duplicate that follows the finger on
					// later frames.
					line.Set_Position( line.num_points - 1, dot_x, dot_y );


					// add more grid squares
					line.Add_Point( dot_x, dot_y );

					touches[i].prev_x = dot_x;
					touches[i].prev_y = dot_y;
				} // draw line distance
			} // for touches
		}

	}

}

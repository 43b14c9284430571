/*
 * Keeps the list of lightning lines on screen. It takes each line from the pool in buckets, gives
 * it the next id, adds it to the display container, and on removal detaches it and returns it to
 * the pool. Init must run before any other method, and buckets must be set before a line is
 * created. Update advances every line and clears those whose die flag is set. Check_Line_Intersect
 * splits the first settled line that a segment crosses.
 */
using System;
using System.Collections.Generic;
using Sce.PlayStation.Core;

namespace Surge
{
	public class LightningControl
	{
		public	BucketManager	buckets;
		public	int		colour_id;

		/// <summary>
		/// Next id to hand out. It is reset to 0 in Init and Clear_Lines, so ids are unique only
		/// between clears.
		/// </summary>
		private	int		id_acc;

		private DisplayContainer	container;

		private List< LightningString >	lines;


		public LightningControl ()
		{
		}


		public void Init( DisplayContainer display_container )
		{
			container = display_container;
			id_acc = 0;

			lines = new List< LightningString >();
		}


		public void Update()
		{
			int count = lines.Count;
			// Walks backwards because Clear_Line removes the entry at i, and earlier indices stay
			// valid after that removal.
			for ( int i = count - 1; i >= 0; i-- )
			{
				lines[i].Update();
				if ( lines[i].die == true )
				{
					Clear_Line( lines[i].id );
				}
			}
		}


		public void Clear_Lines()
		{
			int count = lines.Count;
			for ( int i = count - 1; i >= 0; i-- )
			{
				lines[i].Die();
				container.Remove_Child( lines[i] );
				buckets.lightning_strings.Pool( lines[i] );
			}
			// All entries are detached and pooled first, then dropped from the list in one call.
			lines.RemoveRange( 0, count );

			id_acc = 0;
		}


		/// <summary>
		/// Only flags the lines. Each one then fades in its own Update and is removed by this
		/// class's Update once its die flag is set.
		/// </summary>
		public void Fail_Lines()
		{
			int num = lines.Count;
			for ( int i = num - 1; i >= 0; i-- )
			{
				lines[i].drawing = false;
				lines[i].failed = true;
			}
		}


		public void Clear_Line( int id )
		{
			int index = -1;
			for ( int i = lines.Count - 1; i >= 0; i-- )
			{
				if ( lines[i].id == id )
				{
					index = i;
					break;
				}
			}

			// An unknown id does nothing here, unlike Get_Line, which throws.
			if ( index >= 0 )
			{
				Console.WriteLine("clearing at index {0}", index);
				// Die detaches the line's pulse quads before the line itself leaves the container.
				lines[index].Die();
				container.Remove_Child( lines[ index ] );
				buckets.lightning_strings.Pool( lines[ index ] );
				lines.RemoveAt( index );
			}
		}


		public LightningString Get_Line( int id )
		{
			for ( int i = lines.Count - 1; i >= 0; i-- )
			{
				if ( lines[i].id == id )
					return lines[i];
			}

			throw new Exception( string.Format( "no line of id {0}", id ) );
		}


		public void Create_Line( SurgeTile tile1, SurgeTile tile2 )
		{
			LightningString		line = buckets.lightning_strings.Get();
			line.colour_id = colour_id;
			line.Set_Position( 0, tile1.PositionX, tile1.PositionY );
			line.Set_Position( 1, tile2.PositionX, tile2.PositionY );

			lines.Add( line );

			line.id = id_acc++;

			container.Add_Child( line );
		}


		public int Create_Draw_Line()
		{
			LightningString line = buckets.lightning_strings.Get();
			line.colour_id = colour_id;
			// A drawing line reports can_intersect false until its drawing flag is cleared.
			line.drawing = true;

			lines.Add( line );

			container.Add_Child( line );
			line.id = id_acc++;

			return line.id;
		}


		public bool Check_Line_Intersect( Vector2 p1, Vector2 p2, ref Vector2 intersect_point )
		{
			bool		intersect = false;

			int count = lines.Count;
			int		index;
			float		unit;
			for ( int i = 0; i < count; i++ )
			{
				if ( lines[i].can_intersect == true )
				{
					// Only the first line hit is split. The point at index+1 after the insert is
					// copied out as the crossing.
					if ( lines[i].Check_Line_Intersect( p1, p2, out unit, out index ) == true )
					{
						lines[i].Insert_Point( index, unit );
						lines[i].Get_Position( index+1, out intersect_point.X, out intersect_point.Y );

						return true;
					}
				}
			}
			return intersect;
		}

	}
}

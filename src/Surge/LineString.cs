/*
 * Holds a polyline as a flat list of x,y floats and draws it with the line shader, with the
 * off-screen render flag added. Set_Position, Insert_Point, Add_Point and Resize keep points,
 * num_points and the position array in step, and Resize also replaces the vertex buffer with one
 * sized to the new count. PopulateBuffer copies points into the buffer only while positions_dirty
 * is set by an edit or a new buffer. Check_Line_Intersect finds the first segment that a given
 * segment crosses.
 */
#region using
using System;
using System.Collections.Generic;

using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.HighLevel.GameEngine2D;
#endregion

namespace Surge
{
	public class LineString : VertexDisplay
	{
		public float[] on_screen_colour;
		public float[] colour;
		public int screen_width = 3;
		public int off_screen_width = 2;

		public int num_points
		{
			get;
			private set;
		}

		/// <summary>
		/// Flat x,y pairs: point n sits at indices 2n and 2n + 1.
		/// </summary>
		private List<float> points;

		private bool positions_dirty;

        #region Constructors
        public LineString( )
			: this ( 2 )
		{

		}

		public LineString( int point_count )
		{
			Initialise( point_count );
			positions_dirty = true;
		}

		#endregion

		#region Colour Methods
		
		public void Set_Colour( uint argb )
		{
			colour[0] = ( ( argb >> 16 ) & 0xFF ) / 255.0f;
			colour[1] = ( ( argb >> 8 )  & 0xFF ) / 255.0f;
			colour[2] = ( ( argb >> 0 )  & 0xFF ) / 255.0f;
			colour[3] = ( ( argb >> 24 ) & 0xFF ) / 255.0f;
		}
		
		public void Set_Colour( Vector4 argb )
		{
			colour[0] = argb.R;
			colour[1] = argb.G;
			colour[2] = argb.B;
			colour[3] = argb.A;
		}
		public void Set_On_Screen_Colour( uint argb )
		{
			on_screen_colour[0] = ( ( argb >> 16 ) & 0xFF ) / 255.0f;
			on_screen_colour[1] = ( ( argb >> 8 )  & 0xFF ) / 255.0f;
			on_screen_colour[2] = ( ( argb >> 0 )  & 0xFF ) / 255.0f;
			on_screen_colour[3] = ( ( argb >> 24 ) & 0xFF ) / 255.0f;
		}
		
		public void Set_On_Screen_Colour( Vector4 argb )
		{
			on_screen_colour[0] = argb.R;
			on_screen_colour[1] = argb.G;
			on_screen_colour[2] = argb.B;
			on_screen_colour[3] = argb.A;
		}
		#endregion

		#region Public Methods
		public Vector2 Get_Position( int point )
		{
			Vector2 pos = new Vector2( points[ point * 2 ], points[ point * 2 + 1 ] );
			return pos;
		}
		public void	 Get_Position( int point, out float px, out float py )
		{
			px = points[ point * 2 ];
			py = points[ point * 2 + 1 ];
		}
		public void Set_Position( int point, float px, float py )
		{
			points[ point * 2 ]		= px;
			points[ point * 2 + 1 ] = py;
			positions_dirty			= true;
		}

		public void Insert_Point( int after, float unit )
		{
			// Inserts only between two existing points; if after is at or past the last point,
			// nothing happens.
			if ( after < num_points - 1 )
			{
				Resize( num_points + 1, after );
				
				// After the resize, the new point sits right after point after, and the old next
				// point has moved up one slot.
				int p1index = after * 2;
				int pInserted = after * 2 + 2;
				int p2index = after * 2 + 4;

				// Linear interpolation; e.g. unit 0.5 between (0,0) and (10,4) gives (5,2).
				points[ pInserted ]		= points[ p1index ]		+ ( points[ p2index ]		- points[ p1index ]		) * unit;
				points[ pInserted + 1 ] = points[ p1index + 1 ] + ( points[ p2index + 1 ]	- points[ p1index + 1 ] ) * unit;
			}
		}
		
		public void Add_Point( float px, float py )
		{
			// Grows by one zeroed point, then writes the new last slot.
			Resize( num_points + 1 );
			Set_Position( num_points - 1, px, py );
		}

		public void Resize( int point_count, int insert_index = -1 )
		{
			int old_num		= num_points;
			num_points	= point_count;

			// Insert mode adds exactly one zeroed point after insert_index while num_points takes
			// point_count, so callers pass num_points + 1.
			if ( insert_index >= 0 )
			{
				points.Insert( insert_index * 2 + 2, 0f );
				points.Insert( insert_index * 2 + 2, 0f );
			}
			else
			{
				if ( point_count > old_num )
				{
					for ( int i = old_num * 2; i < num_points * 2; i++ )
					{
						points.Add( 0.0f );
					}
				}
				else if ( point_count < old_num )
				{
					// Shrinking drops the trailing points.
					points.RemoveRange( point_count * 2, ( old_num * 2 ) - ( point_count * 2 ) );
				}
			}

			// The position array and buffer are replaced on every resize, and CreateBuffer marks
			// positions dirty for the next PopulateBuffer.
			positions = new float[ num_points * 2 ];
			if ( vertices != null )
				vertices.Dispose();
			CreateBuffer();
		}
		
		//Hard-linear at this stage
		public bool Check_Line_Intersect( Vector2 p1, Vector2 p2, out float unit, out int index )
		{
			//Use a simple hard linear search.
			float intersecta, intersectb;

			Vector2 compare_p1 = new Vector2();
			Vector2 compare_p2 = new Vector2();

			for ( int i = 0; i < num_points - 1; i++ )
			{
				compare_p1.X = points[ i * 2 ];
				compare_p1.Y = points[ i * 2 + 1 ];

				compare_p2.X = points[ i * 2 + 2 ];
				compare_p2.Y = points[ i * 2 + 3 ];

				// Returns on the first crossing in point order; the segment index and the second
				// value from JMath.Vector_Intersection are in the form Insert_Point takes to split
				// there.
				if ( JMath.Vector_Intersection( p1, p2, compare_p1, compare_p2, out intersecta, out intersectb ) )
				{
					unit	= intersectb;
					index	= i;
					return true;
				}
			}

			// With no crossing, both outputs are zero and the result is false.
			unit	= 0.0f;
			index	= 0;
			return false;
		}

		public override void Reset()
		{
			// Back to two points at the origin.
			Resize( 2, -1 );
			Set_Position( 0, 0.0f, 0.0f );
			Set_Position( 1, 0.0f, 0.0f );
			dirty = true;
		}
		
		#endregion

		#region Protected Methods

		protected virtual void Initialise( int point_count )
		{
			// A count below two is raised to two.
			if ( point_count < 2 ) point_count = 2;
			Shader				= ShaderDefinitions.ID_LINE;

			colour				= new float[ 4 ];
			on_screen_colour	= new float[ 4 ];

			num_points				= 0;
			points					= new List<float>( num_points * 2 );

			// Adds the off-screen flag to the default on-screen flag.
			Render_Flags |= RenderControl.RENDER_FLAG_OFF_SCREEN;
			Resize( point_count, -1 );
		}

		protected virtual void CreateBuffer()
		{
			// One Float2 vertex per point.
			vertices    = new VertexBuffer( num_points * 1, VertexFormat.Float2 );

			positions_dirty = true;
		}
		#endregion

		#region IVertexDisplay Implementation
		public override void PopulateBuffer()
		{
			if ( positions_dirty )
			{
				positions_dirty = false;
				// Copies every point; after Resize the list and the array both hold num_points * 2
				// floats.
				points.CopyTo( positions );

				vertices.SetVertices( 0, positions );
			}
		}
		#endregion
	}
}

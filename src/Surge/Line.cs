/*
 * Draws a single line segment between P1 and P2 as two 2D vertices. The constructors chain down to
 * the four-float form, which calls Initialise to allocate positions, colour and a two-vertex
 * buffer, then uploads the endpoints once. P1 and P2 are public fields, so after changing them
 * PopulateBuffer has to run again for the buffer to follow.
 */
#region using

using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;
#endregion

namespace Surge
{
	public class Line : VertexDisplay
	{
		public float[] colour;

		public Vector2 P1;
		public Vector2 P2;

		public float Size;

		#region Constructors
		/// <summary>
		/// Defaults to a horizontal segment 100 units long from the origin.
		/// </summary>
		public Line()
			:	this( Vector2.Zero, new Vector2( 100.0f, 0.0f ) )
		{

		}

		public Line( Vector2 point1, Vector2 point2 )
			: this ( point1.X, point1.Y, point2.X, point2.Y )
		{

		}

		public Line( float p1x, float p1y, float p2x, float p2y )
		{
			P1 = new Vector2( p1x, p1y );
			P2 = new Vector2( p2x, p2y );
			
			Initialise();
		}

		#endregion

		#region Colour Methods
		
		public void SetColour( uint argb )
		{
			// Unpacks 0xAARRGGBB into RGBA order; e.g. 0x80FF0000 gives 1, 0, 0, about 0.5.
			colour[0] = ( ( argb >> 16 ) & 0xFF ) / 255.0f;
			colour[1] = ( ( argb >> 8 )  & 0xFF ) / 255.0f;
			colour[2] = ( ( argb >> 0 )  & 0xFF ) / 255.0f;
			colour[3] = ( ( argb >> 24 ) & 0xFF ) / 255.0f;
		}
		
		public void SetColour( Vector4 argb )
		{
			colour[0] = argb.R;
			colour[1] = argb.G;
			colour[2] = argb.B;
			colour[3] = argb.A;
		}
		#endregion

		#region Protected Methods

		protected virtual void Initialise()
		{
			// Starting values only; PopulateBuffer overwrites all four with the endpoints.
			positions	= new float[] { 0.0f, 1.0f,  1.0f, 1.0f };
			// Colour starts all zero, alpha included.
			colour		= new float[ 4 ];
			CreateBuffer();
			PopulateBuffer();
		}

		protected virtual void CreateBuffer()
		{
			vertices    = new VertexBuffer( 2, VertexFormat.Float2 );
		}
		#endregion

		#region IVertexDisplay Implementation
		public override void PopulateBuffer()
		{
			positions[ 0 ] = P1.X;
			positions[ 1 ] = P1.Y;
			positions[ 2 ] = P2.X;
			positions[ 3 ] = P2.Y;
			
			vertices.SetVertices( 0, positions );
		}
		#endregion
	}
}

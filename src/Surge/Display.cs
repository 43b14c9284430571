/*
 * Gives a vertex display a 2D transform made of position, rotation in degrees and per-axis scale,
 * and each setter marks the shared dirty flag. CreateModelMatrix rebuilds the cached model matrix
 * from those values and Depth only while dirty is set, then clears the flag, so calls between
 * changes reuse out_matrix. The constructor runs the virtual Initialise, which subclasses override
 * to set up their own state before calling this one. Initialise allocates the vertex buffer
 * through the virtual CreateBuffer.
 */
#region using

using System;

using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.HighLevel.GameEngine2D;

#endregion
namespace Surge
{
	public class Display	: VertexDisplay
	{
		protected float				positionX;
		protected float				positionY;
		protected float				rotation;
		protected float				scaleX, scaleY;
		
		/// <summary>
		/// Scratch matrices refilled on each rebuild; only out_matrix keeps the result.
		/// </summary>
		Matrix4 					transMatrix;
		Matrix4						rotMatrix;
		Matrix4						scaleMatrix;

		/// <summary>
		/// Cached model matrix, valid while dirty is false.
		/// </summary>
		protected	Matrix4			out_matrix;

		public Display()
			: base()
		{
			// Initialise is virtual, so a subclass override runs here, before the subclass's own
			// constructor body.
			Initialise();
		}

		#region Initialisation
		protected virtual void Initialise()
		{
			blend_enabled = true;
			
			transMatrix  = new Matrix4();
			rotMatrix    = new Matrix4();
			scaleMatrix  = new Matrix4();
			// Scale starts at 1 so a new display is not collapsed to zero size.
			scaleX = scaleY = 1.0f;
            
			CreateBuffer();
			// Forces the first CreateModelMatrix call to build the matrix.
			dirty = true;
		}

		#endregion

		#region Public Properties
		//Transform properties
		public float PositionX
		{
			get { return this.positionX; }
			set { this.positionX = value; dirty = true; }
		}
		
		public float PositionY
		{
			get { return this.positionY; }
			set { this.positionY = value; dirty = true; }
		}

		public float Rotation
		{
			get { return this.rotation; }
			set { this.rotation = value; dirty = true; }
		}
		
		public float ScaleX
		{
			get { return this.scaleX; }
			set { this.scaleX = value; dirty = true; }
		}
		
		public float ScaleY
		{
			get { return this.scaleY; }
			set { this.scaleY = value; dirty = true; }
		}
		#endregion

		#region Public Methods

		public override Matrix4 CreateModelMatrix()
		{
			//if the model matrix is out of date, rebuild it first!
			if ( dirty )
			{
				// Depth becomes the Z translation; a Depth change sets dirty too.
				Matrix4.Translation	(positionX, positionY, Depth, out transMatrix);
				// Rotation is held in degrees; e.g. 90 becomes 90 / 180 * π = π/2 radians.
				Matrix4.RotationZ	(rotation / 180.0f * (float)Math.PI, out rotMatrix);
				Matrix4.Scale		(scaleX, scaleY, 1.0f, out scaleMatrix);

				// With column vectors this applies scale first, then rotation, then translation to
				// each vertex.
				out_matrix = transMatrix * rotMatrix * scaleMatrix;
				dirty = false;
			}
			return out_matrix;
		}

		public override void Reset()
		{
			// Restores the same transform defaults that Initialise sets.
			positionY = positionX = 0.0f;
			scaleY	  = scaleX = 1.0f;
			rotation  = 0.0f;
			Visible = true;
			blend_enabled = true;

			base.Reset();
		}
		#endregion

		#region Protected Methods

		protected virtual void CreateBuffer()
		{
			// Four three-component positions, one per corner of a quad.
			vertices = new VertexBuffer( 4, VertexFormat.Float3 );
		}
		
		#endregion

		#region VertexDisplay Method Overrides
		
		public override void PopulateBuffer()
		{
			// Uploads the whole positions array to stream 0 of the buffer.
			vertices.SetVertices( 0, positions );
		}

		#endregion
	}
}

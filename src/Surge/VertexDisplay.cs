/*
 * Base for drawable items. It holds the vertex buffer and position array that subclasses fill, the
 * shader id, render, visibility and depth state, the dirty flag, and the matrices a renderer
 * assigns. Subclasses override PopulateBuffer and CreateModelMatrix; here the first does nothing
 * and the second returns identity. Touches reach handlers through Dispatch_Touch_Event, and the
 * Get_Touch_Position_Local overloads map screen positions into local space with wvp_inv.
 */
#region using

using System;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.Core.Imaging;

#endregion
namespace Surge
{
	public abstract class VertexDisplay	:	IShaderClient,
											IVertexDisplay,
											ITouchClient,
											IDisplay
	{
		public event EventHandler<TouchEventArgs>	touch_handler;

		protected VertexBuffer		vertices;
		protected float[]			positions;
		/// <summary>
		/// While set, reading touch_points first calls Update_Touch_Points, which subclasses
		/// override; here it does nothing.
		/// </summary>
		protected bool				update_touch_points = false;
		protected float[]			touch_positions;

		public bool blend_enabled
		{
			get;
			set;
		}

		public bool touch_enabled
		{
			get;
			set;
		}
		
		public TouchHitType touch_type
		{
			get;
			set;
		}
		
		private bool				_do_render;
		private	bool				_visible = true;
		       /// <summary>
		       /// Defaults to on-screen rendering; LineString adds the off-screen flag.
		       /// </summary>
		       uint				render_flags = RenderControl.RENDER_FLAG_SCREEN;

		/// <summary>
		/// Shared with subclasses: set when the transform or depth changes, and cleared by Display
		/// once it rebuilds its matrix.
		/// </summary>
		protected bool				dirty;

		#region Public Properties

		public int Shader
		{
			get;
			set;
		}
		
		public IDisplayContainer parent
		{
			get;
			set;
		}

		public Matrix4 transform
		{
			get;
			set;
		}

		public Matrix4 wvp
		{
			get;
			set;
		}

		public Matrix4 wvp_inv
		{
			get;
			set;
		}

		public float[] touch_points
		{
			get
			{
				if ( update_touch_points )
					Update_Touch_Points();
				return touch_positions;
			}
		}

		#endregion

		//VertexDisplay Methods
		public VertexDisplay()
			: base()
		{
			touch_handler = null;
		}
		
		public VertexBuffer Vertices
		{
			get
			{
				return vertices;
			}
		}
		
		public Vector2 Get_Touch_Position_Local( int touch_id )
		{
			TouchReference touch = TouchManager.Instance.Get_Touch( touch_id );
			// Takes the touch's screen coordinates back through the inverse world-view-projection
			// into the display's local space.
			Vector4 local_pos = ( wvp_inv * touch.screen_coords.Xy01 );
			return local_pos.Xy;
		}

		public Vector2 Get_Touch_Position_Local( Vector2 pixel_position )
		{
			// Pixels are mapped to -1..1 with y up, as screen_coords maps touches, before the
			// inverse transform; e.g. 480 on a 960-wide screen gives 0.
			Vector4 local_pos = ( wvp_inv * new Vector2( pixel_position.X / Definitions.Width * 2 - 1, 1 - pixel_position.Y / Definitions.Height * 2 ).Xy01 );
			return local_pos.Xy;
		}
		
		#region Touch Handling Methods
		public void Dispatch_Touch_Event( TouchEventArgs args )
		{
			// Nothing happens when no handler is attached.
			if ( touch_handler != null )
				touch_handler( this, args );
		}

		#endregion

		#region IDrawable implementation

		public virtual Matrix4 CreateModelMatrix()
		{
			return Matrix4.Identity;
		}
		
		public virtual bool Can_Render()
		{
            return _do_render;
		}
		
		public bool Do_Render
		{
			get { return _do_render; }
			set { _do_render = value; }
		}

		public bool Visible
		{
			get { return _visible; }
			set { _visible = value; }
		}

		#endregion

		#region IDisplay Implementation
		public bool Dirty
		{
			get { return dirty; }
			set { dirty = value; }
		}

		public uint Render_Flags
		{
			get { return render_flags; }
			set { render_flags = value; }
		}

		private int					depth;
		public int Depth
		{
			get { return depth; }
			// Only a real change marks dirty, so setting the same depth keeps the cached matrix.
			set { if ( depth != value ) dirty = true; depth = value; }
		}

		public virtual void Added_To_Root()
		{
			// Makes the matrix rebuild on the next CreateModelMatrix after attaching.
			dirty = true;
		}

		public virtual void Removed()
		{

		}
		#endregion

		#region IVertexDisplay Implementation
		
		public virtual void PopulateBuffer()
		{
			
		}

		protected virtual void Update_Touch_Points()
		{

		}
		#endregion

		#region IDisposable
		public virtual void Dispose()
		{
			// Disposes the current buffer; subclasses that replace vertices dispose the old buffer
			// themselves before doing so.
			vertices.Dispose();
		}
		#endregion

		#region IResetable implementation
		public virtual void Reset()
		{

		}
		#endregion
	}
}

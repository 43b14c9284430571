/*
 * Draws colour-replace textured quads for one render pass, walking the client list in order and
 * skipping clients whose render flags share no bit with the pass flags or that report they cannot
 * render. The texture is tracked by id in tex, so it is rebound only when consecutive quads
 * differ. There are two paths. The batch path fills a shared TextureVertex array sized for
 * BATCH_COUNT quads and flushes it through Do_Draw. The direct path has each quad fill its own
 * buffer and draws it with its parent's matrix. batch_mode is set false before the loop, so the
 * direct path is the one taken. Init must run before Render, since it builds the arrays and the
 * indexed vertex buffer that Do_Draw uploads.
 */
using System.Collections.Generic;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;

namespace Surge
{
	public class ColourReplaceShader : BaseShader
	{
		/// <summary>
		/// Number of quads per batch; every batch array is sized from it, and the batch path
		/// flushes once this many quads are queued.
		/// </summary>
		public const int BATCH_COUNT = 10;

		public ShaderProgram batch_program;

		//gl arrays/buffers
		protected TextureVertex[] vertices;
		protected float[] positions_buffer;
		protected float[] coordinates_buffer;
		protected float[] colours_buffer;
		protected float[] transform_buffer;
		protected float[] rotations_buffer;
		protected float[] matrix_buffer_3;
		protected float[] matrix_buffer_4;//phased out probably
		protected ushort[] index_buffer;

		protected IDisplayContainer current_parent;

		protected VertexBuffer vertex_buffer;
		protected VertexBuffer matrix_buffer;//phased out probably

		/// <summary>
		/// Write cursors into the float arrays, each advanced by one quad's worth of components;
		/// Do_Draw rewinds them all to zero.
		/// </summary>
		protected int pos_p = 0;
		protected int coord_p = 0;
		protected int col_p = 0;
		protected int transform_p = 0;

		/// <summary>
		/// v_count is the vertex cursor, at four per quad, and batch_acc counts the quads queued
		/// since the last flush.
		/// </summary>
		protected int v_count = 0;
		protected ushort index_p = 0;
		protected int batch_acc = 0;
		
		/// <summary>
		/// Profiling totals are reset at the start of each Render; delta holds the tick count at
		/// which the current timing span began.
		/// </summary>
		private long cpu_acc = 0;
		private long gpu_acc = 0;
		private int draw_acc = 0;
		private int quad_acc = 0;
		
		private long delta;
		
		public ColourReplaceShader(ShaderProgram shader_program) : base(shader_program)
		{}
		
		public override void Init ()
		{
			program.SetAttributeBinding(0, "a_Position");
			program.SetAttributeBinding(1, "a_Color");
			program.SetAttributeBinding(2, "a_TexCoord");
			program.SetAttributeBinding(3, "a_Transform");
			program.SetAttributeBinding(4, "a_Angle");
			
			//create GL Buffers
			positions_buffer = new float[BATCH_COUNT*12];
			coordinates_buffer = new float[BATCH_COUNT*8];
			colours_buffer = new float[BATCH_COUNT*16];
			transform_buffer = new float[BATCH_COUNT*16];
			rotations_buffer = new float[BATCH_COUNT*4];
			matrix_buffer_3 = new float[BATCH_COUNT*16];
			matrix_buffer_4 = new float[BATCH_COUNT*16];
			
			// Each quad takes six indices for two triangles that share its first and third
			// vertices, so the table never changes and is filled once here.
			index_buffer = new ushort[BATCH_COUNT*6];
			vertices = new TextureVertex[BATCH_COUNT*4];
			
			//Populate index buffer, this index never changes
			for(int i=0; i<BATCH_COUNT; i++)
			{
				// Example for quad 2: index_base 12 and vertex_base 8 give the indices 8,9,10 and
				// 8,10,11.
				int index_base = i*6;
				int vertex_base = i*4;
				
				index_buffer[index_base + 0] = (ushort)(vertex_base + 0);
				index_buffer[index_base + 1] = (ushort)(vertex_base + 1);
				index_buffer[index_base + 2] = (ushort)(vertex_base + 2);
				
				index_buffer[index_base + 3] = (ushort)(vertex_base + 0);
				index_buffer[index_base + 4] = (ushort)(vertex_base + 2);
				index_buffer[index_base + 5] = (ushort)(vertex_base + 3);
			}
			
			// Five attribute streams in the order bound above and laid out in TextureVertex:
			// Float3 position, Float4 colour, Float2 texcoord, Float4 transform and Float angle,
			// with room for BATCH_COUNT*4 vertices and BATCH_COUNT*6 indices.
			vertex_buffer = new VertexBuffer(BATCH_COUNT*4,BATCH_COUNT*6,
			                                 VertexFormat.Float3,
			                                 VertexFormat.Float4,
			                                 VertexFormat.Float2,
			                                 VertexFormat.Float4,
			                                 VertexFormat.Float);
			
			vertex_buffer.SetIndices(index_buffer);
			vertex_buffer.SetVertices(vertices, 0, 0, BATCH_COUNT*4);
		}
		
		public override void Set_WVP (ref Matrix4 wvp)
		{
			program.SetUniformValue(0, ref wvp);
		}
		
		public override bool Can_Render (IShaderClient client)
		{
			return client is QuadTextureColourReplace;
		}
		
		public override void Render(Sce.PlayStation.Core.Graphics.GraphicsContext graphics, Camera2D camera, LinkedList<IShaderClient> list, uint flags)
		{
			// An empty list returns before any GL state changes or any profiling reset.
			if(list.Count == 0) return;

			bool batch_mode = true;

			batch_mode = false;

			//Profiling 
			cpu_acc = 0;
			gpu_acc = 0;
			draw_acc = 0;
			quad_acc = 0;
			
			delta = Time.Get_Ticks();
			
			LinkedList<IShaderClient>.Enumerator e = list.GetEnumerator();
			
			int tex = -1;
			
			graphics.SetBlendFunc(Sce.PlayStation.Core.Graphics.BlendFuncMode.Add,
			                      Sce.PlayStation.Core.Graphics.BlendFuncFactor.SrcAlpha,
			                      Sce.PlayStation.Core.Graphics.BlendFuncFactor.OneMinusSrcAlpha);

			if((flags & RenderControl.RENDER_FLAG_OFF_SCREEN) != 0)
				graphics.Enable(EnableMode.DepthTest, false);
			else
				graphics.Enable(EnableMode.DepthTest, false);
			
			bool needs_render = false;
			
			while(e.MoveNext())
			{
				IShaderClient client = e.Current;

				// Skip clients with no flag bit in common with this pass; for example, pass flags
				// 2 and client flags 1 give 0, so the client is skipped.
				if((client.Render_Flags & flags) == 0)
				{
					continue;
				}
				
				//Only render this item if it can be rendered
				if(client.Can_Render())
				{
					// The cast assumes every renderable client here derives from QuadTexture;
					// anything else throws InvalidCastException.
					QuadTexture q = (QuadTexture)client;

					// Blending is switched for each quad, so the state left after the loop is the
					// one set for the last quad drawn.
					if(q.blend_enabled)
						graphics.Enable(EnableMode.Blend);
					else
						graphics.Enable(EnableMode.Blend, false);
						
					// check texture is the same or not, need to render if not
					if(q.Texture != tex)
					{
						// Queued quads must be flushed with the old texture before the new one is
						// bound, because one batch draws with a single texture.
						if(batch_mode)
						{
							if(batch_acc > 0)
							{
								// do batch here
								Do_Draw(graphics, batch_acc*6, tex);
								needs_render = false;
							}
						}
						
						//set new texture
						graphics.SetTexture(0, TextureManager.Instance.Get_Texture(q.Texture));
						//update texture
						tex = q.Texture;
					}
					else 
					{
						//texture hasn't changed, but maybe nesting parent
						//has need to flush buffer and set new parent wvp
						if(batch_mode && q.parent != current_parent)
						{
							if(batch_mode && batch_acc > 0)
							{
								// do batch here
								Do_Draw(graphics, batch_acc*6, tex);
								needs_render = false;
							}

							// Remembering the parent lets later quads under it skip the uniform
							// upload; Do_Draw clears it, so the first quad after a flush uploads
							// the matrix again.
							current_parent = q.parent;
							Matrix4 wvp = current_parent.wvp;
							program.SetUniformValue(0, ref wvp);
						}
					}
						
					if(batch_mode)
					{
						// Populate buffer now
						q.PopulateBuffer(ref vertices, ref v_count, ref v_count);
						
						pos_p += 12; //4 vertices * 3 components
						coord_p += 8; //4 uv sets * 2 components
						col_p += 16; //4 verts * 4 components
						transform_p += 16; //4 verts * 4 components
						
						index_p += 6; //for each quad, uses 6 vertices, as its 2 tris
						v_count += 4; //4 per quad
						batch_acc += 1;
						quad_acc += 1;
						
						needs_render = true;
						
						// Example: with BATCH_COUNT at 10, the tenth queued quad triggers a draw
						// of 60 entries and rewinds the cursors for the next ten.
						if(batch_acc == BATCH_COUNT)
						{
							//batch full render to free up space
							Do_Draw(graphics, batch_acc*6, tex);

							needs_render = false;
						}
					}
					else
					{
						// Harsh draw stright away
						q.PopulateBuffer();
						
						// The direct path uploads the parent's matrix for every quad, so quads
						// under different parents draw with the right matrix without batching.
						Matrix4 wvp = q.parent.wvp;
						program.SetUniformValue(0, ref wvp);

						graphics.SetVertexBuffer(0, q.Vertices);
						// The IndexCount of the quad's own buffer is passed as the draw count.
						graphics.DrawArrays(DrawMode.Triangles, 0, q.Vertices.IndexCount);
					}
				}
			}
			
			// Any quads still queued after the loop, fewer than BATCH_COUNT of them, are drawn
			// here; batch_acc at 0 means nothing is pending.
			if(batch_mode)
			{
				if(batch_acc > 0)
				{
					// draw last batch
					Do_Draw(graphics, batch_acc*6, tex);
				}
			}
			
			// Adds the ticks since the last mark; in the direct path this span covers the whole
			// loop.
			cpu_acc += Time.Get_Ticks() - delta;
		}
		
		/// <summary>
		/// Uploads the shared vertex array and draws vertex_count entries, six per queued quad. The
		/// elapsed ticks are split into cpu_acc before the draw call and gpu_acc around it. Every
		/// batch cursor is then rewound, so the next quad starts at slot zero. tex is not read
		/// here; the caller binds the texture.
		/// </summary>
		protected void Do_Draw(GraphicsContext graphics, int vertex_count, int tex)
		{
			vertex_buffer.SetVertices(vertices);
			graphics.SetVertexBuffer(0, vertex_buffer);

			cpu_acc += Time.Get_Ticks() - delta;
			delta = Time.Get_Ticks();

			graphics.DrawArrays(DrawMode.Triangles, 0, vertex_count);

			gpu_acc += Time.Get_Ticks() - delta;
			
			// Counts the draw in the static RenderControl.call_count as well as in this shader's
			// own draw_acc.
			RenderControl.call_count += 1;
			draw_acc += 1;
			
			delta = Time.Get_Ticks();

			batch_acc = 0;
			
			pos_p = 0;
			coord_p = 0;
			col_p = 0;
			transform_p = 0;
			index_p = 0;
			v_count = 0;

			current_parent = null;
		}
	}
}

/*
 * Draws QuadTexture clients, excluding QuadTextureOffScreen, either with one draw per quad or by
 * batching up to BATCH_COUNT quads into a shared indexed vertex buffer. Init sizes every CPU
 * buffer for BATCH_COUNT quads and fills a fixed index pattern, so it must run before Render. In
 * Render, a texture change binds the new texture, and when batching it first flushes the pending
 * quads. A parent change while batching also flushes, then uploads that parent's wvp. Do_Draw
 * uploads the vertices, draws, resets the batch counters, clears current_parent and tallies CPU
 * and GPU ticks.
 */
using System;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core;
using System.Collections.Generic;

namespace Surge
{
	public class TextureShader : BaseShader
	{
        /// <summary>
        /// Quads per batch. Every buffer in Init scales with this value, and indices are ushort, so
        /// 4 * BATCH_COUNT vertices must stay below 65536.
        /// </summary>
        public const int BATCH_COUNT = 10;
        public ShaderProgram batch_program;
        protected TextureVertex [] vertices;
        protected float [] positions_buffer;
        protected float [] coordinates_buffer;
        protected float [] colours_buffer;
        protected float [] transform_buffer;
        protected float [] rotations_buffer;
        protected float [] matrix_buffer_3;
        protected float [] matrix_buffer_4;
        protected ushort [] index_buffer;
        /// <summary>
        /// Parent whose wvp is currently in uniform 0 for the batch; it is reset to null after each
        /// Do_Draw so the next quad uploads its parent's matrix again.
        /// </summary>
        protected IDisplayContainer current_parent;

        /// <summary>
        /// Write offsets into the batch arrays; v_count is the next free slot in vertices and
        /// advances by 4 per quad.
        /// </summary>
        protected int pos_p = 0;
        protected int coord_p = 0;
        protected int col_p = 0;
        protected int transform_p = 0;
        protected int v_count = 0;
        protected ushort index_p = 0;
        protected int batch_acc = 0;

		protected VertexBuffer vertex_buffer;
        protected VertexBuffer matrix_buffer;

        /// <summary>
        /// Tick accumulators from Time.Get_Ticks, reset at the start of each Render: cpu_acc sums
        /// time outside DrawArrays and gpu_acc sums time inside it.
        /// </summary>
        private long delta;
        private long cpu_acc = 0;
        private long gpu_acc = 0;
        private int draw_acc = 0;
        private int quad_acc = 0;


        public TextureShader(ShaderProgram shader_program) : base(shader_program)
        {

        }

        public override void Init()
        {
            program.SetAttributeBinding(0, "a_Position");
            program.SetAttributeBinding(1, "a_Color");
            program.SetAttributeBinding(2, "a_TexCoord");
            program.SetAttributeBinding(3, "a_Transform");
            program.SetAttributeBinding(4, "a_Angle");

            positions_buffer = new float[12*BATCH_COUNT];
            coordinates_buffer = new float[8*BATCH_COUNT];
            colours_buffer = new float[16 * BATCH_COUNT];
			transform_buffer = new float[16 * BATCH_COUNT];
			rotations_buffer = new float[4 * BATCH_COUNT];

			matrix_buffer_3 = new float[16 * BATCH_COUNT];
			matrix_buffer_4 = new float[16 * BATCH_COUNT];

            index_buffer = new ushort[6*BATCH_COUNT];

            vertices = new TextureVertex[4 * BATCH_COUNT];

			int i = 0;
            int index;
			int v;
			// Quad i uses vertices 4i..4i+3 as the triangles (4i, 4i+1, 4i+2) and (4i, 4i+2,
			// 4i+3); for i = 2 these are 8, 9, 10 and 8, 10, 11.
			for(; i < BATCH_COUNT; i++){
				index = i * 6;
				v = i * 4;
				index_buffer[index] = (ushort)(v);
				index_buffer[index + 1] = (ushort)(v + 1);
				index_buffer[index + 2] = (ushort)(v + 2);
				index_buffer[index + 3] = (ushort)(v);
				index_buffer[index + 4] = (ushort)(v + 2);
				index_buffer[index + 5] = (ushort)(v + 3);
			}

			// Five vertex streams in the order of the attribute bindings: position Float3, colour
			// Float4, texcoord Float2, transform Float4 and angle Float.
			vertex_buffer = new VertexBuffer(4*BATCH_COUNT,6*BATCH_COUNT,
                VertexFormat.Float3,
                VertexFormat.Float4,
                VertexFormat.Float2,
                VertexFormat.Float4,
                VertexFormat.Float
                );

			vertex_buffer.SetIndices(index_buffer);
			vertex_buffer.SetVertices(vertices,0,0,4 * BATCH_COUNT);
        }

        public override void Set_WVP(ref Matrix4 wvp)
        {
            program.SetUniformValue(0, ref wvp);
        }

        public override bool Can_Render(IShaderClient client)
        {
            // The off-screen type is also a QuadTexture, so it has to be rejected before the
            // general check.
            if (client is QuadTextureOffScreen) return false;
            return client is QuadTexture;
        }

        public override void Render(GraphicsContext graphics, Camera2D camera, LinkedList<IShaderClient> list, uint flags)
		{
            if (list.Count == 0) return;

            bool batched = true;
            LinkedList<IShaderClient>.Enumerator enumerator;
            int tex_id;
			QuadTexture qt;
			bool force_draw;
			IShaderClient client;
			Matrix4 wvp;


            //	#### Set rendering control settings ####
            //  ------------------------------------------------------------------------

            batched = false;
            cpu_acc = 0L;
            gpu_acc = 0L;
            draw_acc = 0;
            quad_acc = 0;
            // Opens the CPU timing window; Do_Draw closes it and reopens it around each draw.
            delta = Time.Get_Ticks();

            enumerator = list.GetEnumerator();

            // Starting at -1 makes the first drawable quad bind its texture.
            tex_id = -1;

            graphics.SetBlendFunc(BlendFuncMode.Add, BlendFuncFactor.SrcAlpha, BlendFuncFactor.OneMinusSrcAlpha);

			if ((flags & RenderControl.RENDER_FLAG_OFF_SCREEN) != 0)
                graphics.Enable(EnableMode.DepthTest, false);
            else
				graphics.Enable(EnableMode.DepthTest, false);

			force_draw = false;

            while (enumerator.MoveNext())
            {
                client = enumerator.Current;

				if ((client.Render_Flags & flags) == 0)
				{

				}
				else if (client.Can_Render()) // Check if it has a shape inside
				{

					qt = (QuadTexture)client;
                    // Blending is switched on or off for each quad from its blend_enabled field.
                    graphics.Enable(EnableMode.Blend, qt.blend_enabled);

                    if (qt.Texture != tex_id)
					{
						#region DRAW ON: Texture Change
						// When batching, the pending quads are drawn with the old texture before
						// the new one is bound, because one batch draws with a single texture.
						if (batched && batch_acc > 0)
						{
                            #region Do_Draw
                            Do_Draw(graphics, batch_acc * 6, tex_id);
                            #endregion
                            force_draw = false;
						}

                        #region Set New Texture
                        graphics.SetTexture(0, TextureManager.Instance.Get_Texture(qt.Texture));
                        tex_id = qt.Texture;
                        #endregion

						#endregion
					}
                    else if(batched && qt.parent != current_parent)
                    {
						#region DRAW ON: Parent Change
						if (batched && batch_acc > 0)
						{
                            #region Do_Draw
                            Do_Draw(graphics, batch_acc * 6, tex_id);
                            #endregion
                            force_draw = false;
						}

                        #region Set New Parent
                        current_parent = qt.parent;
                        wvp = current_parent.wvp;
                        program.SetUniformValue(0, ref wvp);
                        #endregion

                        #endregion
                    }
					#region DRAW ON: Do Batch Draw
					if (batched)
					{
                        #region Batching (Add before draw)
                        // The quad writes its four vertices into the shared array starting at
                        // v_count, and the other offsets advance by one quad's float counts.
                        qt.PopulateBuffer(ref vertices, ref v_count, ref v_count);
                        pos_p += 12;
                        coord_p += 8;
                        col_p += 16;
                        transform_p += 16;
                        index_p += 6;
                        v_count += 4;
						batch_acc++;
                        quad_acc++;

						#region Check If Buffer is Full
						// After 10 quads the batch is full and is flushed, drawing 10 * 6 = 60
						// index entries.
						if (batch_acc == BATCH_COUNT) force_draw = true;
						if (force_draw)
						{
                            #region Do_Draw
                            Do_Draw(graphics, batch_acc * 6, tex_id);
                            #endregion
                            force_draw = false;
						}
						#endregion

                        #endregion
					}
                    #endregion
					#region DRAW OFF: Individual Draw
					else
					{
                        #region Individual Draw
                        qt.PopulateBuffer();
                        // An individually drawn quad uses its parent's wvp rather than one of its
                        // own.
                        wvp = qt.parent.wvp;
                        program.SetUniformValue(0, ref wvp);
                        graphics.SetVertexBuffer(0, qt.Vertices);
                        graphics.DrawArrays(DrawMode.Triangles, 0, qt.Vertices.IndexCount);
						#endregion
					}
                    #endregion
                }
            }

            #region Check if we have to force state update
			// Flushes whatever partial batch is left after the loop.
			if (batched && batch_acc > 0)
			{
				#region Do_Draw
				Do_Draw(graphics, batch_acc * 6, tex_id);
                #endregion
            }
            #endregion


            cpu_acc += Time.Get_Ticks() - delta;

        }

        /**
         * <summary>Draws batched quads</summary>
         */
        protected void Do_Draw(GraphicsContext graphics, int vertex_count, int tex)
        {
			// The whole vertices array is uploaded, but only the first vertex_count elements are
			// drawn, six per quad, so stale slots past the batch are not drawn.
			vertex_buffer.SetVertices(vertices);
			graphics.SetVertexBuffer(0, vertex_buffer);
			cpu_acc += Time.Get_Ticks() - delta;

            delta = Time.Get_Ticks();
            graphics.DrawArrays(DrawMode.Triangles, 0, vertex_count);
            
			gpu_acc += Time.Get_Ticks() - delta;
			RenderControl.call_count++;
			draw_acc++;

            delta = Time.Get_Ticks();

			// Resetting the counters and current_parent here makes the next quad start a fresh
			// batch and upload its parent's wvp again.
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

using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core;
using System.Collections.Generic;

namespace Surge
{
	/// <summary>
	/// Draws FontPlotter text as textured triangles, one draw call for each plotter.
	/// </summary>
	public class FontShader : BaseShader
	{
		public FontShader(ShaderProgram shader_program) : base(shader_program)
        {
        }

        public override void Init()
        {
            program.SetAttributeBinding(0, "a_Position");
            program.SetAttributeBinding(1, "a_TexCoord");
            program.SetUniformBinding(0, "WorldViewProj");
            program.SetUniformBinding(1, "MaterialColor");
        }

        public override void Set_WVP(ref Matrix4 wvp)
		{
			program.SetUniformValue (0, ref wvp);
		}

        public override bool Can_Render(IShaderClient client)
        {
            return client is FontPlotter;
        }


		public override void Render(GraphicsContext graphics, Camera2D camera, LinkedList<IShaderClient> list, uint flags)
		{
            // An empty list returns early, before any blend or depth state is changed.
            if (list.Count == 0) return;

            LinkedList<IShaderClient>.Enumerator enumerator = list.GetEnumerator();
			int tex_id = -1;

            // Off-screen passes draw opaque with no blending; on-screen passes use standard alpha
            // blending. Depth testing is off in both.
            if ((flags & RenderControl.RENDER_FLAG_OFF_SCREEN) != 0)
            {
                graphics.Enable(EnableMode.Blend, false);
                graphics.Enable(EnableMode.DepthTest, false);
            }
            else
            {
                graphics.Enable(EnableMode.Blend);
                graphics.Enable(EnableMode.DepthTest, false);
                graphics.SetBlendFunc(BlendFuncMode.Add, BlendFuncFactor.SrcAlpha, BlendFuncFactor.OneMinusSrcAlpha);

            }


            while (enumerator.MoveNext())
            {

                IShaderClient client = enumerator.Current;


                // Clients whose flags share no bit with this pass's flags are skipped.
                if((flags & client.Render_Flags)==0){

                }
                else if (client.Can_Render()) // Check if it has a shape inside
                {



                    // Cast assumes the list only holds FontPlotter clients; any other type throws.
                    FontPlotter font_plotter = (FontPlotter)enumerator.Current;

                    Matrix4 wvp = font_plotter.wvp;
                    Set_WVP(ref wvp);

                    // this is not how you want to do it in practice! Performance is not great
                    font_plotter.PopulateBuffer(); // Force a new population of the buffer. We have to do this because the texts wvp matrix has changed and all the pixel locations must be updated.

                    if ((flags & RenderControl.RENDER_FLAG_OFF_SCREEN) != 0)
                    {
                        // In the off-screen pass every channel, alpha included, is scaled by 0.6.
                        program.SetUniformValue(1, (new float []{font_plotter.colour[0] * 0.6f, font_plotter.colour[1] * 0.6f, font_plotter.colour[2] * 0.6f, font_plotter.colour[3] * 0.6f}));
                    }
                    else
                        program.SetUniformValue(1, font_plotter.colour);
                    
					graphics.SetVertexBuffer(0, font_plotter.Vertices);

					// tex_id starts at -1, so the first plotter always binds its font texture.
					if (font_plotter.font_id != tex_id) // Only need to bind texture if it has changed
					{
						graphics.SetTexture(0, FontManager.Instance.Get_Font_Map(font_plotter.font_id).Texture);
						tex_id = font_plotter.font_id;
					}


					graphics.DrawArrays(DrawMode.Triangles, 0, font_plotter.Vertex_Count);



                }
            }


        }
	}
}

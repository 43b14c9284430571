/*
 * Draws LineString clients as line strips. Init binds the position attribute and the matrix and
 * colour uniforms, and Can_Render claims only LineString. Render draws each client whose
 * Render_Flags share a bit with the pass flags and that reports it has something to draw. Blending
 * is off; depth testing is on for screen passes and off for off-screen passes.
 */
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core;
using System.Collections.Generic;

namespace Surge
{
	public class LineShader : BaseShader
	{
        public LineShader(ShaderProgram program) : base(program)
        {
        }

        public override void Init()
        {
            program.SetAttributeBinding(0, "a_Position");
            program.SetUniformBinding(0, "WorldViewProj");
            program.SetUniformBinding(1, "MaterialColor");
        }

        public override void Set_WVP(ref Matrix4 wvp)
        {
            program.SetUniformValue(0, ref wvp);
        }

        public override bool Can_Render(IShaderClient client)
        {
            return client is LineString;
        }

        public override void Render(GraphicsContext graphics, Camera2D camera, LinkedList<IShaderClient> list, uint flags)
        {
            if (list.Count == 0) return;

            LinkedList<IShaderClient>.Enumerator enumerator = list.GetEnumerator();
            graphics.Enable(EnableMode.Blend, false);

            if ((flags & RenderControl.RENDER_FLAG_OFF_SCREEN) != 0)
                graphics.Enable(EnableMode.DepthTest, false);
            else
                graphics.Enable(EnableMode.DepthTest);

            while (enumerator.MoveNext())
            {

                IShaderClient client = enumerator.Current;


                if ((flags & client.Render_Flags) == 0)
                {

                }
                else if (client.Can_Render()) // Check if it has a shape inside
                {

                    // Each line string uploads its own wvp before drawing, so every line costs one
                    // draw call.
                    Matrix4 wvp = client.wvp;
                    LineString line_string = (LineString)enumerator.Current;

                    Set_WVP(ref wvp);

                    // Width and colour come from separate fields for each pass: off_screen_width
                    // and colour for the off-screen pass, screen_width and on_screen_colour
                    // otherwise.
                    if ((flags & RenderControl.RENDER_FLAG_OFF_SCREEN) != 0)
                        graphics.SetLineWidth(line_string.off_screen_width);
                    else
                        graphics.SetLineWidth(line_string.screen_width);


					// The vertex buffer is refilled before it is bound, and num_points is the
					// vertex count passed to DrawArrays.
					client.PopulateBuffer();

                    graphics.SetVertexBuffer(0, client.Vertices);

                    if ((flags & RenderControl.RENDER_FLAG_OFF_SCREEN) != 0)
                        program.SetUniformValue(1, line_string.colour);
                    else
                        program.SetUniformValue(1, line_string.on_screen_colour);

                    graphics.DrawArrays(DrawMode.LineStrip, 0, line_string.num_points);
                    
                }
            }



        }
	}
}

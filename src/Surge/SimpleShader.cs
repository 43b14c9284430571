/*
 * Draws QuadSimple clients as solid-coloured quads, with one draw call each. Render turns depth
 * testing off for off-screen passes and on otherwise, and enables blending with source alpha over
 * one-minus-source-alpha. It then handles each client whose Render_Flags share a bit with the pass
 * flags and whose Can_Render is true: it uploads the client's wvp and colour, refills its buffer
 * and draws it.
 */
using System.Collections.Generic;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;

namespace Surge
{
    public class SimpleShader : BaseShader
    {
        public SimpleShader(ShaderProgram program) : base(program)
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
            return client is QuadSimple;
        }


        public override void Render(GraphicsContext graphics, Camera2D camera, LinkedList<IShaderClient> list, uint flags)
        {
            if (list.Count == 0) return;

            LinkedList<IShaderClient>.Enumerator enumerator = list.GetEnumerator();

            if ((flags & RenderControl.RENDER_FLAG_OFF_SCREEN) != 0)
                graphics.Enable(EnableMode.DepthTest, false);
            else
                graphics.Enable(EnableMode.DepthTest);

            graphics.Enable(EnableMode.Blend);
            graphics.SetBlendFunc(BlendFuncMode.Add, BlendFuncFactor.SrcAlpha, BlendFuncFactor.OneMinusSrcAlpha);

            while (enumerator.MoveNext())
            {

                IShaderClient client = enumerator.Current;


                // Clients with no flag in common with this pass fall into this empty branch and
                // are skipped.
                if ((flags & client.Render_Flags) == 0)
                {

                }
                else if (client.Can_Render()) // Check if it has a shape inside
                {

                    QuadSimple quad = (QuadSimple)enumerator.Current;

                    Matrix4 wvp = quad.wvp;
                    Set_WVP(ref wvp);

                    // this is not how you want to do it in practice! Performance is not great
                    quad.PopulateBuffer(); // Force a new population of the buffer.
                    graphics.SetVertexBuffer(0, quad.Vertices);
                    program.SetUniformValue(1, quad.colour);

                    // Four vertices drawn as a triangle fan form the two triangles of one quad, so
                    // the quad's buffer has to hold its corners in fan order.
                    graphics.DrawArrays(DrawMode.TriangleFan, 0, 4);
                }
            }


        }
    }
}

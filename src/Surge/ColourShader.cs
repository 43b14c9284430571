/*
 * Draws plain coloured quads one client at a time. Each client that matches the pass flags and can
 * render gets its own matrix uploaded, refills its vertex buffer and is drawn as four vertices in
 * a triangle fan. Blending is always on, and depth testing is off only for off-screen passes.
 */
using System.Collections.Generic;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;

namespace Surge
{
	public class ColourShader : BaseShader
	{
		public ColourShader(ShaderProgram program) : base(program)
		{}
		
		public override void Init()
		{
			program.SetAttributeBinding(0, "a_Position");
			program.SetAttributeBinding(1, "a_Color");
			
			// Binds uniform slot 0 to WorldViewProj, the slot that Set_WVP writes.
			program.SetUniformBinding(0, "WorldViewProj");
		}
		
		public override void Set_WVP(ref Matrix4 wvp)
		{
			program.SetUniformValue(0, ref wvp);
		}
		
		public override bool Can_Render(IShaderClient client)
		{
			return client is QuadColour;
		}
		
		public override void Render(GraphicsContext graphics, Camera2D camera, LinkedList<IShaderClient> list, uint flags)
		{
			if(list.Count == 0) return;

			LinkedList<IShaderClient>.Enumerator e = list.GetEnumerator();
			

			if((flags & RenderControl.RENDER_FLAG_OFF_SCREEN) != 0)
				graphics.Enable(EnableMode.DepthTest, false);
			else
				graphics.Enable(EnableMode.DepthTest);
				
			graphics.Enable(EnableMode.Blend);

			graphics.SetBlendFunc(Sce.PlayStation.Core.Graphics.BlendFuncMode.Add,
			                      Sce.PlayStation.Core.Graphics.BlendFuncFactor.SrcAlpha,
			                      Sce.PlayStation.Core.Graphics.BlendFuncFactor.OneMinusSrcAlpha);
			
			while(e.MoveNext())
			{
				IShaderClient client = e.Current;
				
				if((flags & client.Render_Flags) == 0)
				{
					continue;
				}
				
				if(client.Can_Render())
				{
					QuadColour q = (QuadColour)e.Current;
					Matrix4 wvp = q.wvp;
					Set_WVP(ref wvp);
					q.PopulateBuffer();
					graphics.SetVertexBuffer(0, q.Vertices);
					// A fan over four vertices gives the quad's two triangles without an index
					// buffer.
					graphics.DrawArrays(DrawMode.TriangleFan, 0, 4);
				}
			}
		}
	}
}

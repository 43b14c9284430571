/*
 * Draws ParticleContainer clients as triangle lists with depth testing and source-alpha blending.
 * Each container's own WVP matrix is uploaded to uniform 0 before it draws.
 */
using System.Collections.Generic;

using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;

namespace Surge
{
	public class PointShader : BaseShader
	{
		public PointShader (ShaderProgram program) : base(program)
		{
		}
		
		public override void Init()
		{
			program.SetAttributeBinding(0, "a_Position");
			program.SetAttributeBinding(1, "a_Color");
			program.SetUniformBinding(0, "WorldViewProj");
		}
		
		public override void Set_WVP(ref Matrix4 wvp)
		{
			program.SetUniformValue(0, ref wvp);
		}
		
		public override bool Can_Render (IShaderClient client)
		{
			return client is ParticleContainer;
		}
		
		public override void Render(GraphicsContext graphics, Camera2D camera, LinkedList<IShaderClient> list, uint flags)
		{
			if(list.Count == 0) return;
			
			LinkedList<IShaderClient>.Enumerator lenum = list.GetEnumerator();
			
			graphics.Enable(EnableMode.DepthTest);
			graphics.Enable(EnableMode.Blend);
			graphics.SetBlendFunc(BlendFuncMode.Add, BlendFuncFactor.SrcAlpha, BlendFuncFactor.OneMinusSrcAlpha);
			
			while(lenum.MoveNext())
			{
				ParticleContainer pc = (ParticleContainer)lenum.Current;
				if(pc.Can_Render() && (flags & pc.Render_Flags) != 0) 
				{
					// The matrix is copied into a local because Set_WVP takes it by ref.
					Matrix4 wvp = pc.wvp;
					Set_WVP(ref wvp);
					
					pc.PopulateBuffer(flags);
					// Passes carrying RENDER_FLAG_SCREEN draw from Vertices. Any other pass draws
					// from off_screen_buffer.
					if((flags & RenderControl.RENDER_FLAG_SCREEN) != 0)
						graphics.SetVertexBuffer( 0, pc.Vertices);
					else
						graphics.SetVertexBuffer(0, pc.off_screen_buffer);
					// Three vertices are drawn per counted item, so 10 particles give 30 vertices,
					// which is one triangle each.
					graphics.DrawArrays(DrawMode.Triangles,0,pc.Count*3);
				}
			}
		}
	}
}

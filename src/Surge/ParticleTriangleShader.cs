/*
 * Draws each ParticleTriangleContainer in the list that passes its Can_Render and flag checks,
 * with depth testing and blending on. For each container it uploads that container's own matrix,
 * refills its vertex buffer and draws three vertices per live triangle. The texture is rebound
 * only when its id differs from the previous container's.
 */
using System.Collections.Generic;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;

namespace Surge
{
	public class ParticleTriangleShader : BaseShader
	{
		public ParticleTriangleShader(ShaderProgram shader_program) : base(shader_program)
		{}
		
		public override void Init ()
		{
			program.SetAttributeBinding(0, "a_Position");
			program.SetAttributeBinding(1, "a_TexCoord");
			program.SetAttributeBinding(2, "a_Color");
			
			program.SetUniformBinding(0, "WorldViewProj");
		}
		
		public override void Set_WVP (ref Matrix4 wvp)
		{
			program.SetUniformValue(0, ref wvp);
		}
		
		public override bool Can_Render (IShaderClient client)
		{
			return client is ParticleTriangleContainer;
		}
		
		public override void Render (GraphicsContext graphics, Camera2D camera, System.Collections.Generic.LinkedList<IShaderClient> list, uint flags)
		{
			if(list.Count == 0) return;
			
			LinkedList<IShaderClient>.Enumerator e = list.GetEnumerator();
			graphics.Enable(EnableMode.DepthTest);
			graphics.Enable(EnableMode.Blend);
			// tex starts at -1, so the first container drawn always binds its texture.
			int tex = -1;
			
			while(e.MoveNext())
			{
				// The direct cast means every client in this list must be a
				// ParticleTriangleContainer; any other type throws InvalidCastException.
				ParticleTriangleContainer container = (ParticleTriangleContainer)e.Current;
				
				if(container.Can_Render() && (flags & container.Render_Flags) != 0)
				{
					if(container.texture_id != tex){graphics.SetTexture(0, TextureManager.Instance.Get_Texture(container.texture_id));tex = container.texture_id;}
					
					Matrix4 wvp = container.wvp;
					Set_WVP(ref wvp);
					container.PopulateBuffer();
					graphics.SetVertexBuffer(0, container.Vertices);
					graphics.DrawArrays(DrawMode.Triangles, 0, container.Triangle_Count*3);
				}	
			}
		}
	}
}

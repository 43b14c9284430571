using System.Collections.Generic;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;

namespace Surge
{
	/// <summary>
	/// Draws ParticleTriangleContainer triangles with position, UV and colour attributes.
	/// </summary>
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
			int tex = -1;
			
			while(e.MoveNext())
			{
				// The cast assumes every listed client passed Can_Render, so it is a triangle
				// container.
				ParticleTriangleContainer para = (ParticleTriangleContainer)e.Current;
				
				if(para.Can_Render() && (flags & para.Render_Flags) != 0)
				{
					// Binds the texture only when it differs from the last one bound in this pass.
					if(para.texture_id != tex){graphics.SetTexture(0, TextureManager.Instance.Get_Texture(para.texture_id));tex = para.texture_id;}
					
					Matrix4 wvp = para.wvp;
					Set_WVP(ref wvp);
					// Buffers are filled at draw time, so this draws the triangle list as it
					// stands now.
					para.PopulateBuffer();
					graphics.SetVertexBuffer(0, para.Vertices);
					graphics.DrawArrays(DrawMode.Triangles, 0, para.Triangle_Count*3);
				}	
			}
		}
	}
}

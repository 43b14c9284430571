/*
 * Draws QuadTextureOffScreen clients using three texture units: the quad's own texture, the
 * texture at off_screen_id and the quad's mask texture. Set_WVP does nothing because each quad's
 * positions are transformed on the CPU in PopulateBuffer.
 */
using System.Collections.Generic;

using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;

namespace Surge
{
	public class OffScreenTextureShader : BaseShader
	{
		public int off_screen_id;
	
		public OffScreenTextureShader(ShaderProgram shader_program) : base (shader_program){
		}
		
		public override void Init()
		{
			program.SetAttributeBinding(0, "a_Position");
			program.SetAttributeBinding(1, "a_TexCoord");
		}
		
		public override void Set_WVP(ref Matrix4 wvp)
		{
		}
		
		public override bool Can_Render (IShaderClient client)
		{
			return client is QuadTextureOffScreen;
		}
		
		public override void Render(GraphicsContext graphics, Camera2D camera, LinkedList<IShaderClient> list, uint flags)
		{
			// An empty list returns before any render state is changed.
			if(list.Count == 0) return;
			LinkedList<IShaderClient>.Enumerator lenum = list.GetEnumerator();
			int last_texture = -1;
			graphics.Enable(EnableMode.DepthTest, false);
			graphics.Enable(EnableMode.Blend, false);
			
			graphics.SetBlendFunc(BlendFuncMode.Add, BlendFuncFactor.SrcAlpha, BlendFuncFactor.OneMinusSrcAlpha);

			
			while(lenum.MoveNext())
			{
				// The cast throws InvalidCastException for any client that is not a
				// QuadTextureOffScreen.
				QuadTextureOffScreen qt = (QuadTextureOffScreen)lenum.Current;
				
				// A quad is drawn only when it reports itself ready and shares at least one bit
				// with the pass flags.
				if(qt.Can_Render() && (flags & qt.Render_Flags) != 0) 
				{
					Matrix4 wvp = qt.wvp;
					qt.PopulateBuffer();
					graphics.SetVertexBuffer(0, qt.Vertices);
				
					// Unit 0 is rebound only when the texture id differs from the previously drawn
					// quad's. Units 1 and 2 are bound again for every quad.
					if(qt.Texture != last_texture)
					{
						graphics.SetTexture(0, TextureManager.Instance.Get_Texture(qt.Texture));
						last_texture = qt.Texture;
					}
					graphics.SetTexture(1, TextureManager.Instance.Get_Texture(off_screen_id));
					graphics.SetTexture(2, TextureManager.Instance.Get_Texture(qt.masker_id));
					
					graphics.DrawArrays(DrawMode.Triangles, 0, qt.Vertices.IndexCount);
				}
			}
		}
	}
}

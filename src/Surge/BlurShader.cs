/*
 * Draws one full-screen quad, textured with the texture stored under texture_id, using one of
 * three extra programs: a vertical pass, a horizontal pass, or program_c. Init builds the quad's
 * vertex buffer and sets the uniforms. It must run before any render call, because the buffer is
 * created there. Render_V and Render_H first upload a one-pixel step for the current framebuffer
 * and then share Render for the draw. Can_Render returns false for every client.
 */
using System.Collections.Generic;

using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;

namespace Surge
{
	public class BlurShader : BaseShader
	{
		public ShaderProgram program_v, program_h, program_c;
		float[] positions;
		float[] coordinates;
		public int texture_id;
		
		VertexBuffer buffer;
		
		public BlurShader(ShaderProgram shader_program, ShaderProgram v, ShaderProgram h, ShaderProgram c) : base (shader_program){
			program_v = v;
			program_h = h;
			program_c = c;
		}
		
		public override void Init()
		{
			// Corners are already in clip space, from -1 to 1 at depth 0.99, so no WVP matrix is
			// applied. They are listed in order around the quad so that a four-vertex triangle fan
			// covers the screen.
			positions = new float[]{
				-1, 1, 0.99f,
				1, 1, 0.99f,
				1, -1, 0.99f,
				-1, -1, 0.99f
			};
			
			// Each UV pairs with the corner at the same index, so the top-left corner (-1,1)
			// samples (0,1) and the bottom-right corner (1,-1) samples (1,0).
			coordinates = new float[]{
				0.0f, 1.0f,
				1f, 1f,
				1f, 0.0f,
				0.0f,0.0f
			};
			
			buffer = new VertexBuffer(4, VertexFormat.Float3, VertexFormat.Float2);
			buffer.SetVertices(0, positions);
			buffer.SetVertices(1, coordinates);
			
			program.SetAttributeBinding(0, "a_Position");
			program.SetAttributeBinding(1, "a_TexCoord");
			program.SetUniformBinding(0, "V");
			program.SetUniformBinding(1, "blurSize_h");
			program.SetUniformBinding(2, "blurSize_v");
			program.SetUniformBinding(3, "strength");
			program.SetUniformBinding(4, "over");
			program.SetUniformBinding(5, "mult");
			program.SetUniformBinding(6, "damp");
			
			// These two programs take only one blur size each, so their uniform indices are
			// shifted down by one from the main program. Index 0 is the step that Render_V or
			// Render_H uploads on every call.
			program_v.SetUniformBinding(0, "blurSize_v");
			program_v.SetUniformBinding(1, "strength");
			program_v.SetUniformBinding(2, "over");
			program_v.SetUniformBinding(3, "mult");
			program_v.SetUniformBinding(4, "damp");
			
			program_h.SetUniformBinding(0, "blurSize_h");
			program_h.SetUniformBinding(1, "strength");
			program_h.SetUniformBinding(2, "over");
			program_h.SetUniformBinding(3, "mult");
			program_h.SetUniformBinding(4, "damp");
			
			// Strength, over, mult and damp get the same four constants in program, program_v and
			// program_h. program_c gets no uniforms here.
			program.SetUniformValue(3, 0.9f);
			program.SetUniformValue(4, 1.1f);
			program.SetUniformValue(5, 0.946f);
			program.SetUniformValue(6, 0.01f);
			
			program_v.SetUniformValue(1, 0.9f);
			program_v.SetUniformValue(2, 1.1f);
			program_v.SetUniformValue(3, 0.946f);
			program_v.SetUniformValue(4, 0.01f);
			
			program_h.SetUniformValue(1, 0.9f);
			program_h.SetUniformValue(2, 1.1f);
			program_h.SetUniformValue(3, 0.946f);
			program_h.SetUniformValue(4, 0.01f);
		}
		
		public override bool Can_Render (IShaderClient client)
		{
			return false;
		}
		
		public void Render_V(GraphicsContext graphics, Camera2D camera, LinkedList<IShaderClient> list, uint flags)
		{
			graphics.SetShaderProgram(program_v);
			// The step is one pixel as a fraction of the framebuffer height. For example, a height
			// of 544 gives 1/544, about 0.00184.
			program_v.SetUniformValue(0, 1f/graphics.GetFrameBuffer().Height);
			Render(graphics, camera, list, flags);
		}
		public void Render_H(GraphicsContext graphics, Camera2D camera, LinkedList<IShaderClient> list, uint flags)
		{
			graphics.SetShaderProgram(program_h);
			program_h.SetUniformValue(0, 1f/graphics.GetFrameBuffer().Width);
			Render(graphics, camera, list, flags);
		}
		public void Render_Clear(GraphicsContext graphics, Camera2D camera, LinkedList<IShaderClient> list, uint flags)
		{
			graphics.SetShaderProgram(program_c);
			Render(graphics, camera, list, flags);
		}
		
		/// <summary>
		/// Camera, list and flags are ignored. The quad is drawn once with whichever program is
		/// current, so a direct call uses the program set by an earlier caller. Depth test and
		/// blending are off, so the quad overwrites the target.
		/// </summary>
		public override void Render(GraphicsContext graphics, Camera2D camera, LinkedList<IShaderClient> list, uint flags)
		{
			Texture2D tex = TextureManager.Instance.Get_Texture(texture_id);
			graphics.SetVertexBuffer(0, buffer);
			graphics.SetTexture(0, tex);
			
			graphics.Enable (EnableMode.DepthTest, false);
			graphics.Enable(EnableMode.Blend, false);
			graphics.DrawArrays(DrawMode.TriangleFan, 0, 4);
		}
	}
}

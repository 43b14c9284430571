/*
 * The vertex buffer holds three streams: Float4 positions already multiplied by wvp, texture UVs,
 * and mask coordinates. PopulateBuffer recomputes the transformed positions only while calc_p_out
 * is set, then re-uploads positions, UVs and indices.
 */
using System;

using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;

namespace Surge
{
	/// <summary>
	/// A textured quad with a third vertex stream of mask coordinates, drawn by the shader
	/// registered as ID_OFF.
	/// </summary>
	public class QuadTextureOffScreen : QuadTexture
	{
		public int masker_id;
		
		float[] mask_coords;
		public float rgb_mult = 1;
		public float a_mult = 0.1f;
		
		public QuadTextureOffScreen(){
			Shader = ShaderDefinitions.ID_OFF;
		}
		
		public void Set_Mask_Ratio(float width, float height)
		{
			// Mask coordinates scale from the quad's corners. With the default (1,1) the whole
			// mask is spanned, while (0.5,1) maps the quad onto the left half of the mask.
			mask_coords = new float[]{
				0.0f, 0.0f,
				width, 0.0f,
				width, height,
				0.0f, height
			};
			vertices.SetVertices(2, mask_coords);
		}
		
		protected override void CreateBuffer()
		{
			// The buffer has 4 vertices and 6 indices, which is two triangles.
			vertices = new VertexBuffer(4, 6, VertexFormat.Float4, VertexFormat.Float2, VertexFormat.Float2);
			Set_Mask_Ratio(1f,1f);
		}
		
		public override void PopulateBuffer()
		{
			colour.CopyTo(col_out, 0);
			colour.CopyTo(col_out, 4);
			colour.CopyTo(col_out, 8);
			colour.CopyTo(col_out, 12);
			
			
			if(calc_p_out)
			{
				// The flag is cleared before the transform, so later calls reuse p_out until
				// something sets it again.
				calc_p_out = false;
				for(int i=0;i<4;i++)
				{
					Vector4 pos = wvp * new Vector4(positions[i*3],positions[i*3+1],positions[i*3+2], 1.0f);
					int off = i*4;
					// All four components are stored, including W, so the GPU performs the
					// perspective divide.
					p_out[off] = pos.X;
					p_out[off+1] = pos.Y;
					p_out[off+2] = pos.Z;
					p_out[off+3] = pos.W;
				}
				
			}
			
			
			vertices.SetVertices(0, p_out);
			vertices.SetVertices(1, coordinates);
			vertices.SetIndices(indices);
		}
	}
}

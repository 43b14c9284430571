/*
 * Describes a texture's size and the UV rectangle of each frame. The two-size constructors make
 * one frame covering the whole texture. The frame-size constructor cuts the texture into a grid
 * and numbers frames row by row from the top-left. JTexture bundles an id, its info and the loaded
 * Texture2D.
 */
using System;

using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;

namespace Surge
{
	public class TextureInfo
	{
		public TextureType type;
		public TextureWrapMode wrap;
		public int frame_count;
		public int sheet_columns;
		public int sheet_rows;
		
		public int width;
		public int height;
		public int frame_width;
		public int frame_height;
		
		public float u_off;
		public float v_off;
		
		public FrameUV[] frames;
		
		public TextureInfo ()
		{
		}
		
		public TextureInfo(int width, int height) : this(width, height, TextureWrapMode.ClampToEdge)
		{
		}
		
		public TextureInfo(int width, int height, TextureWrapMode wrap_mode)
		{
			frame_width = this.width = width;
			frame_height = this.height = height;
			type = TextureType.TYPE_TEXTURE;
			wrap = wrap_mode;
			u_off = 1;
			v_off = 1;
			sheet_columns = 1;
			sheet_rows = 1;
			frame_count = 1;
			
			frames = new FrameUV[1];
			frames[0].u0 = 0f;
			frames[0].u1 = 1f;
			frames[0].v0 = 0f;
			frames[0].v1 = 1f;
			
			Console.WriteLine("new texture info {0} {1}",width,height);
		}
		
		public TextureInfo(int width, int height, int frame_width, int frame_height, int frame_count = 0)
		{
			this.width = width;
			this.height = height;
			this.frame_width = frame_width;
			this.frame_height = frame_height;
			// Each frame covers a fraction of the texture's width and height. For example, 256×128
			// with 64×64 frames gives u_off 0.25 and v_off 0.5, so 4 columns and 2 rows make 8
			// frames.
			u_off = (float)frame_width / width;
			v_off = (float)frame_height / height;
			sheet_columns = Math.Max(1,(int)FMath.Floor(1f/u_off));
			sheet_rows = (int)FMath.Floor(1f/v_off);
			wrap = TextureWrapMode.ClampToEdge;
			// A frame_count of 0 or less means every full cell of the grid; Math.Max keeps at
			// least one column and one frame when a frame is larger than the texture.
			this.frame_count = frame_count > 0? frame_count : Math.Max(1,sheet_columns*sheet_rows);
			// This tests the argument, not the field, so the type is set to TYPE_SHEET only when
			// the caller passes more than one frame explicitly.
			if(frame_count > 1)
			{
				type = TextureType.TYPE_SHEET;
			}
			
			frames = new FrameUV[this.frame_count];
			for(int i=0;i<this.frame_count;i++)
			{
				// For example, frame 5 with 4 columns lands at column 1, row 1, which is u 0.25 to
				// 0.5 and v 0.5 to 1.0.
				int col = i%sheet_columns;
				int row = i/sheet_columns;
				
				frames[i].u0 = col*u_off;
				frames[i].v0 = row*v_off;
				frames[i].u1 = (col+1)*u_off;
				frames[i].v1 = (row+1)*v_off;
			}
		}
	}
	
	public class JTexture
	{
		public int id;
		public TextureInfo info;
		public Texture2D texture;
		
		public JTexture ()
		{
		}
	}
}

/*
 * Keeps clients in insertion order and hands the whole list to its shader in one call. shader must
 * be assigned before Render is called on a non-empty list.
 */
using System;
using System.Collections.Generic;

using Sce.PlayStation.Core.Graphics;

namespace Surge
{
	public class RenderList
	{
		protected LinkedList<IShaderClient> render_list;
		public BaseShader shader;
		
		public RenderList ()
		{
			render_list = new LinkedList<IShaderClient>();
		}

		public virtual void Add(IShaderClient shader_child)
		{
			render_list.AddLast(shader_child);
		}
		
		public virtual bool Remove(IShaderClient shader_child)
		{
			return render_list.Remove(shader_child);
		}
		
		public virtual bool Contains(IShaderClient shader_child)
		{
			return render_list.Contains(shader_child);
		}
		
		public virtual void Render(GraphicsContext graphics, Camera2D camera, uint flags)
		{
			// An empty list skips both the program switch and the draw.
			if(render_list.Count == 0) return;
			//set current shader
			shader.Set_Program(graphics);
			//render
			shader.Render(graphics, camera, render_list, flags);
		}
	}
}

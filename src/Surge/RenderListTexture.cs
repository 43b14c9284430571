/*
 * Sorts clients by texture so each shader.Render call receives quads that share one texture.
 * QuadTexture clients without varying_texture go into one list per texture id. Everything else
 * goes to the base list. Render draws the base list first and then each non-empty texture group.
 */
using System;
using System.Collections.Generic;

using Sce.PlayStation.Core.Graphics;

namespace Surge
{
	public class RenderListTexture : RenderList
	{
		protected Dictionary<int, LinkedList<IShaderClient>> texture_lists;
		
		public RenderListTexture ()
		{
			texture_lists = new Dictionary<int, LinkedList<IShaderClient>>();
		}

		public override void Add(IShaderClient shader_child)
		{
			if(shader_child is QuadTexture)
			{
				QuadTexture qt = (QuadTexture)shader_child;
				// The group key is the texture at the time of Add. If qt.Texture changes
				// afterwards, Contains and Remove look under the new id, and when that key is
				// absent they fall back to the base list.
				if(qt.varying_texture == false)
				{
					if(texture_lists.ContainsKey(qt.Texture) == false)
					{
						texture_lists.Add(qt.Texture, new LinkedList<IShaderClient>());
					}
					texture_lists[qt.Texture].AddLast(shader_child);
				} else {
					base.Add(shader_child);
				}
			} else {
				base.Add(shader_child);
			}
		}
		
		public override bool Contains(IShaderClient shader_child)
		{
			if(shader_child is QuadTexture)
			{
				QuadTexture qt = (QuadTexture)shader_child;
				if(qt.varying_texture == false)
				{
					if(texture_lists.ContainsKey(qt.Texture) == false)
					{
						return base.Contains(shader_child);
					}
					return texture_lists[qt.Texture].Contains(shader_child);
				} else {
					return base.Contains(shader_child);
				}
			}
			return base.Contains(shader_child);
		}
		
		public override bool Remove(IShaderClient shader_child)
		{
			if(shader_child is QuadTexture)
			{
				QuadTexture qt = (QuadTexture)shader_child;
				if(qt.varying_texture == false)
				{
					if(texture_lists.ContainsKey(qt.Texture) == false)
					{
						return base.Remove(shader_child);
					}
					// Groups left empty by Remove stay in the dictionary and are skipped in
					// Render.
					return texture_lists[qt.Texture].Remove(shader_child);
				} else {
					return base.Remove(shader_child);
				}
			}
			return base.Remove(shader_child);
		}
		
		public override void Render(GraphicsContext graphics, Camera2D camera, uint flags)
		{
			base.Render(graphics, camera, flags);
			// base.Render returns early without setting the program when its own list is empty, so
			// the program is set here if it is not already current.
			if(graphics.GetShaderProgram() != shader.program)
				shader.Set_Program(graphics);
			Dictionary<int, LinkedList<IShaderClient>>.Enumerator lenum = texture_lists.GetEnumerator();
			while(lenum.MoveNext())
			{
				if(lenum.Current.Value.Count > 0)
				{
					shader.Render(graphics, camera, lenum.Current.Value, flags);
				}
			}
		}
	}
}

/*
 * Contract for items that own a VertexBuffer and refill it through PopulateBuffer before shaders
 * draw it.
 */
using System;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Imaging;

namespace Surge
{
	public interface IVertexDisplay : IDisposable, IWVPProvider
	{
		VertexBuffer Vertices { get; }
		void PopulateBuffer();
	}
}

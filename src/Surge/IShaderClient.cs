/*
 * Contract for drawable items handed to shaders: a shader id, render flag bits that shaders AND
 * with a pass's flags, and a Can_Render check.
 */
using System;

using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Imaging;

namespace Surge
{
	public interface IShaderClient : IVertexDisplay, IDisposable, IWVPProvider, IBucket, IResetable
	{
		int Shader { get; set; }
		uint Render_Flags { get; set; }
		
		bool Do_Render { get; set; }
		
		bool Can_Render();
	}
}

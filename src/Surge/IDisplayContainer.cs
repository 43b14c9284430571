/*
 * Contract for a display node that holds indexed children, reports when they are added or removed,
 * and runs a Pre_Render pass with a camera.
 */
using Sce.PlayStation.Core;

namespace Surge
{
	public interface IDisplayContainer : IDisplay, IWVPProvider, ITouchClientContainer
	{
		DisplayList root { get; }
		
		int Child_Count { get; }
		
		IDisplay Get_Child(int index);
		
		bool Child_Added(IDisplay child);
		bool Child_Removed(IDisplay child);
		
		int Pre_Render(Camera2D camera, bool do_render, bool do_matrices);
	}
}

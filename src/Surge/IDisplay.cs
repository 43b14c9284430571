/*
 * Contract for display-tree nodes: a parent container, dirty, visible and depth values, a
 * transform matrix, and touch positions looked up by touch id or by pixel position.
 */
using Sce.PlayStation.Core;

namespace Surge
{
	public interface IDisplay : IWVPProvider
	{
		void Added_To_Root();
		void Removed();
		
		IDisplayContainer parent { get; set; }
		bool Dirty { get; set; }
		bool Visible { get; set; }
		int Depth { get; set; }
		
		Vector2 Get_Touch_Position_Local(int touch_id);
		Vector2 Get_Touch_Position_Local(Vector2 pixel_position);
		
		Matrix4 transform { get; set; }
	}
}

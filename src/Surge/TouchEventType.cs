/*
 * Names the touch event phases and the only hit-test kind, Triangles.
 */
using Sce.PlayStation.Core;

namespace Surge
{
	public enum TouchEventType
	{
		TOUCH_DOWN,
		TOUCH_MOVE,
		TOUCH_MOVE_OVER,
		TOUCH_MOVE_OUT,
		TOUCH_UP,
		TOUCH_TAP
	}

	public enum TouchHitType
	{
		Triangles
	}
}

/*
 * Contract for objects that receive touch events and expose a hit type and a float array of touch
 * points.
 */
using Sce.PlayStation.Core;

namespace Surge
{
	public interface ITouchClient
	{
		void Dispatch_Touch_Event(TouchEventArgs args);
		
		bool touch_enabled { get; set; }
		TouchHitType touch_type { get; }
		float[] touch_points { get; }
	}
}

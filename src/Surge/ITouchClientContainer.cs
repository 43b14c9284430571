/*
 * Contract for containers with a settable touch_children_enabled flag.
 */
using Sce.PlayStation.Core;

namespace Surge
{
	public interface ITouchClientContainer
	{
		bool touch_children_enabled { get; set; }
	}
}

/*
 * Holds one frame's texture rectangle, u0 to u1 horizontally and v0 to v1 vertically.
 */
namespace Surge
{
	public struct FrameUV
	{
		public float u0;
		public float u1;
		public float v0;
		public float v1;
	}
}

/*
 * Selects an axis, with X, Y and Z numbered 0 to 2.
 */
namespace Surge
{
public enum QuadAxis
	{
		X = 0,
		Y = 1,
		Z = 2
	}
}

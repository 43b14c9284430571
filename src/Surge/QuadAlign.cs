/*
 * Alignment values in which Left, Bottom and Min share 1 and Right, Top and Max share 2, so
 * comparisons can't tell them apart.
 */
namespace Surge
{
	public enum QuadAlign
	{
		Centre = 0,
		Left = 1,
		Right = 2,
		
		Top = 2,
		Bottom = 1,
		
		Min = 1,
		Max = 2,
		
		None = 3
	}
}

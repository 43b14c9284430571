// Stand-in of the device runtime (GameEngine2D's Bounds2): called members only.
using Sce.PlayStation.Core;

namespace Sce.PlayStation.HighLevel.GameEngine2D.Base
{
	public struct Bounds2
	{
		public Vector2 Min, Max;
		public static readonly Bounds2 Zero = new Bounds2(Vector2.Zero, Vector2.Zero);

		public Bounds2(Vector2 min, Vector2 max) { Min = min; Max = max; }

		public Vector2 Point00 { get { return Min; } }
		public Vector2 Point10 { get { return new Vector2(Max.X, Min.Y); } }
		public Vector2 Point01 { get { return new Vector2(Min.X, Max.Y); } }
		public Vector2 Point11 { get { return Max; } }
	}
}

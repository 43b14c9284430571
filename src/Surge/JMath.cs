/*
 * Static math helpers. A lazily created shared Random is scaled into ranges, and there are
 * clamping, linear remapping and the 2D cross product. A segment intersection test is built on
 * that cross product, and a point-in-triangle test uses barycentric weights.
 */
using System;
using System.Linq;
using Sce.PlayStation.Core;

namespace Surge
{
    public class JMath
    {
        /// <summary>
        /// Degrees per radian, 360 / 2π ≈ 57.2958; multiply a radian angle by it to get degrees.
        /// </summary>
        public const float RAD_TO_DEG = 360f / (FMath.PI * 2f);
        private static Random random = null;

        public JMath()
        {
        }
		public static float Random() {
			return Get_Random ();
		}
        public static int RandomI(int range) {
            return (int) (Get_Random () * range);
        }
        public static float Random(float range) {
            return Get_Random () * range;
        }
        public static float Random(float min, float max) {
           return min + Get_Random () * (max - min);
        }
        /// <summary>
        /// The Random is created on first use, so every overload draws from one shared sequence.
        /// </summary>
        private static float Get_Random() {
            if (random == null)
                random = new Random();
            return (float) random.NextDouble();
        }
        public static float Clamp(float val)
        {
            return FMath.Max(0f, FMath.Min(val, 1.0f));
        }
        public static float Clamp(float val, float min, float max)
        {
            return FMath.Max(min, FMath.Min(val, max));
        }
        public static float Map(float val, float u1, float u2, float v1, float v2)
        {
            // Linear remap of val from [u1,u2] to [v1,v2] without clamping, e.g. Map(5, 0, 10,
            // 100, 200) = 100 + 0.5 * 100 = 150.
            return v1 + ((val - u1) / (u2 - u1) * (v2 - v1));
        }
        public static double Map(double val, double u1, double u2, double v1, double v2)
        {
			return v1 + ((val - u1) / (u2 - u1) * (v2 - v1));
        }
        public static float Vector2_Cross(Vector2 A, Vector2 B)
	    {
            return A.X * B.Y - B.X * A.Y;
	    }
        /// <summary>
        /// v is the fraction along p1→p2 and u the fraction along p3→p4. Example p1(0,0), p2(2,0),
        /// p3(1,-1), p4(1,1): cross(c,a) = -4, u = v = 0.5, meeting at (1,0). Parallel segments
        /// give infinity or NaN here, so the range checks fail.
        /// </summary>
        public static bool Vector_Intersection(Vector2 p1, Vector2 p2, Vector2 p3, Vector2 p4, out float u, out float v)
        {
            bool intersects = false;
            Vector2 a = p2 - p1;
            Vector2 b = p1 - p3;
            Vector2 c = p4 - p3;
            float inv = 1/JMath.Vector2_Cross(c, a);
            u = JMath.Vector2_Cross(b, a) * inv;
			v = JMath.Vector2_Cross(b, c) * inv;
            if (0 <= u && u <= 1) if (0 <= v && v <= 1) intersects = true;
            return intersects;
        }
        public static bool Barycentric(ref Vector2 p0, ref Vector2 p1, ref Vector2 p2, ref Vector2 pos)
	    {
		    return JMath.Barycentric(new Vector2(p2.X - p0.X, p2.Y - p0.Y), new Vector2(p1.X - p0.X, p1.Y - p0.Y), new Vector2(pos.X - p0.X, pos.Y - p0.Y));
	    }

	    /// <summary>
	    /// u weights v0 (p2 - p0) and v weights v1 (p1 - p0). The test u + v &lt; 1 is strict, so
	    /// points on the p1-p2 edge count as outside.
	    /// </summary>
	    public static bool Barycentric(Vector2 v0, Vector2 v1, Vector2 v2)
	    {
		    float d00 = Vector2.Dot(v0, v0);
		    float d01 = Vector2.Dot(v0, v1);
		    float d02 = Vector2.Dot(v0, v2);
		    float d11 = Vector2.Dot(v1, v1);
		    float d12 = Vector2.Dot(v1, v2);
		    float d = 1 / (d00 * d11 - d01 * d01);
		    float u = (d11 * d02 - d01 * d12) * d;
		    float v = (d00 * d12 - d01 * d02) * d;
		    return u >= 0 && v >= 0 && u + v < 1;
	    }
    }
}

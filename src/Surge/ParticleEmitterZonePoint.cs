/*
 * A zero-size emitter zone: the plain, edge and centre position queries all return the same point,
 * (centre_x, centre_y).
 */
using Sce.PlayStation.Core;

namespace Surge
{
	public class ParticleEmitterZonePoint : ParticleEmitterZone
	{
		public float centre_x;
		public float centre_y;

		public override Vector2 Get_Position()
		{
			return new Vector2(centre_x, centre_y);
		}
		
		public override Vector2 Get_Position_Edge()
		{
			return new Vector2(centre_x, centre_y);
		}
		
		public override Vector2 Get_Position_Centre()
		{
			return new Vector2(centre_x, centre_y);
		}
	}
}

/*
 * Point particle type; the manager pools and recycles it by this type.
 */
using Sce.PlayStation.HighLevel.GameEngine2D;

namespace Surge
{
	public class ParticlePoint : ParticleBase
	{
		public ParticlePoint ()
		{
		}
	}
}

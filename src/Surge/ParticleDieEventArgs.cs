/*
 * Carries the dead particle from a container to die-event handlers.
 */
using System;

namespace Surge
{
	public class ParticleDieEventArgs : EventArgs
	{
		public ParticleBase particle;

		public ParticleDieEventArgs(ParticleBase particle)
		{
			this.particle = particle;
		}
	}
}

/*
 * Holds up to 50 animated particles in a slot table indexed by particle id, and keeps their quads
 * as children of one display container. Init must run first, because it creates the table. Update
 * updates each occupied slot; when a particle dies, Update frees its slot, removes its quad and
 * raises particle_die_handler with that particle.
 */
using System;
using Sce.PlayStation.Core;

namespace Surge
{
	public class ParticleAnimContainer
	{
		public event EventHandler<ParticleDieEventArgs> particle_die_handler;

		private DisplayContainer container;
		private ParticleBase[] particle_list;

		private int particle_count = 0;

		public ParticleAnimContainer ()
		{}

		public void Init(DisplayContainer display_container)
		{
			particle_list = new ParticleBase[50];
			container = display_container;
		}

		public void Add_Particle(ParticleAnim particle)
		{
			// The id must be between 0 and 49; an id that is already in use overwrites that slot.
			particle_list[particle.id] = particle;
			container.Add_Child(particle.quad);
			particle_count += 1;
		}

		public void Update()
		{
			for(int i=0; i<50; i+=1)
			{
				if(particle_list[i] != null)
				{
					ParticleBase part = particle_list[i];

					part.Update();

					if(part.die)
					{
						particle_list[i] = null;
						container.Remove_Child(((ParticleAnim)part).quad);
						particle_count -= 1;

						if(particle_die_handler != null)
							particle_die_handler(this, new ParticleDieEventArgs(part));
					}
				}
			}
		}
	}
}

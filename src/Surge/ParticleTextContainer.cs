/*
 * Keeps live text particles in an array indexed by id, and attaches each one's FontPlotter to a
 * display container while it lives. Update steps every particle; a dead one is cleared, detached
 * and reported through particle_die_handler so the manager can recycle it. Both Remove methods
 * only set die, so the removal happens at the next Update.
 */
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Environment;
using Debug = System.Diagnostics.Debug;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;

using Sce.PlayStation.HighLevel.GameEngine2D;

namespace Surge
{
	public class ParticleTextContainer
	{
		public event EventHandler<ParticleDieEventArgs> particle_die_handler;
		
		DisplayContainer container;
		private ParticleBase[] particle_list;
		private int particle_count = 0;
		
		public ParticleTextContainer ()
		{

		}

		public void Init(DisplayContainer display_container)
		{
			particle_list = new ParticleBase[ParticleManager.MAX_TEXT_PARTICLES];
			container = display_container;
		}
		
		public void Add_Particle(ParticleText particle)
		{
			particle_list[particle.id] = particle;
			container.Add_Child(particle.field);
			particle_count ++;
	    }

		public void Remove_Particles_For_Emitter(ParticleEmitter emitter)
		{
			for (int i = 0; i < ParticleManager.MAX_TEXT_PARTICLES; i ++)
			{
				if (particle_list[i] != null)
				{
					bool kill = false;
					// Matches by reference, so only particles spawned by this exact emitter are
					// marked.
					if (particle_list[i].emitter == emitter) kill = true;

					if (kill) particle_list[i].die = true;
				}
			}
		}

		public void Remove_Particles()
		{
			for (int i = 0; i < ParticleManager.MAX_TEXT_PARTICLES; i ++)
			{
				if (particle_list[i] != null)
				{
					particle_list[i].die = true;
				}
			}
		}
		
		public void Update()
		{
			for (int i = 0; i < ParticleManager.MAX_TEXT_PARTICLES; i ++)
			{
				if (particle_list[i] != null)
				{
					ParticleBase particle = particle_list[i];
					particle.Update();
					if (particle.die == true)
					{
						particle_list[i] = null;
						// The cast holds because Add_Particle accepts only ParticleText.
						container.Remove_Child(((ParticleText)particle).field);
						particle_count --;
						if (particle_die_handler != null) particle_die_handler(this, new ParticleDieEventArgs(particle));
					}
				}
			}
		}
	}
}

/*
 * Owns the particle system: pools of point, text and animation particles, a stack of free ids for
 * each kind, the emitter list and one container per kind. Each Add_Particle_* takes a pooled
 * object and a free id, configures the object and hands it to the matching container, which stores
 * it at slot id. When a container reports a death, Particle_Die pushes the id back and returns the
 * object to its pool. Init must run before any other call. Update steps the emitters before the
 * containers, so particles spawned this frame also move this frame.
 */
using System;
using System.Collections.Generic;
using Sce.PlayStation.Core;

namespace Surge
{	
	public class ParticleManager
	{
		/// <summary>
		/// These caps size the id stacks, the pools, the container arrays and the vertex buffers.
		/// </summary>
		public const int MAX_PARTICLES = 800;
		public const int MAX_TEXT_PARTICLES = 50;
		public const int MAX_ANIM_PARTICLES = 20;
		
		/// <summary>
		/// Free ids are pushed in reverse, so they come out 0, 1, 2 and so on. An id leaves on
		/// spawn and returns on death, so live particles never share one.
		/// </summary>
		private Stack <int> particle_indices;
		
		private Stack <int> particle_text_indices;
		
		private Stack <int> particle_anim_indices;

		private LinkedList<ParticleEmitter> emitters;
		
		private DisplayContainer container;
		
		private ParticleContainer p_container;
		private ParticleTextContainer t_container;
		private ParticleTriangleContainer tri_container;
		private ParticleAnimContainer anim_container;

		private DisplayBucket <ParticlePoint> point_pool;
		private DisplayBucket <ParticleText> text_pool;
		private DisplayBucket <ParticleAnim> anim_pool;

		public ParticleTriangleContainer Triangles
		{
			get {return tri_container;}
		}

		public ParticleManager ()
		{

		}

		public void Init(DisplayContainer container, DisplayContainer over_container) 
		{

			this.container = container;

			particle_indices = new Stack<int> (MAX_PARTICLES);
			particle_text_indices = new Stack <int>(MAX_TEXT_PARTICLES);
			particle_anim_indices = new Stack <int>(MAX_ANIM_PARTICLES);

			emitters = new LinkedList<ParticleEmitter>();
			
			for (int i = MAX_PARTICLES-1; i >= 0; i--)
			{
				particle_indices.Push(i);
			}
			for (int i = MAX_TEXT_PARTICLES-1; i >= 0; i--)
			{
				particle_text_indices.Push(i);
			}
			for (int i = MAX_ANIM_PARTICLES-1; i >= 0; i--)
			{
				particle_anim_indices.Push(i);
			}

			point_pool = new DisplayBucket<ParticlePoint> (MAX_PARTICLES);
			text_pool = new DisplayBucket<ParticleText> (MAX_TEXT_PARTICLES);
			anim_pool = new DisplayBucket<ParticleAnim> (MAX_ANIM_PARTICLES);

			//Init containers;
			p_container = new ParticleContainer();
			// The handler is subscribed before Init so that no death goes unreported; the triangle
			// container gets no handler.
			p_container.particle_die_handler += Particle_Die;
			p_container.Init();
			container.Add_Child(p_container);

			t_container = new ParticleTextContainer();
			t_container.particle_die_handler += Particle_Die;
			// Text particles are not a child themselves; each one's FontPlotter is added to this
			// container while it is alive.
			t_container.Init(container);

			tri_container = new ParticleTriangleContainer();
			tri_container.Init();
			container.Add_Child(tri_container);

			anim_container = new ParticleAnimContainer();
			anim_container.particle_die_handler += Particle_Die;
			anim_container.Init(over_container);
		}

		public void Update()
		{
			//Update the emitters.
			LinkedList<ParticleEmitter>.Enumerator elist_en = emitters.GetEnumerator();
			while (elist_en.MoveNext())
			{
				ParticleEmitter emitter = elist_en.Current;
				emitter.Update();
			}
			//Update the containers.
			p_container.Update();
			t_container.Update();
			tri_container.Update();
			anim_container.Update();
		}

		public void Add_Emitter(ParticleEmitter emitter)
		{
			// The Contains check makes a second add a no-op, so an emitter is never updated twice
			// per frame.
			if (!emitters.Contains(emitter))
			{
				emitter.Add(this);
				emitters.AddLast(emitter);
			}
		}

		public void Remove_Emitter(ParticleEmitter emitter)
		{
			if (emitters.Contains(emitter))
			{
				emitter.Remove();
				emitters.Remove(emitter);
			}
		}

		public void Add_Particle_Point(float px, float py, float vx, float vy, 
		                         float damp, float life, uint color = uint.MaxValue)
		{
			// When no id is free, the request is dropped without notice.
			if (particle_indices.Count > 0)
			{
				ParticlePoint particle = point_pool.Get();
				particle.id = particle_indices.Pop();
				// Reset leaves id alone, so the id assigned just above survives it.
				particle.Reset();
				particle.life = life;
				particle.x = px;  particle.y = py;
				particle.vel_x = vx; particle.vel_y = vy;
				particle.damping = damp;
				// Point size is random between 1 and 1.4.
				particle.size = JMath.Random(1f, 1.4f);
				particle.Set_Colour(color);
			
				p_container.Add_Particle(particle);
			}
			else
			{
			}
		}

		public void Add_Particle_String(ParticleEmitter emitter, string text, 
		                               int font, float px, float py, float vx, 
		                               float vy, float damp, float life, float scale = 0.5f, 
		                               uint colour = uint.MaxValue, bool pop = true)
		{
			// A spawn needs both a free id and a pooled object; otherwise the text is dropped.
			if ((particle_text_indices.Count>0)&&(text_pool.Count > 0))
			{
				ParticleText particle = text_pool.Get();
				particle.id = particle_text_indices.Pop();
				particle.emitter = emitter;
				particle.field.font_id = font;
				particle.field.Set_String(text);
				particle.field.Set_Colour(colour);
				particle.Scale = scale;
				particle.life = life;
				particle.x = px;  particle.y = py;
				particle.vel_x = vx; particle.vel_y = vy;
				particle.damping = damp;
				particle.pop = pop;

				t_container.Add_Particle(particle);
			}
		}

		public void Remove_Particle_String_For_Emitter(ParticleEmitter emitter)
		{
			t_container.Remove_Particles_For_Emitter(emitter);
		}

		public void Remove_String_particles()
		{
			t_container.Remove_Particles();
		}

		public void Remove_Triangle_Particles()
		{
			tri_container.Remove_Particles();
		}

		public void Add_Particle_Anim(int anim, float px, float py, float vx, float vy, float damp,
		                             float rotation, float scaleX = 0.5f, float scaleY = 0.5f)
		{
			// The same rule applies here: a free id and a pooled object are both required, or
			// nothing spawns.
			if ((particle_anim_indices.Count>0)&&(anim_pool.Count>0))
			{
				ParticleAnim particle = anim_pool.Get();
				particle.id = particle_anim_indices.Pop();
				particle.Reset();
				particle.quad.Texture = anim;
				particle.ScaleX = scaleX;
				particle.ScaleY = scaleY;
				particle.quad.Rotation = rotation;
				particle.x = px;  particle.y = py;
				particle.vel_x = vx; particle.vel_y = vy;
				particle.damping = damp;
				particle.quad.Stop(0);
				particle.quad.Play_To_End();

				anim_container.Add_Particle(particle);
			}
		}

		public void Set_Triangles_Texture(int id)
		{
			tri_container.texture_id = id;
		}

		public void Shatter_Box(float px, float py, float width, float height, int frame)
		{
			tri_container.Shatter_Box(px, py, width, height, frame);
		}

		private void Particle_Die(object sender, ParticleDieEventArgs args)
		{
			ParticleBase particle = args.particle;

			// Dispatches on runtime type. A particle of any other type has its id and object
			// dropped rather than recycled.
			if (particle is ParticlePoint)
			{
				particle_indices.Push(particle.id);
				point_pool.Pool(particle as ParticlePoint);
			}
			else if (particle is ParticleText)
			{
				particle_text_indices.Push(particle.id);
				text_pool.Pool(particle as ParticleText);
			} 
			else if (particle is ParticleAnim)
			{
				particle_anim_indices.Push(particle.id);
				anim_pool.Pool(particle as ParticleAnim);
			}
		}
	}
}

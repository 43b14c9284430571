/*
 * Stores point particles in a fixed array indexed by particle id and feeds them to vertex buffers
 * as triangles, with three vertices per particle. Update adds a downward pull, steps each particle
 * and raises particle_die_handler for each one that died, so the owner can recycle its id and
 * object. PopulateBuffer(uint) packs the live particles densely into position, size and colour
 * arrays and uploads them to either the off-screen or the on-screen buffer. The buffer_particles
 * flag limits that packing to once per Update, so a second call for the other target reuses the
 * packed data. CreateBuffer writes the fixed per-vertex offsets into stream 2 of both buffers
 * once.
 */
using System;
using System.Collections.Generic;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Graphics;
using Debug = System.Diagnostics.Debug;

using Sce.PlayStation.HighLevel.GameEngine2D;



namespace Surge
{
	public class ParticleContainer : Display
	{
		/// <summary>
		/// Raised after a dead particle's slot has been cleared; the manager uses it to return the
		/// id and object to its pools.
		/// </summary>
		public event EventHandler<ParticleDieEventArgs> particle_die_handler;
		
		/// <summary>
		/// Slots are indexed by particle.id, so each id must be below MAX_PARTICLES and no two live
		/// particles may share one; the manager's free-id stack guarantees both.
		/// </summary>
		private ParticleBase[] particle_list;
		private int particle_count = 0;

		private float[] colours;
		private float[] position_offset_screen;
		private float[] position_offset_offscreen;
		private float[] screen_colours;
		private float[] sizes;

		/// <summary>
		/// Set by Update and cleared by PopulateBuffer(uint), so the per-particle arrays are
		/// rewritten only when the particles have moved.
		/// </summary>
		private bool buffer_particles;

		public VertexBuffer off_screen_buffer;

		public ParticleContainer ()
		{
		}

		public void Init()
		{
			particle_list = new ParticleBase[ParticleManager.MAX_PARTICLES];

			Shader = ShaderDefinitions.ID_POINT;

			// Six floats per particle: the centre x, y repeated for each of its three vertices.
			positions = new float[ParticleManager.MAX_PARTICLES * 6];
			sizes = new float[ParticleManager.MAX_PARTICLES * 3];

			Render_Flags |= RenderControl.RENDER_FLAG_OFF_SCREEN;
		}

		public override bool Can_Render()
		{
			return particle_count > 0;
		}

		public int Count 
		{
			get { return particle_count; }
		}

		public void Add_Particle(ParticleBase particle)
		{
			particle.Life();
			// No bounds or occupancy check is made here; the slot at id is overwritten and the
			// count rises.
			particle_list[particle.id] = particle;
			particle_count ++;
		}

		public void Update()
		{
			for (int i = 0; i < ParticleManager.MAX_PARTICLES; i ++)
			{
				if (particle_list[i] != null)
				{
					ParticleBase particle = particle_list[i];
					// Added before particle.Update, so this pull is damped and integrated in the
					// same step as the particle's own velocity.
					particle.vel_y += Time.game_delta * 10f;
					particle.Update();
					if (particle.die == true)
					{
						// The slot is cleared before the event fires, so a handler that reuses the
						// id at once cannot collide with this entry.
						particle_list[i] = null;
						particle_count --;
						if (particle_die_handler != null) particle_die_handler(this, new ParticleDieEventArgs(particle));
					}
				}
			}

			buffer_particles = true;
		}

		protected override void CreateBuffer()
		{
			vertices = new VertexBuffer(ParticleManager.MAX_PARTICLES * 3 , VertexFormat.Float2, VertexFormat.Float4, VertexFormat.Float2, VertexFormat.Float);
			off_screen_buffer = new VertexBuffer(ParticleManager.MAX_PARTICLES * 3 , VertexFormat.Float2, VertexFormat.Float4, VertexFormat.Float2, VertexFormat.Float);

			float size = 1f;
			float half_size = size * 0.5f;
			// 0.866 is the height factor of an equilateral triangle (sqrt 3 / 2). The on-screen
			// offsets are (0,-2), (-1.73,1) and (1.73,1); the off-screen offsets are three times
			// larger, for example (0,-6).
			float tri_height = size * 0.866f;

			position_offset_screen = new float[ParticleManager.MAX_PARTICLES * 6];
			position_offset_offscreen = new float[ParticleManager.MAX_PARTICLES * 6];
			screen_colours = new float[ParticleManager.MAX_PARTICLES * 12];
			colours = new float[ParticleManager.MAX_PARTICLES * 12];

			for (int i = 0; i < ParticleManager.MAX_PARTICLES; i ++)
			{
				position_offset_screen[i * 6 + 0] = 0;
				position_offset_screen[i * 6 + 1] = -size * 2;
				position_offset_screen[i * 6 + 2] = -tri_height * 2;
				position_offset_screen[i * 6 + 3] = half_size * 2;
				position_offset_screen[i * 6 + 4] = tri_height * 2;
				position_offset_screen[i * 6 + 5] = half_size * 2;

				position_offset_offscreen[i * 6 + 0] = 0;
				position_offset_offscreen[i * 6 + 1] = -size * 6;
				position_offset_offscreen[i * 6 + 2] = -tri_height * 6;
				position_offset_offscreen[i * 6 + 3] = half_size * 6;
				position_offset_offscreen[i * 6 + 4] = tri_height * 6;
				position_offset_offscreen[i * 6 + 5] = half_size * 6;

				// RGB stays white for on-screen triangles; PopulateBuffer copies only each
				// particle's alpha, into indices 3, 7 and 11.
				screen_colours[i * 12 + 0] = 1;
				screen_colours[i * 12 + 1] = 1;
				screen_colours[i * 12 + 2] = 1;
				screen_colours[i * 12 + 3] = 1;

				screen_colours[i * 12 + 4] = 1;
				screen_colours[i * 12 + 5] = 1;
				screen_colours[i * 12 + 6] = 1;
				screen_colours[i * 12 + 7] = 1;

				screen_colours[i * 12 + 8] = 1;
				screen_colours[i * 12 + 9] = 1;
				screen_colours[i * 12 + 10] = 1;
				screen_colours[i * 12 + 11] = 1;
			}

			vertices.SetVertices(2, position_offset_screen);
			off_screen_buffer.SetVertices(2, position_offset_offscreen);
		}
	

		public void PopulateBuffer(uint render_flags)
		{
			// particle_num still counts live particles when buffer_particles is false, so the
			// upload length stays correct on a reused pass.
			int particle_num = 0;
			for (int i = 0; i < ParticleManager.MAX_PARTICLES; i ++)
			{
				if (particle_list[i] != null)
				{
					if (buffer_particles == true)
					{
						positions[particle_num * 6 + 0] = particle_list[i].x;
						positions[particle_num * 6 + 1] = particle_list[i].y;
						
						positions[particle_num * 6 + 2] = particle_list[i].x;
						positions[particle_num * 6 + 3] = particle_list[i].y;

						positions[particle_num * 6 + 4] = particle_list[i].x;
						positions[particle_num * 6 + 5] = particle_list[i].y;
						
						sizes[particle_num * 3 + 0] = particle_list[i].size;
						sizes[particle_num * 3 + 1] = particle_list[i].size;
						sizes[particle_num * 3 + 2] = particle_list[i].size;
						
						// Each CopyTo writes all four RGBA floats, one copy for each of the
						// triangle's three vertices.
						particle_list[i].colour.CopyTo(colours, particle_num * 12 + 0);
						particle_list[i].colour.CopyTo(colours, particle_num * 12 + 4);
						particle_list[i].colour.CopyTo(colours, particle_num * 12 + 8);

						screen_colours[particle_num * 12 + 3] = particle_list[i].colour[3];
						screen_colours[particle_num * 12 + 7] = particle_list[i].colour[3];
						screen_colours[particle_num * 12 + 11] = particle_list[i].colour[3];
					}
					particle_num ++;
				}
			}
			buffer_particles = false;

			// The off-screen path uses full particle colour; the on-screen path uses white with
			// particle alpha. Both upload particle_num * 3 vertices from index 0.
			if ((render_flags & RenderControl.RENDER_FLAG_OFF_SCREEN) > 1)
			{
				off_screen_buffer.SetVertices(0, positions, 0, 0, particle_num * 3);
				off_screen_buffer.SetVertices(1, colours, 0, 0, particle_num * 3);
				off_screen_buffer.SetVertices(3, sizes, 0, 0, particle_num * 3);
			}
			else
			{
				vertices.SetVertices(0, positions, 0, 0, particle_num * 3);
				vertices.SetVertices(1, screen_colours, 0, 0, particle_num * 3);
				vertices.SetVertices(3, sizes, 0, 0, particle_num * 3);
			}
		}

		/// <summary>
		/// This overload writes one vertex per particle (two position floats and four colour
		/// floats) into the same arrays. It uploads particle_num vertices to the on-screen buffer
		/// and leaves buffer_particles untouched.
		/// </summary>
		public override void PopulateBuffer()
		{
			int particle_num = 0;
			for (int i = 0; i < ParticleManager.MAX_PARTICLES; i ++)
			{
				if (particle_list[i] != null)
				{
					positions[particle_num * 2 + 0] = particle_list[i].x;
					positions[particle_num * 2 + 1] = particle_list[i].y;

					particle_list[i].colour.CopyTo(colours, particle_num * 4 + 0);

					particle_num ++;
				}
			}

			vertices.SetVertices(0, positions, 0, 0 ,particle_num);
			vertices.SetVertices(1, colours, 0, 0 ,particle_num);
		}
	}
}

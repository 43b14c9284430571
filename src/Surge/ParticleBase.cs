/*
 * Holds one particle's state (position, velocity, damping, age, life, size and RGBA colour) and
 * advances it each frame. Pooled particles are reused, so Reset restores the defaults a new owner
 * relies on. Update ages the particle by the game delta and sets die once age reaches life; a
 * container then removes and recycles it.
 */
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.HighLevel.GameEngine2D;

namespace Surge
{
	public class ParticleBase : IBucket, IResetable
	{
		public ParticleEmitter emitter;
		public int id;		//Identifier for this particle;
		public float x, y;
		public float vel_x, vel_y;
		public float damping;
		public float prev_x, prev_y;
		public float size;
		public float age;
		public float life;
		public bool die;
		public float[] colour;

		public ParticleBase ()
		{
			colour = new float[]{1f,1f,1f,1f};
		}

		public virtual void Reset()
		{
			emitter = null;

			x = 0;
			y = 0;

			vel_x = 0;
			vel_y = 0;

			damping = 1;

			size = 1;

			age = 0;
			life = 0;

			die = false;

			colour[0] = 1; colour[1] = 1; colour[2] = 1; colour[3] = 1;
		}

		public virtual void Life()
		{

		}

		public void Kill()
		{
			// Makes the next Update see age >= life and set die, so the particle leaves through
			// its container's normal death path.
			age = life;
		}

		public virtual void Update()
		{
			var delta = Time.game_delta;
			age += delta;
			if (age >= life) die = true;
			else
			{
				// Damping scales velocity once per Update call and is not scaled by delta: 0.9
				// removes 10% of the speed each frame whatever the frame time.
				vel_x *= damping;
				vel_y *= damping;
				
				x += vel_x * delta; 
				y += vel_y * delta;

				// Alpha stays 1 until age/life reaches 0.7 and then falls to 0 at 1. For example,
				// 0.85 maps to 0.5, and the next line picks a random alpha between 0 and that
				// value, which makes the particle flicker as it fades.
				colour[3] = JMath.Clamp(JMath.Map(age/life, 0.7f, 1, 1, 0), 0, 1);
				colour[3] = JMath.Clamp(JMath.Random(0, colour[3]), 0 , 1);
			}
		}

		public void Set_Colour(uint argb)
		{
			// The layout is ARGB: bits 24-31 are alpha, 16-23 red, 8-15 green and 0-7 blue. For
			// example, 0xFF00FF00 gives r 0, g 1, b 0, a 1, and uint.MaxValue gives opaque white.
			colour[0] = ((argb >> 16) & 0xff) / 255.0f;
			colour[1] = ((argb >> 8) & 0xff) / 255.0f;
			colour[2] = ((argb >> 0) & 0xff) / 255.0f;
			colour[3] = ((argb >> 24) & 0xff) / 255.0f;
		}

		public void Set_Colour(Vector4 argb)
		{
			colour[0] = argb.R;
			colour[1] = argb.G;
			colour[2] = argb.B;
			colour[3] = argb.A;
		}
	}
}

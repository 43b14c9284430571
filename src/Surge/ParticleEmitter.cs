/*
 * Spawns particles through a ParticleManager: a steady point stream in Update, bursts on demand,
 * stacked floating text lines and animated sprites, with positions taken from its zone. Add binds
 * it to a manager and must come before any emit call, because every emit path dereferences
 * manager. Remove unbinds it and drops queued text. Showing text starts a timeout of
 * emit_text_life, and strings queued during that time are shown one per expiry by Update. The
 * point stream runs only while both Enabled and Active are true.
 */
using System;
using System.Collections.Generic;
using Sce.PlayStation.Core;

namespace Surge
{
	public class ParticleEmitter
	{
		private ParticleManager manager;
		
		/// <summary>
		/// Animation ids used when Emit_String runs with effects: the main one once at the zone
		/// centre and the secondary one for nine scattered copies.
		/// </summary>
		public int effect_id_main;
		public int effect_id_secondary;
		
		public int font_id;
		
		/// <summary>
		/// Rate factor for the point stream. Each Update adds game delta * this * a random 0.5-1
		/// factor to emit_acc; with a delta of 0.1 that adds 0.3-0.6.
		/// </summary>
		public float intenstity = 6f;
		
		public bool emitted_text = false;
		/// <summary>
		/// Value parsed from message3 by the last immediate Emit_String, or 0 when that call had no
		/// third line.
		/// </summary>
		public float emitted_float = 0f;
		public float text_velocity_y = -5f;
		
		public float min_speed_x;
		public float min_speed_y;

		public float max_speed_x;
		public float max_speed_y;

		public float damping;
		/// <summary>
		/// Holds the fractional part between frames, so rates below one point per frame still emit.
		/// </summary>
		private float emit_acc = 0f;

		public float emit_life = 3f;
		public float emit_text_life = 2f;
		public float emit_text_damp = 1.03f;
		public float emit_text_scale = 0.5f;

		private float string_emit_timeout;
		/// <summary>
		/// Burst sets this to 40; each active Update multiplies it by damping and zeroes it below
		/// 4. With damping 0.9 that takes 22 frames, because 40 * 0.9^22 is about 3.9.
		/// </summary>
		private float burst_intensity;

		public bool text_busy
		{
			get
			{
				// True while strings are waiting or the current text timeout is still running.
				if (string_queue != null) if (string_queue.Count > 0) return true;
				return (string_emit_timeout > 0);
			}
		}

		public float max_speed
		{
			// Sets a symmetric range from -value to value on both axes; the constructor's 50 gives
			// -50 to 50.
			set 
			{
				max_speed_x = value;
				max_speed_y = value;
				min_speed_x = -value;
				min_speed_y = -value;
			}
		}

		private Queue<StringQueueItem> string_queue;
		
		public ParticleEmitterZone zone;
		public uint colour;

		private bool enabled;
		public bool Enabled
		{ get {return enabled;} set {enabled = value;} }

		private bool active;
		public bool Active	{get {return active;} 	set {active = value;}}

		public bool string_timing_out
		{
			get {return string_emit_timeout > 0;}
		}

		public ParticleEmitter ()
		{
			zone = new ParticleEmitterZoneSquare();

			colour = uint.MaxValue;

			max_speed = 50f;
			damping = 1f;

			string_emit_timeout = 0;
		}

		public void Add(ParticleManager particle_manager)
		{
			manager = particle_manager;
			enabled = true;
		}

		public void Remove()
		{
			manager = null;
			enabled = false;
			string_emit_timeout = 0;
			if (string_queue != null)	string_queue.Clear();
		}

		public void Remove_Text_Particles()
		{
			manager.Remove_Particle_String_For_Emitter(this);
		}

		public void Update()
		{
			// Cleared on every Update, so emitted_text reports only text emitted since the last
			// Update.
			emitted_text = false;
			if ((enabled)&&(active))
			{
				float delta = Time.game_delta * intenstity;
				if (burst_intensity > 0)
				{
					burst_intensity *= damping;
					if (burst_intensity < 4f) burst_intensity = 0;
				}
				emit_acc += delta * JMath.Random(0.5f, 1f);
				// The integer part of emit_acc is the number of points to emit, and each one
				// subtracts 1. For example, 2.3 emits 2 points and carries 0.3 to the next frame.
				var count = (int)(emit_acc);
				for (int i = 0 ; i < count; i ++)
				{
					emit_acc --;

					Emit_Point(colour);
				}
			}

			if (string_emit_timeout > 0)
			{
				string_emit_timeout -= Time.game_delta;
			}
			else
			{
				// Only one queued item is taken per expiry. It is emitted with queue false, so it
				// shows at once and restarts the timeout.
				if (string_queue != null)
				{
					if (string_queue.Count > 0)
					{
						StringQueueItem item = string_queue.Dequeue();
						Emit_String(item.message, false, item.sound_id, item.effects, item.colour,
						            item.message2, item.message3, item.pop, item.colour2, item.font2);
					}
				}
			}
		}

		public void Radial_Burst(int count, float power, float damp, float life)
		{
			for (int i = 0 ; i < count; i ++)
			{
				// Velocity points from the centre to a random edge point and is scaled to 40-160%
				// of power. Damping is 86-100% of damp and life is 85-110% of life.
				Vector2 pos = zone.Get_Position_Edge();
				Vector2 velocity = pos - zone.Get_Position_Centre();
				velocity.Normalize();
				velocity.Multiply(JMath.Random(power * 0.4f, power * 1.6f), out velocity);
				manager.Add_Particle_Point(pos.X, pos.Y, velocity.X, velocity.Y, 
				                           JMath.Random(damp * 0.86f, damp * 1f),
				                           JMath.Random(life * 0.85f, life* 1.1f),
				                           colour);
			}
		}

		public void Emit_Point(uint colour)
		{
			Vector2 pos = zone.Get_Position();
			manager.Add_Particle_Point(pos.X, pos.Y, JMath.Random(min_speed_x, max_speed_x), JMath.Random(min_speed_y, max_speed_y), damping, emit_life, colour);
		}

		public void Burst(int count, float speed_scale, float damp, float life_scale)
		{
			for (int i = 0; i < count; i ++)
			{
				Vector2 pos = zone.Get_Position();
				// Speeds are the emitter's min/max ranges times speed_scale, and life is 75-115%
				// of emit_life * life_scale.
				manager.Add_Particle_Point(pos.X, pos.Y, JMath.Random(min_speed_x * speed_scale, max_speed_x * speed_scale), 
				                           JMath.Random(min_speed_y * speed_scale, max_speed_y * speed_scale), damp, 
				                           JMath.Random(emit_life * life_scale * 0.75f, emit_life * life_scale * 1.15f), colour);
			}
			burst_intensity = 40f;
		}

		public void Emit_String(string message, bool queue, bool pop)
		{
			Emit_String(message, queue, -1, false, uint.MaxValue, null, null, pop, uint.MaxValue, -1);
		}

		public void Emit_String(string message, bool queue, int sound_id, bool effects,
		                        string message2 = null, string message3 = null)
		{
			Emit_String(message, queue, sound_id, effects, uint.MaxValue, message2, message3, true, uint.MaxValue, -1);
		}

		public void Emit_String(string message, bool queue, int sound_id, bool effects,
		                        uint colour, string message2 = null, string message3 = null, bool pop = true,
		                        uint colour_2 = uint.MaxValue, int font_2 = -1)
		{
			// A string is queued only when asked and a timeout is running. Otherwise it is shown
			// at once, even if another string is still on screen.
			if ((queue)&&(string_emit_timeout > 0))
			{
				if (string_queue == null) string_queue = new Queue<StringQueueItem>();
				StringQueueItem item;
				item.message = message;
				item.message2 = message2;
				item.message3 = message3;
				item.sound_id = sound_id;
				item.effects = effects;
				item.colour = colour;
				item.colour2 = colour_2;
				item.font2 = font_2;
				item.pop = pop;
				string_queue.Enqueue(item);
			}
			else
			{
				if (sound_id >= 0) SoundManager.Play_Sound(sound_id);
				string_emit_timeout = emit_text_life;
				// -1 means the second line uses the emitter's font_id.
				if (font_2 == -1) font_2 = font_id;

				Vector2 zone_pos = zone.Get_Position_Centre();

				float line1_y = FMath.Floor(zone_pos.Y);
				float line2_y = FMath.Floor(zone_pos.Y) + 85;
				float line3_y = FMath.Floor(zone_pos.Y) + (string.IsNullOrEmpty(message2) ? 90 : 160);

				if ((string.IsNullOrEmpty(message2))&&(!string.IsNullOrEmpty(message3)))
				{
					line1_y -= 32; line2_y -= 32; line3_y -= 32;
				}
				else if ((!string.IsNullOrEmpty(message2))&&(!string.IsNullOrEmpty(message3)))
				{
					line1_y -= 87; line2_y -= 87; line3_y -= 87;
				}
				manager.Add_Particle_String(this, message, font_id, 
				                            FMath.Floor(zone_pos.X), 
				                            line1_y, 0,
				                            text_velocity_y, emit_text_damp, emit_text_life, emit_text_scale, colour, pop);
				if (!string.IsNullOrEmpty(message2))
				manager.Add_Particle_String(this, message2, font_2, 
				                            FMath.Floor(zone_pos.X), 
				                            line2_y, 0,
				                            text_velocity_y, emit_text_damp, emit_text_life, emit_text_scale * 0.75f, colour_2, pop);
				emitted_float = 0;
				if (!string.IsNullOrEmpty(message3))
				{
					manager.Add_Particle_String(this, message3, font_id, 
					                            FMath.Floor(zone_pos.X), 
					                            line3_y, 0,
					                            text_velocity_y, emit_text_damp, emit_text_life, emit_text_scale * 0.9f, colour, pop);
					// message3 must parse as a float, or this throws after its text has been spawned.
					emitted_float = float.Parse(message3);
				}
				emitted_text = true;

				if (effects)
				{
					Emit_Anim(effect_id_main, 3f, 1.8f);

					// The spread area is measured with the static ParticleText.font_id, scaled by
					// emit_text_scale * 0.7 and centred on the zone centre.
					float width = (FontManager.Instance.Get_Font_Map(ParticleText.font_id).Get_Text_Width(message)* emit_text_scale * 0.7f);
					float height = (FontManager.Instance.Get_Font_Map(ParticleText.font_id).CharPixelHeight * emit_text_scale * 0.7f);

					for (int i = 0; i < 9; i ++)
					{
						float px = JMath.Random(zone_pos.X - width * 0.5f, zone_pos.X + width * 0.5f);
						float py = JMath.Random(zone_pos.Y - height * 0.5f, zone_pos.Y + height * 0.5f);
						// vx and vy are ±2 and reach Emit_Anim in its scaleX and scaleY positions,
						// so each copy is drawn at scale 2 and mirrored at random on each axis.
						float vx = JMath.Random() < 0.5 ? -2 : 2;
						float vy = JMath.Random() < 0.5 ? -2 : 2;

						float rotation = JMath.RandomI(2) * FMath.PI;

						Emit_Anim(effect_id_secondary, px, py, rotation, vx, vy);
					}
				}
			}
		}

		public void Emit_Anim(int anim, float scaleX, float scaleY)
		{
			Vector2 zone_pos = zone.Get_Position_Centre();
			Emit_Anim(anim, FMath.Floor(zone_pos.X), FMath.Floor(zone_pos.Y), 0, scaleX, scaleY);
		}

		public void Emit_Anim(int anim, float px, float py, float rotation, float scaleX, float scaleY)
		{
			// Animation particles start with zero velocity and use emit_text_damp as their
			// damping.
			manager.Add_Particle_Anim(anim, px, py, 0 , 0, emit_text_damp, rotation, scaleX, scaleY);
		}
	}
}

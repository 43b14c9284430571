/*
 * Shows a large star-block image at screen centre in a chosen colour frame. It fades in, holds and
 * fades out over a countdown, then raises selection_made_handler. Init must run first to store the
 * container and create the quad. Begin_Selection adds the quad and starts the countdown, Update
 * advances it each frame, and End_Selection or New_Game removes it. The paused and pre_fade_paused
 * flags hold the countdown at different points.
 */
using System;
using Sce.PlayStation.Core;

using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;

using Sce.PlayStation.Core.Graphics;


namespace Surge
{
	public class StarBlockSelector
	{
		public event EventHandler selection_made_handler;

		public int selected_id;

		protected SurgeSide left;
		protected SurgeSide right;

		protected DisplayContainer container;
		protected ParticleEmitter emitter;

		protected QuadTexture big_quad;

		protected float time_acc;
		/// <summary>
		/// Total countdown in seconds; its first and last fade_time are the fade-in and fade-out.
		/// </summary>
		private float show_time = 1.2f;
		private float fade_time = 0.17f;

		protected bool _active;
		public bool pre_fade_paused;

		public bool paused;

		public bool active
		{
			get { return this._active; }
		}
		
		public StarBlockSelector()
		{
		}

		public void Init(DisplayContainer container, SurgeSide left_side, SurgeSide right_side, ParticleEmitter message_emitter)
		{
			this.left = left_side;
			this.right = right_side;

			this.container = container;

			this.big_quad = new QuadTexture();
			this.big_quad.Texture = TextureDefinitions.ID_GAME_BLOCKS_STARS;
			this.big_quad.PositionX = Definitions.Width * 0.5f;
			this.big_quad.PositionY = Definitions.Height * 0.5f;

			this._active = false;
		}

		public void Update()
		{
			// Alpha is reset to full every frame and only lowered inside the fade windows, so the
			// hold phase stays opaque.
			this.big_quad.colour[3] = 1;
			if (this.pre_fade_paused)
				return;

			// paused only holds the count once fade-in is over, so a pause asked for during
			// fade-in takes effect after it. pre_fade_paused holds it at any point.
			if (this.paused && this.time_acc < show_time - fade_time)
				return;

			this.time_acc -= Time.game_delta;
			float time_frac;

			//  going in in
			if (this.time_acc > show_time - fade_time)
			{
				// Fade-in with show_time 1.2 and fade_time 0.17: time_acc 1.2 gives alpha 0, 1.03
				// gives 1, and 1.115 gives 0.5.
				time_frac = JMath.Map(this.time_acc, show_time - fade_time, show_time, 1, 0);
				this.big_quad.colour[3] = time_frac;
			}
			else if (this.time_acc < fade_time)
			{
				// Fade-out maps the last 0.17 seconds linearly from alpha 1 down to 0 at time_acc
				// zero.
				time_frac = JMath.Map(this.time_acc, 0, fade_time, 0, 1);
				this.big_quad.colour[3] = time_frac;
			}

			// The event fires on every Update while time_acc is at or below zero. A handler that
			// does not end the selection gets it again the next frame.
			if (this.time_acc <= 0)
			{
				if (this.selection_made_handler != null)
					this.selection_made_handler(this, null);
			}
		}

		public void New_Game()
		{
			this.container.Remove_Child(this.big_quad);
			this._active = false;

			this.paused = false;
			this.pre_fade_paused = false;
		}

		public void Set_Level()
		{

		}

		public void Begin_Selection()
		{
			// Picks a random colour index bounded by COLOUR_COUNT.
			this.Begin_Selection(JMath.RandomI(GameDefinitions.COLOUR_COUNT));
		}

		public void Begin_Selection(int colour_id)
		{
			this.selected_id = colour_id;

			// The colour id doubles as the texture frame, so the texture's frames follow colour
			// order.
			this.big_quad.frame = this.selected_id;
			this.container.Add_Child(this.big_quad);

			this._active = true;
			this.time_acc = this.show_time;
		}

		public void End_Selection()
		{
			this.container.Remove_Child(this.big_quad);
			this._active = false;
		}
	}
}

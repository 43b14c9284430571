/*
 * Animates one coloured bar with a translucent white strip over it, inside a given rectangle.
 * Opening grows both from a sliver to full height. While open, their heights and the strip's alpha
 * flicker randomly. Closing shrinks them back, then removes them from the container. Setting
 * Active starts a transition and resets the timer, and Update advances it each frame by
 * Time.game_delta. Init must run before Active is set, because the setter uses the quads and
 * container it creates.
 */
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;

using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;





using Sce.PlayStation.Core.Imaging;

namespace Surge
{
	public class SurgePairVentEffect
	{
		protected Rectangle rect;
		protected DisplayContainer container;

		protected float time_acc;
		protected float time_dur;

		protected float white_unit;

		protected bool active;

		protected QuadSimple disp;
		protected QuadSimple white_disp;

		/// <summary>
		/// Only a real change restarts the timer. true to false starts the close phase; false to
		/// true shows both quads and adds them to the container. Setting the same value just stores
		/// it.
		/// </summary>
		public bool Active
		{
			get
			{
				return active;
			}

			set
			{
				if (this.active && !value)
				{
					this.time_acc = 0;
					this.time_dur = GameDefinitions.VENT_PAIR_CLOSE_TIME;

					//  closing
				}
				else if (!this.active && value)
				{
					//  starting up
					this.time_acc = 0;
					this.time_dur = GameDefinitions.VENT_PAIR_OPEN_EFFECT_TIME;

					this.disp.Visible = true;
					this.white_disp.Visible = true;

					this.container.Add_Child(this.disp);
					this.container.Add_Child(this.white_disp);
				}

				this.active = value;
			}
		}

		/*
		 * 
		 * MAIN
		 * 
		 * */
		public SurgePairVentEffect()
		{
		}

		/*
		 * 
		 * BUILD
		 * 
		 * */
		public void Init(int colour_id, Rectangle effect_rect, DisplayContainer container)
		{
			this.active = false;
			this.rect = effect_rect;
			this.white_unit = GameDefinitions.VENT_PAIR_WHITE_UNIT;
			this.container = container;

			QuadSimple disp = new QuadSimple();
			// The top byte becomes 0xFF, making the bar opaque; the white strip below uses 0x99 to
			// stay translucent.
			disp.Set_Colour(0xFF000000 + GameDefinitions.COLOURS[colour_id]);

			// Positions are quad centres, so the rectangle's corner is shifted by half its size.
			disp.PositionX = effect_rect.X + effect_rect.Width * 0.5f;
			disp.PositionY = effect_rect.Y + effect_rect.Height * 0.5f;

			disp.SetWidth(effect_rect.Width);
			disp.SetHeight(effect_rect.Height);

			disp.Render_Flags = 2u;
			disp.Visible = false;

			this.disp = disp;

			this.white_disp = new QuadSimple();
			this.white_disp.Set_Colour(0x99FFFFFF);

			this.white_disp.PositionX = effect_rect.X + effect_rect.Width * 0.5f;
			this.white_disp.PositionY = effect_rect.Y + effect_rect.Height * 0.5f;

			// Only the strip's width is set here; Update sets its height every frame.
			this.white_disp.SetWidth(effect_rect.Width);

			this.white_disp.Visible = false;
			this.white_disp.Render_Flags |= 2u;
		}
		
		/*
		 * 
		 * METHODS
		 * 
		 * */
		public void Update()
		{
			float time_frac;
			float scale;

			//  two elements
			if (this.active)
			{
				this.time_acc += Time.game_delta;
				// time_frac runs from 0 to 1 over the open duration, and the power curve shapes
				// how the growth speeds up.
				time_frac = this.time_acc / this.time_dur;
				if (time_frac < 1)
				{
					scale = FMath.Pow(time_frac, GameDefinitions.VENT_PAIR_OPEN_EFFECT_POW);
					// Heights never drop below 5%: at scale 0 the bar is 0.05 of the rect height
					// and at 1 it is full. The strip grows to white_unit of that height instead.
					this.disp.SetHeight(rect.Height * JMath.Map(scale, 0, 1, 0.05f, 1.0f));
					this.white_disp.SetHeight(rect.Height * JMath.Map(scale, 0, 1, 0.05f, this.white_unit));
				}
				else
				{
					// Once fully open, the bar jitters between 95% and 105% of the height and the
					// strip between 0.7 and 1.3 times white_unit. The strip also gets a random
					// alpha each frame.
					this.disp.SetHeight(rect.Height * JMath.Random(0.95f, 1.05f));
					this.white_disp.SetHeight(rect.Height * JMath.Random(this.white_unit * 0.7f, this.white_unit * 1.3f));

					this.white_disp.colour[3] = JMath.Random(0.5f, 1.0f);
				}
			}
			else
			{
				// Inactive but still visible means the close animation is running; once hidden,
				// Update does nothing.
				if (this.disp.Visible)
				{
					this.time_acc += Time.game_delta;
					time_frac = this.time_acc / this.time_dur;
					if (time_frac < 1)
					{
						// scale falls from 1 to 0, so the bar shrinks to 5% of the height and the
						// strip to 2%.
						scale = 1.0f - FMath.Pow(time_frac, GameDefinitions.VENT_PAIR_CLOSE_POW);
						
						this.disp.SetHeight(rect.Height * JMath.Map(scale, 0, 1, 0.05f, 1.0f));
						this.white_disp.SetHeight(rect.Height * JMath.Map(scale, 0, 1, 0.02f, this.white_unit));
					}
					else
					{
						// Both quads are hidden and detached at the end, so the next activation
						// can add them again.
						this.white_disp.Visible = false;
						this.disp.Visible = false;

						this.container.Remove_Child(this.white_disp);
						this.container.Remove_Child(this.disp);
					}
				}
			}
		}
	}
}

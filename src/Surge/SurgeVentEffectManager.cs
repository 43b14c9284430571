/*
 * Owns one vent effect per row, stacked down from a base rectangle one tile size apart, and turns
 * per-row vent reports into effect state and sounds. Init must run before Update or the
 * Vent_Report setter, and Update just ticks every effect. DelayedTouchArgs pairs a tile with its
 * touch arguments and a timer that starts at zero.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Environment;

using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;

namespace Surge
{
	public class DelayedTouchArgs
	{
		public float time_acc;

		public SurgeTile tile;
		public TouchEventArgs args;

		public DelayedTouchArgs(SurgeTile tile, TouchEventArgs args)
		{
			this.tile = tile;
			this.args = args;

			this.time_acc = 0;
		}
	}

	public class SurgeVentEffectManager
	{
		protected SurgePairVentEffect[] effects;

		protected int[] current_status;
		protected int[] current_report;

		public SurgeVentEffectManager()
		{
		}

		public void Init(DisplayContainer container, Rectangle effect_rect, int count)
		{
			// All three arrays get count entries. Report arrays passed later are indexed up to
			// effects.Length, so they need at least that many.
			this.effects = new SurgePairVentEffect[count];
			this.current_status = new int[count];
			this.current_report = new int[count];

			for (int i = 0; i < count; i++)
			{
				Rectangle rect = effect_rect;
				// Row i sits i tile sizes below the base rectangle, and Init also uses i as its
				// colour.
				rect.Y = effect_rect.Y + i * SurgeTile.tile_size;

				this.current_status[i] = 0;

				this.effects[i] = new SurgePairVentEffect();
				this.effects[i].Init(i, rect, container);
			}
		}

		public void Update()
		{
			for (int i = 0; i < this.effects.Length; i++)
			{
				this.effects[i].Update();
			}
		}

		public int[] Vent_Report
		{
			set
			{
				this.Update_Effects(value);
			}
		}

		public int[] Vent_Status
		{
			set
			{
				this.Update_Status(value);
			}
		}

		private void Update_Effects(int[] report)
		{
			bool active = false;
			for (int i = 0; i < this.effects.Length; i++)
			{
				// A value below 2 closes the effect. Exactly 2 opens it and plays the pair sound
				// once, on the transition. A 1 after a 0 in the previous report plays the single
				// vent sound. A row going 0, 1, 2 plays the single sound, then the pair sound.
				if (report[i] < 2)
				{
					this.effects[i].Active = false;
				}
				else if (report[i] == 2)
				{
					if (!this.effects[i].Active)
					{
						SoundManager.Play_Sound(SoundDefinitions.ID_VENT_PAIR_RELEASE, 20);

						this.effects[i].Active = true;
					}
				}

				if (report[i] > 0)
				{
					active = true;
				}

				//  if we just took a pair, play a noise
				if (report[i] == 1 && this.current_report[i] == 0)
				{
					SoundManager.Play_Sound(SoundDefinitions.ID_VENT_RELEASE, 20);
				}
			}
			// Only the array reference is kept, so the next comparison reads whatever that array
			// holds by then.
			this.current_report = report;
		}

		private void Update_Status(int[] status)
		{
			this.current_status = status;
		}
	}
}

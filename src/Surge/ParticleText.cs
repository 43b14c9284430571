/*
 * Draws a string through a FontPlotter that follows the base particle motion. When pop is set, the
 * text grows in briefly at the start, and it fades between fade_start and fade_end of its life.
 * Scale is the base size, and the pop effect multiplies it each frame.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;
using Sce.PlayStation.HighLevel.GameEngine2D;

namespace Surge
{
	public class ParticleText : ParticleBase
	{
		public static int font_id;
		
		public FontPlotter field;

		public bool pop;
		public float fade_start = 0.7f;
		public float fade_end = 1f;
		private float scale = 0.5f;

		public ParticleText ()
		{
			field = new FontPlotter();
			field.font_id = font_id;
			field.align = QuadAlign.Centre;
			field.alignV = QuadAlign.Centre;
		}

		public override void Reset()
		{
			base.Reset();
			field.Set_String(string.Empty);
			field.Reset();
			field.ScaleX = field.ScaleY = scale = 0.5f;
		}

		public float Scale
		{
			set
			{
				field.ScaleX = field.ScaleY = scale = value;
			}
		}

		public override void Update()
		{
			base.Update();
			if (die == false)
			{
				field.PositionX = x;
				field.PositionY = y;
				float age_pos = age/life;
				float scale_mult = scale;

				if ((age < 0.15f)&&(pop == true))
				{
					// While age is below 0.15 and pop is set, a sine of age, mapped from -0.5..0
					// onto 0.8..1, shrinks or grows the scale around its base.
					scale_mult *= JMath.Map(FMath.Sin((age - 0.01f ) * 22.439947f), -0.5f, 0,0.8f, 1f);
				}
				field.ScaleX = field.ScaleY = scale_mult;

				// This alpha replaces the base colour fade for text. With the defaults, age/life
				// 0.85 gives 0.5.
				float alpha = JMath.Clamp(JMath.Map(age_pos, fade_start, fade_end, 1, 0), 0 , 1);
				field.Alpha = alpha;
			}
		}
	}
}

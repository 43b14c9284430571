/*
 * Wraps a QuadTextureAnim as a particle. Update advances the animation first and marks the
 * particle dead as soon as the animation has stopped or die was already set. Otherwise it runs
 * base particle motion, moves the quad to the particle's position and rescales the quad.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Imaging;

namespace Surge
{
	public class ParticleAnim : ParticleBase
	{
		private float scaleX;
		private float scaleY;
		private float scale;
		
		public float fade_start = 0.7f;
		public float fade_end = 1.0f;
		
		//use composition to utilise many aspects of quad Texture engine 
		public QuadTextureAnim quad;
		
		public ParticleAnim() : base()
		{
			quad = new QuadTextureAnim();
		}
		
		public override void Reset ()
		{
			base.Reset();
			quad.ScaleX = quad.ScaleY = 0.5f;
		}
		
		/// <summary>
		/// The setters keep the chosen size in scaleX and scaleY, because Update rewrites the
		/// quad's scale from them every frame.
		/// </summary>
		public float Scale { set { scale = scaleY = scaleX = quad.ScaleX = quad.ScaleY = value; } }
		public float ScaleX { set { scaleX = quad.ScaleX = value; } }
		public float ScaleY { set { scaleY = quad.ScaleY = value; } }
		
		public override void Update()
		{
			quad.Update();
			
			if(!quad.playing || die)
			{
				die = true;
				return;
			}
			
			base.Update();
			
			die = false;
			
			quad.PositionX = x;
			quad.PositionY = y;
			
			float stage = age/life;
			
			float scale_factor = 1.0f;
			
			// While age is below 0.15, the size is multiplied by a sine of age passed through
			// JMath.Map; after that, the plain scaleX and scaleY apply.
			if(age < 0.15f)
			{
				scale_factor *= JMath.Map(FMath.Sin((age-0.01f)*22.439947f),-0.5f,0,0.8f,1);
			}
			
			quad.ScaleX = scaleX*scale_factor;
			quad.ScaleY = scaleY*scale_factor;
			
			float fade_mult = JMath.Clamp(JMath.Map(stage, fade_start, fade_end, 1, 0),0.0f,1.0f);
		}
	}
}

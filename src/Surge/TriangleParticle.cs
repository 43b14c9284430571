/*
 * A shatter shard made of three ParticlePoint corners plus six texture coordinates. Life copies
 * the triangle's lifetime to each corner. Update runs base ageing, moves the corners while the
 * shard is alive and fades alpha as 1 minus age/life.
 */
using Sce.PlayStation.Core;

namespace Surge
{
	public class TriangleParticle : ParticleBase
	{
		public ParticlePoint p0;
		public ParticlePoint p1;
		public ParticlePoint p2;

		public float[] coordinates;
		
		public TriangleParticle() : base()
		{
			p0 = new ParticlePoint();
			p1 = new ParticlePoint();
			p2 = new ParticlePoint();

			coordinates = new float[6];
		}

		public override void Life()
		{
			p0.life = this.life;
			p1.life = this.life;
			p2.life = this.life;
		}

		public override void Update()
		{
			base.Update();
			
			if(!die)
			{
				p0.Update();
				p1.Update();
				p2.Update();
			}
			
			// Example: an age of 0.5 with a life of 2 gives alpha 0.75; this runs even after die
			// is set.
			colour[3] = 1-(age/life);
		}
		
		public override void Reset()
		{
			base.Reset ();

			p0.Reset();
			p1.Reset();
			p2.Reset();
		}
	}
}

/*
 * Packs the details of a single scoring event into an EventArgs for handlers. The values are all
 * set in one constructor call, and the public fields stay writable afterwards.
 */
using System;

namespace Surge
{
	public class SurgeScoreEventArgs : EventArgs
	{
		public SurgeScoreEventType type;
		public float points;
		public int tile_count;
		public float multiplier;
		public bool star_mix;
		public bool pure_star;
		public uint colour;

		public SurgeScoreEventArgs (SurgeScoreEventType type, float points, int tile_count, float multiplier, bool star_mix, bool pure_star, uint colour)
		{
			this.type = type;
			this.points = points;
			this.tile_count = tile_count;
			this.multiplier = multiplier;
			this.star_mix = star_mix;
			this.pure_star = pure_star;
			this.colour = colour;
		}
	}
}

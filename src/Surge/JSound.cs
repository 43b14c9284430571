/*
 * Pairs a platform Sound with a volume value kept alongside it.
 */
using Sce.PlayStation.Core.Audio;

namespace Surge
{
	public struct JSound
	{
		public float sound_volume;
		
		public Sound sound;
	}
}

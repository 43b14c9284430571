using Sce.PlayStation.Core.Audio;
using Sce.PlayStation.Core;

namespace Surge
{
	public class PlayingSound
	{
		public SoundPlayer player;
		
		public int id;
		
		public bool paused = false;
		
		/// <summary>
		/// Kept here because the position reported by the player can't be relied on after pausing.
		/// </summary>
		public ulong pause_pos; //stores position sound was paused at as spot in implementation seems very flakey
	}
}

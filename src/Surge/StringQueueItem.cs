/*
 * A plain record of three message strings, a sound id, two colours, a font number and two flags.
 */
namespace Surge
{
	internal struct StringQueueItem
	{
		public string message;
		public string message2;
		public string message3;
		public int sound_id;
		public bool effects;
		public bool pop;
		public uint colour;
		public uint colour2;
		public int font2;
	}
}

// Stand-in of the device runtime (Sce.PlayStation.Core.Audio): players keep their state; no sound is made.
namespace Sce.PlayStation.Core.Audio
{
	public enum SoundStatus { Stopped, Playing }
	public enum BgmStatus { Stopped, Playing, Paused }

	public class Sound
	{
		public Sound(byte[] fileImage) { }

		public SoundPlayer CreatePlayer() { return new SoundPlayer(); }
	}

	public class SoundPlayer
	{
		internal SoundPlayer() { }

		public SoundStatus Status { get; private set; }
		public bool Loop { get; set; }
		public float Volume { get; set; } = 1;
		public float Pan { get; set; }
		public float PlaybackRate { get; set; } = 1;
		public ulong Position { get { return 0; } }

		public void Play() { Status = SoundStatus.Playing; }
		public void Stop() { Status = SoundStatus.Stopped; }
		public void Dispose() { Status = SoundStatus.Stopped; }
	}

	public class Bgm
	{
		public Bgm(string filename) { }

		public BgmPlayer CreatePlayer() { return new BgmPlayer(); }
		public void Dispose() { }
	}

	public class BgmPlayer
	{
		internal BgmPlayer() { }

		public BgmStatus Status { get; private set; }
		public bool Loop { get; set; }
		public float Volume { get; set; } = 1;

		public void Play() { Status = BgmStatus.Playing; }
		public void Stop() { Status = BgmStatus.Stopped; }
		public void Pause() { if (Status == BgmStatus.Playing) Status = BgmStatus.Paused; }
		public void Resume() { if (Status == BgmStatus.Paused) Status = BgmStatus.Playing; }
		public void Dispose() { Status = BgmStatus.Stopped; }
	}
}

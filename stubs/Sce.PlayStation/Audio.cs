// Stand-in of the device runtime (Sce.PlayStation.Core.Audio): players keep their state; no sound is made.
namespace Sce.PlayStation.Core.Audio
{
	public enum SoundStatus { Stopped, Playing }
	public enum BgmStatus { Stopped, Playing, Paused }

	public class Sound
	{
		// A WAV file's length in seconds (data bytes over the byte rate in its header), so a player ends.
		internal double seconds;

		public Sound(byte[] fileImage)
		{
			if (fileImage.Length > 44 && fileImage[0] == 'R' && fileImage[8] == 'W')
				seconds = (fileImage.Length - 44) / (double)System.Math.Max(1, System.BitConverter.ToInt32(fileImage, 28));
		}

		public SoundPlayer CreatePlayer() { return new SoundPlayer(seconds); }
	}

	public class SoundPlayer
	{
		double seconds;
		System.Diagnostics.Stopwatch clock = new System.Diagnostics.Stopwatch();
		SoundStatus status;

		internal SoundPlayer(double seconds) { this.seconds = seconds; }

		public SoundStatus Status
		{
			get { return status == SoundStatus.Playing && !Loop && clock.Elapsed.TotalSeconds >= seconds ? SoundStatus.Stopped : status; }
			private set { status = value; clock.Restart(); }
		}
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

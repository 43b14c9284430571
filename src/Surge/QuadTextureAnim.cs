using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Imaging;

namespace Surge
{
	/// <summary>
	/// Frame-by-frame sprite animation over the frames of the current texture sheet, advanced once
	/// per Update call.
	/// </summary>
	public class QuadTextureAnim : QuadTexture
	{
		private int _current_frame;		// this is the next & current frame
		private int total_frames;		// the total number of frames in the current animation

		private int target_frame;		// the frame to stop at (will end up being current frame)
		private int target_loop_frame;	// once target_frame reached animation, move onto this frame then loop animation
		private float frame_pos;
		private float rate;				// rate per second at which animation is playing
		private bool _playing = false;			// animation running? (playing/stopped)

		public int Total_Frames { get { return total_frames; } }

		/// <summary>
		/// Setting through this property also resyncs frame_pos, so the fractional accumulator
		/// restarts on the new frame.
		/// </summary>
		private int current_frame
		{
			get { return _current_frame; }
			set { 
					_current_frame = value;
					frame_pos = _current_frame;
				}
		}

		public bool playing { get { return _playing; } private set { _playing = value; } }

		public QuadTextureAnim() : base()
		{
			target_frame = -1;
			target_loop_frame = -1;
			rate = 0.5f;
		}

		public void Set_Playback_Rate(float value)
		{
			rate = value;
		}

		/// <summary>
		/// Changing texture also reloads the frame count, so Play_To_End and wrapping follow the
		/// new sheet.
		/// </summary>
		public override int Texture
		{
			get { return texture_id; }
			set {
				base.Texture = value;
				TextureInfo info = TextureManager.Instance.Get_Texture_Info(texture_id);
				total_frames = info.frame_count;
			}
		}

		public void Update()
		{
			if (playing)
			{
				// Rate is added per Update call, so at 0.5 a new frame shows every second call.
				frame_pos += rate;
				// Writes the backing field directly so frame_pos keeps its fraction; the property
				// would round it away.
				_current_frame = (int)(frame_pos);

				// Wrapping resets frame_pos to 0 and drops any fraction past the last frame.
				if(current_frame >= total_frames)
					current_frame = 0;

				if(target_frame >= 0)
				{
					// Exact match only: a rate above 1 can step past target_frame, and playback
					// then carries on.
					if(target_frame == current_frame)
					{
						if(target_loop_frame >= 0)
							current_frame = target_loop_frame;
						else
							Stop();
					}
				}
			}

			// Only assigns the base frame when it changed.
			if(current_frame != frame) frame = current_frame;
		}

		public void Play()
		{
			Play(0);
		}

		public void Play(int frame)
		{
			current_frame = frame;
			// Clears any target, so this plays and loops over all frames.
			target_frame = -1;
			playing = true;
		}

		public void Play_To(int to_frame)
		{
			// Already on the target, so there is nothing to play and playback stops.
			if(current_frame != to_frame)
			{
				target_frame = to_frame;
				target_loop_frame = -1;
				playing = true;
			}else{
				playing = false;
			}
		}

		public void Play_To_End()
		{
			Play_To(total_frames-1);
		}

		public void Play_Into_Loop(int to_frame, int loop_frame)
		{
			target_frame = to_frame;
			target_loop_frame = loop_frame;
			// Steps one frame past the target, otherwise the next Update would be able to land on
			// it at once; with the target as the last frame this goes out of range until the wrap.
			if(target_frame == current_frame)
			{
				current_frame += 1;
			}
			playing = true;
		}

		public void Stop()
		{
			playing = false;
		}

		/// <summary>
		/// Moves the frame without touching playing, so a running animation carries on from here.
		/// </summary>
		public void Stop(int frame)
		{
			current_frame = frame;
			this.frame = current_frame;
		}
	}
}

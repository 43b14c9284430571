/*
 * Static registry of sound effects and background music, and the only place they are played. Init
 * must run first because it creates the lists. Add_Sound loads a file's bytes and returns its
 * index, which every play call then uses. All play overloads lead to the private Play_Sound. Each
 * player it starts is tracked in playing_sounds until Update, through Check_Sounds, disposes it
 * once stopped. Only one BGM player exists at a time.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Sce.PlayStation.HighLevel.GameEngine2D.Base;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Audio;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Input;

namespace Surge
{
	public class SoundManager
	{
		#region BGM
		
		private static int current_bgm_id = -1;
		private static float music_volume = 1f;
		public static float Music_Volume
		{	
			get{return music_volume;}
			// The new value is also applied at once to a BGM that is playing or paused.
			set{music_volume = value; if(Playing_BGM) current_bgm_player.Volume = music_volume;}
		}
		#endregion
		
		#region Sound Effects
		private static float sound_volume = 0.9f;
		public static float Sound_Volume
		{	
			get{return sound_volume;}
			// Only later plays use the new value, because players already running keep their
			// volume.
			set{sound_volume = value;}
		}
		#endregion
		
		#region lists
		private static List<JSound> sounds;
		private static List<string> bgm_locations;
		/// <summary>
		/// This list runs parallel to sounds by index and stores the timer value of the last play.
		/// 0 means never played.
		/// </summary>
		private static List<long> sounds_last_played;
		
		private static List<PlayingSound> playing_sounds;
		
		#endregion
		
		static Bgm current_bgm;
		static BgmPlayer current_bgm_player;
		
		public static void Init()
		{
			sounds = new List<JSound>();
			bgm_locations = new List<string>();
			playing_sounds  = new List<PlayingSound>();
			sounds_last_played = new List<long>();
		}
		
		public static void Update()
		{
			Check_Sounds();
		}
		
		public SoundManager ()
		{
		}
		
		public static int Add_Sound(string file)
		{
			return Add_Sound(file, 1f);
		}
		
		public static int Add_Sound(string file, float default_volume)
		{
			FileStream  fs = File.OpenRead(file);
			byte[] data_bytes = new byte[fs.Length];
			fs.Read(data_bytes, 0, data_bytes.Length);
			fs.Close();
			fs.Dispose();
			fs = null;
			Sound sound = new Sound(data_bytes);			
			data_bytes = null;			
			
			JSound add = new JSound();
			add.sound = sound;
			add.sound_volume = default_volume;
			sounds.Add(add);	
			
			sounds_last_played.Add(0);
			
			// Each JSound is a new instance, so this is the index just added, equal to
			// sounds.Count - 1.
			return sounds.IndexOf(add);
		}
		
		public static int Add_Music(string file)
		{
			// Adding a path that is already registered returns its existing index instead of
			// adding a duplicate.
			if(bgm_locations.IndexOf(file) == -1)
			{
				bgm_locations.Add(file);
			}
			return bgm_locations.IndexOf(file);
		}
		
		#region Playing Sound
		
		/// <summary>
		/// Several entries can share one id, because a play without play_over_current starts a new
		/// player each time.
		/// </summary>
		public static bool Playing_Sound(int id)
		{
			for(int i=0; i<playing_sounds.Count; i++)
			{
				if(playing_sounds[i].id == id)
				return true;
			}
			return false;
		}
		public static void Pause_Sound(int id)
		{
			for(int i=0; i<playing_sounds.Count; i++)
			{
				if(playing_sounds[i].id == id)
				{
					// Paused entries are skipped by Check_Sounds, so their stopped player is kept
					// rather than disposed.
					if(!playing_sounds[i].paused)
					{
						playing_sounds[i].paused = true;
						playing_sounds[i].pause_pos = playing_sounds[i].player.Position;
						playing_sounds[i].player.Stop();
					}
				}
			}
		}
		public static void Resume_Sound(int id)
		{
			for(int i=0; i<playing_sounds.Count; i++)
			{
				if(playing_sounds[i].id == id)
				{
					if(playing_sounds[i].paused)
					{
						playing_sounds[i].paused = false;
						playing_sounds[i].player.Play();
					}
				}
			}
		}
		public static bool Stop_Sound(int id)
		{
			bool sound_found = false;
			for(int i=0; i<playing_sounds.Count; i++)
			{
				if(playing_sounds[i].id == id)
				{
					sound_found = true;
					// Clearing paused lets the next Check_Sounds dispose and remove the stopped
					// entry.
					playing_sounds[i].paused = false;
					playing_sounds[i].player.Stop();
				}
			}
			return sound_found;
		}
		public static PlayingSound Get_Sound(int id)
		{
			for(int i=0; i<playing_sounds.Count; i++)
			{
				if(playing_sounds[i].id == id)
				return playing_sounds[i];
			}
			return null;
		}
		
		public static void Play_Sound(int id)
		{
			Play_Sound(id,0);
		}
		
		public static void Play_Sound_Pan(int id, float pan)
		{
			Play_Sound(id, 1f, 1f, 0, false, false, pan);
		}
		
		public static void Play_Sound(int id, bool play_over_current)
		{
			Play_Sound(id, 1f, 1f, 0, play_over_current);
		}
		
		public static void Play_Sound(int id, long after_time)
		{
			Play_Sound(id, 1f, after_time);
		}
		
		public static void Play_Sound(int id, float volume)
		{
			Play_Sound(id, volume, 1f, 0, false);
		}
		
		public static void Play_Sound(int id, float volume, long after_time)
		{
			Play_Sound(id, volume, 1f, after_time, false);
		}
		
		public static void Play_Sound(int id, float volume, float speed, long after_time, bool play_over_current)
		{
			Play_Sound(id, volume, speed, after_time, play_over_current, false, 0f);
		}
		
		public static void Loop_Sound(int id)
		{
			if(!Playing_Sound(id))
				Play_Sound(id, 1f, 1f, 0, false, true, 0f);
		}
		
		public static void Loop_Sound(int id, float volume)
		{
			if(!Playing_Sound(id))
				Play_Sound(id, volume, 1f, 0, false, true, 0f);
		}
		
		private static void Play_Sound(int id, float volume, float speed, long after_time, bool play_over_current, bool loop, float pan)
		{
			if(after_time > 0)
			{
				// The play is throttled per sound. For example, with after_time 100, a last play
				// at 1000 and a timer now at 1050, the delta is 50, which is under 100, so nothing
				// plays.
				long delta = Time.Get_Timer() - sounds_last_played[id];
				if( delta < after_time)
					return;
			}
			
			Sound sound = sounds[id].sound;
			SoundPlayer player;
			PlayingSound ps;
			
			// The first matching entry's player is stopped and reused rather than a second one
			// being started.
			if(play_over_current && Playing_Sound(id))
			{
				ps = Get_Sound(id);
				player = ps.player;
				player.Stop();
			}
			else
			{
				player = sound.CreatePlayer();
				ps = new PlayingSound();
				ps.player = player;
				ps.id = id;
				playing_sounds.Add(ps);
			}
			
			if(loop)
				player.Loop = true;
				
			// The final volume is the product of the three factors. For example, 0.5 × 0.8 default
			// × 0.9 global gives 0.36.
			player.Volume = (volume*sounds[id].sound_volume)*sound_volume;
			player.PlaybackRate = speed;
			player.Play();
			player.Pan = pan;
			
			sounds_last_played[id] = Time.Get_Timer();
		}
		#endregion	
		
		private static void Check_Sounds()
		{
			// The loop walks backwards so that RemoveAt does not shift entries that have not been
			// visited yet.
			for(int i=playing_sounds.Count-1; i>=0; i--)
			{
				if(!playing_sounds[i].paused)
				{
					if(playing_sounds[i].player.Status == SoundStatus.Stopped)
					{
						playing_sounds[i].player.Dispose();
						playing_sounds[i].player = null;
						playing_sounds.RemoveAt(i);
					}
				}
			}
		}
		
		#region BGM
		public static bool Playing_BGM
		{
			// A paused BGM still counts as playing, because its player exists.
			get{return current_bgm_player != null;}
		}
		public static int Current_BGM
		{
			get{return current_bgm_id;}
		}
		public static bool Music_Paused
		{
			get
			{
				if(Playing_BGM)
					return current_bgm_player.Status == BgmStatus.Paused;
				return false;
			}
		}
		

		public static void Play_Music(int id)
		{
			if(id == current_bgm_id)
			{
				if(current_bgm_player.Status == BgmStatus.Paused)
				{
					current_bgm_player.Resume();
				}
			}
			// Any previous BGM is stopped and disposed before the new one is created, keeping a
			// single player.
			if(Playing_BGM)
			{
				Stop_Music();
			}
			current_bgm_id = id;
			// id indexes bgm_locations as returned by Add_Music.
			current_bgm = new Bgm(bgm_locations[id]);
			
			current_bgm_player = current_bgm.CreatePlayer();
			current_bgm_player.Loop = true;
			current_bgm_player.Play();
			current_bgm_player.Volume = music_volume;
		}
		
		public static void Pause_Music()
		{
			if(Playing_BGM)
				current_bgm_player.Pause();
		}
		
		public static void Resume_Music()
		{
			if(Playing_BGM)
			{
				current_bgm_player.Resume();
			}
		}
		
		public static void Stop_Music()
		{
			if(Playing_BGM)
			{
				current_bgm_player.Stop();
				current_bgm_player.Dispose();
				current_bgm_player = null;
				current_bgm.Dispose();
				current_bgm = null;
				// Resetting the id to -1 makes Current_BGM report that nothing is loaded.
				current_bgm_id = -1;
			}
		}
		#endregion
	}
}

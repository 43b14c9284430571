/*
 * Animates the tiles on one side in two ways: drops that move a tile to a destination with an
 * ease-in/out curve, and electric sprites played over a tile that may end with the tile's death
 * being reported. Drops use a fixed array of slots sized in Init, with the free indices kept on a
 * stack. Electric sprites are taken from and returned to the bucket manager's pool. Update
 * advances both kinds each frame and raises tiles_dropped_handler once every active drop has
 * landed. When all animations are finished, it releases the slots and sprites.
 */
using System;
using System.Collections.Generic;
using Sce.PlayStation.Core;

namespace Surge
{
	/// <summary>
	/// State for one electric animation; kill_tile decides whether the tile's death is reported.
	/// </summary>
	class TileElectricData
	{
		public bool kill_tile = false;
		/// <summary>
		/// Counts Update calls, so the death can be reported on the tenth one rather than when the
		/// sprite ends.
		/// </summary>
		public int frame_count = 0;
		public QuadTextureAnim anim;
		public SurgeTile tile;
	}
	
	public class TileDeathEventArgs : EventArgs
	{
		public SurgeTile tile;
		
		public TileDeathEventArgs (SurgeTile tile)
		{
			this.tile = tile;
		}
	}

	public class SurgeSideTileAnimator
	{
		/// <summary>
		/// Raised with null event args.
		/// </summary>
		public event EventHandler<EventArgs> tiles_dropped_handler;
		public event EventHandler<TileDeathEventArgs> tile_death_handler;
		
		/// <summary>
		/// Length of each drop, in the same units as Time.Get_Game_Timer.
		/// </summary>
		public float drop_time = GameDefinitions.TILE_DROP_TIME;
		
		private bool animating;
		/// <summary>
		/// Set when a drop is queued and cleared when the drop event fires, so the event fires once
		/// per batch of drops.
		/// </summary>
		private bool animating_drops;
		private float anim_start_time;

		private TileAnimationData[] anim_data_list;
		
		private List<TileElectricData> die_data_list;
		
		/// <summary>
		/// Free slot indices. Init pushes them in reverse, so slot 0 is popped first.
		/// </summary>
		private Stack<int> anim_indices;
		
		private DisplayContainer container;
		private BucketManager buckets;
		
		public SurgeSideTileAnimator ()
		{
		}
		
		public void Init (int max_animations, DisplayContainer display_container, BucketManager bucket_manager)
		{
			anim_data_list = new TileAnimationData[max_animations];
			anim_indices = new Stack<int>(max_animations);
			die_data_list = new List<TileElectricData>();
			container = display_container;
			buckets = bucket_manager;
			
			for (int i = max_animations - 1; i >= 0; i--) {
				anim_indices.Push(i);
			}
		}
		
		public void Add_Tile (SurgeTile tile, float destination_x, float destination_y)
		{
			Add_Tile(tile,destination_x,destination_y,0);
		}
		
		public void Add_Tile (SurgeTile tile, float destination_x, float destination_y, float delay)
		{
			// With no free slot, the tile is not animated and stays where it is.
			if (anim_indices.Count > 0) {
				int i = anim_indices.Pop ();
				anim_data_list [i].active = true;
				// The delay is not added here; Update subtracts it from the elapsed time.
				anim_data_list [i].start_time = Time.Get_Game_Timer ();
				anim_data_list [i].final_x = destination_x;
				anim_data_list [i].final_y = destination_y;
				anim_data_list [i].initial_x = tile.PositionX;
				anim_data_list [i].initial_y = tile.PositionY;
				anim_data_list [i].time = drop_time;
				anim_data_list [i].delay = delay;
				anim_data_list [i].tile = tile;
				
				// Drop tracking starts even during an active electric animation, so the drop event
				// fires for this drop too.
				animating_drops = true;
				if (!animating) Start_Animating ();
			} else {
				Console.WriteLine ("anims full");
			}
		}
		
		public void Add_Tile_Electic (SurgeTile tile, bool kill)
		{
			var anim = buckets.quad_texture_anims.Get ();
			
			anim.Texture = TextureDefinitions.ID_GAME_BLOCK_ELECTRIC;
			anim.SetWidth (SurgeTile.tile_size);
			anim.SetHeight (SurgeTile.tile_size);
			anim.PositionX = tile.PositionX;
			anim.PositionY = tile.PositionY;
			
			// Each axis is flipped with a one-in-two chance.
			if (JMath.Random () < 0.5f) anim.ScaleX = -1;
			
			if (JMath.Random () < 0.5f) anim.ScaleY = -1;
			
			// The sprite starts on a random frame and plays to the frame before it, wrapping
			// around: with 8 frames, a start of 3 targets 2 and a start of 0 targets 7.
			int frame = JMath.RandomI(anim.Total_Frames);

			anim.Stop (frame);
			anim.Play_To (frame > 0 ? frame - 1 : anim.Total_Frames - 1);
			
			var data = new TileElectricData ();
			data.kill_tile = kill;
			data.tile = tile;
			data.frame_count = 0;
			data.anim = anim;
			
			container.Add_Child (anim);
			die_data_list.Add (data);
			
			if (!animating) Start_Animating ();
		}
		
		public void Wipe ()
		{
			Reset ();
		}

		private void Reset ()
		{
			// Reset(i) pushes only active slots back, so each free index stays on the stack once.
			for (int i = anim_data_list.Length - 1; i >= 0; i--) {
				Reset (i);
			}
			
			// Tiles still waiting to die are reported as dead before the list is cleared, so
			// listeners never lose a death; tiles not meant to die are not reported. The handler is
			// called without a null check.
			for (int i = 0; i < die_data_list.Count; i++) {
				if (die_data_list [i].tile != null && die_data_list [i].kill_tile) {
					tile_death_handler (this, new TileDeathEventArgs (die_data_list [i].tile));
					die_data_list [i].tile = null;
				}
				container.Remove_Child (die_data_list [i].anim);
				buckets.quad_texture_anims.Pool (die_data_list [i].anim);
				die_data_list [i].anim = null;
			}
			die_data_list.Clear ();
			
			animating_drops = false;
			animating = false;
		}
		
		private void Reset (int i)
		{
			if (anim_data_list [i].active) {
				anim_indices.Push (i);
			}
			
			anim_data_list [i].active = false;
			anim_data_list [i].done = false;
			
			// Marks the slot as not yet started.
			anim_data_list [i].delayed = true;
			anim_data_list [i].delay = 0;
			
			anim_data_list [i].time = 0;
			anim_data_list [i].initial_x = 0;
			anim_data_list [i].final_x = 0;
			anim_data_list [i].initial_y = 0;
			anim_data_list [i].final_y = 0;
			anim_data_list [i].tile = null;
		}
		
		public void Start_Animating ()
		{
			// Anim_Count counts drop slots in use, so drop tracking switches on only when drops
			// are queued.
			if (Anim_Count > 0) animating_drops = true;
			animating = true;
			anim_start_time = Time.Get_Game_Timer ();
		}
		
		public bool Is_Animating {
			get {
				return animating;
			}
		}
		
		public int Anim_Count {
			get {
				return anim_data_list.Length - anim_indices.Count;
			}
		}
		
		public void Update ()
		{
			if (!animating)
				return;
			// Stays true only if every electric sprite has finished and every active drop is done.
			bool all_done = true;
			
			// Iterating backwards keeps RemoveAt from skipping the next entry.
			for (int i = die_data_list.Count - 1; i >= 0; i--) {
				die_data_list [i].frame_count++;
				// The tile is cleared after reporting, so the end-of-sprite check below cannot
				// report it a second time.
				if (die_data_list [i].frame_count == 10 && die_data_list [i].kill_tile) {
					tile_death_handler (this, new TileDeathEventArgs (die_data_list [i].tile));
					die_data_list [i].tile = null;
				}
				die_data_list [i].anim.Update ();
				
				if (!die_data_list [i].anim.playing) {
					if (die_data_list [i].tile != null && die_data_list [i].kill_tile) {
						tile_death_handler (this, new TileDeathEventArgs (die_data_list [i].tile));
						die_data_list [i].tile = null;
					}
					container.Remove_Child (die_data_list [i].anim);
					buckets.quad_texture_anims.Pool (die_data_list [i].anim);
					die_data_list [i].anim = null;
					die_data_list.RemoveAt (i);
				} else {
					all_done = false;
				}
			}
			
			bool dropped = true;
			
			for (int i = 0; i < anim_data_list.Length; i++) {
				if (anim_data_list [i].active) {
					if (!anim_data_list [i].done) {
						// Elapsed time minus the delay is negative while the drop waits. For
						// example, with time 0.5, delay 0.2 and 0.45 elapsed, the result is 0.25,
						// so unit is 0.5.
						float time = Time.Get_Game_Timer () - anim_data_list [i].start_time - anim_data_list [i].delay;
						float unit = time / anim_data_list [i].time;
						
						if (unit >= 0) {
							if (anim_data_list [i].delayed) {
								anim_data_list [i].delayed = false;
							}
							
							// A finished drop snaps to its destination and stays active, keeping
							// its slot until the whole batch resets.
							if (unit >= 1.0f) {
								if (!anim_data_list[i].done) SoundManager.Play_Sound(SoundDefinitions.ID_BLOCK_FALL, 0.3f, 1.0f, 0, true);
								anim_data_list [i].done = true;
								Update_Tile (anim_data_list [i], 1);
							} else {
								Update_Tile (anim_data_list [i], unit);
								all_done = false;
								dropped = false;
							}
						} else {
							all_done = false;
							dropped = false;
						}
					}
				}
			}
			
			// Fires only when no active drop is still waiting or moving.
			if (dropped && animating_drops) {
				if (tiles_dropped_handler != null) tiles_dropped_handler(this, null);
				animating_drops = false;
			}
			
			if (all_done) {
				Console.WriteLine ("done!");
				Reset ();
			}
		}
		
		private void Update_Tile (TileAnimationData data, float unit)
		{
			float ratio = 1.0f - Ease (unit);
			
			float dx = data.final_x - data.initial_x;
			float dy = data.final_y - data.initial_y;
			
			// ratio is 1 at unit 0 and 0 at unit 1, so the tile moves from its initial position to
			// its final one.
			data.tile.PositionX = data.final_x - dx * ratio;
			data.tile.PositionY = data.final_y - dy * ratio;
		}
		
		private float Ease (float ratio)
		{
			// The curve would give 0.5 × 2^-6 at 0 rather than exactly 0, so both endpoints are
			// returned as they are.
			if (ratio == 0 || ratio == 1.0f) {
				return ratio;
			}
			
			// The input is remapped to −1..1 and each half uses an exponential, meeting at 0.5
			// when the input is 0.5.
			if (0.0f > (ratio = ratio * 2.0f - 1.0f)) {
				return 0.5f * FMath.Pow (2.0f, 6.0f * ratio);
			} else
				return 1.0f - 0.5f * FMath.Pow (2.0f, -6.0f * ratio);
		}
	}
}

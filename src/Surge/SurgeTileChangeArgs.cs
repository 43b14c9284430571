/*
 * Holds event data for tile changes: the side, tile and kind of change, or a tile's final position
 * with an animation delay that defaults to 0.
 */
using System;

namespace Surge
{
	public class SideTileChangeArgs: EventArgs
	{
		public int		side;
		public SurgeTile	tile;
		public TileChangeType	type;

		public SideTileChangeArgs( int tile_side, SurgeTile surge_tile, TileChangeType change_type )
		{
			side = tile_side;
			tile = surge_tile;
			type = change_type;
		}
	}


	public class SideTileMovedArgs: EventArgs
	{
		public SurgeTile	tile;

		public float		final_x;
		public float		final_y;
		public float		delay;

		public SideTileMovedArgs( SurgeTile surge_tile, float position_x, float position_y, float anim_delay = 0 )
		{
			tile = surge_tile;
			final_x = position_x;
			final_y = position_y;
			delay = anim_delay;
		}

	}
}

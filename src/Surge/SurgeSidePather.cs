/*
 * For one side of the board, finds which cells can be reached from the open end column by flooding
 * through empty cells. It then updates each tile's availability and edge markers and adds to a
 * per-colour count. Init sizes the grid and mirrors left and right edges by side_id.
 * Set_Tile_Occupied must keep occupancy in step with the tiles before each Check_Availability
 * call.
 */
using System.Collections.Generic;


namespace Surge
{
	public class SurgeSidePather
	{
		/// <summary>
		/// Elements are written in place in Init without construction, so entries are value types.
		/// open_tiles holds copies, which is why the flood reads only row and column from them and
		/// writes back through paths.
		/// </summary>
		private SurgeSidePathTile[,] paths;

		private BucketManager buckets;

		private List<SurgeSidePathTile> open_tiles;

		private int rows;
		private int columns;
		private bool left_side;

		// -----------------------------

		public SurgeSidePather()
		{
			
		}

		public void Init(int rows, int columns, int side_id, BucketManager bucket_manager)
		{
			paths = new SurgeSidePathTile[rows, columns];
			buckets = bucket_manager;
			open_tiles = new List<SurgeSidePathTile>();

			this.rows = rows;
			this.columns = columns;
			// side_id 0 is the left side; the other side mirrors left and right edges.
			left_side = side_id == 0;
			
			// globalise
			for (int r = 0; r < rows; r++)
			{
				for (int c = 0; c < columns; c++)
				{
					paths[r, c].row = r;
					paths[r, c].column = c;
				}
			}
		}

		public void Set_Tile_Occupied(int row, int column, bool occupied)
		{
			paths[row, column].is_occupied = occupied;
		}

		public void Check_Availability(ref SurgeTile[,] tiles, ref int[] report)
		{
			int ri, ci;
			int end_column = columns - 1;

			// reset
			for (ri = 0; ri < rows; ri++)
			{
				for (ci = 0; ci < columns; ci++)
				{
					paths[ri, ci].flood_done = false;
					paths[ri, ci].is_routed = false;
					paths[ri, ci].top_routed = false;
					paths[ri, ci].bottom_routed = false;
					paths[ri, ci].left_routed = false;
					paths[ri, ci].right_routed = false;
				}
			}

			// setup loop
			for (ri = 0; ri < rows; ri++)
			{
				// Every row of the end column is tested as if entered from its outer edge: the
				// right edge on the left side, the left edge on the other side.
				Check_Tile(ri, end_column, left_side ? SurgeTile.EDGE_RIGHT : SurgeTile.EDGE_LEFT);
			}
			
			int row;
			int column;
			
			// flood
			int open_count = open_tiles.Count;
			// Depth-first flood. The last open tile is taken and marked, and its neighbours are
			// tested with the edge facing it; for example, the tile above receives EDGE_BOTTOM.
			while (open_count > 0)
			{
				int fi = open_tiles.Count - 1;
				row = open_tiles[fi].row;
				column = open_tiles[fi].column;
				open_tiles.RemoveAt(fi);

				paths[row, column].is_routed = true;
				paths[row, column].flood_done = true;
				
				// check neighbours
				if (row > 0)
				{
					Check_Tile(row - 1, column, SurgeTile.EDGE_BOTTOM);
				}
				if (row < rows - 1)
				{
					Check_Tile(row + 1, column, SurgeTile.EDGE_TOP);
				}
				if (column > 0)
				{
					Check_Tile(row, column - 1, left_side ? SurgeTile.EDGE_RIGHT : SurgeTile.EDGE_LEFT);
				}
				if (column < columns - 1)
				{
					Check_Tile(row, column + 1, left_side ? SurgeTile.EDGE_LEFT : SurgeTile.EDGE_RIGHT);
				}

				// loopy
				open_count = open_tiles.Count;
			}

			// report
			for (ri = 0; ri < rows; ri++)
			{
				for (ci = 0; ci < columns; ci++)
				{
					// Cells with no tile are skipped. report is added to and never cleared, so
					// counts sum across calls.
					if (tiles[ri, ci] != null)
					{
						SurgeSidePathTile path = paths[ri, ci];
						SurgeTile tile = tiles[ri, ci];
						tiles[ri, ci].available = path.is_routed;
						if (tiles[ri, ci].selectable)
						{
							Set_Tile_Edge_Available(SurgeTile.EDGE_TOP, path.top_routed, tile);
							Set_Tile_Edge_Available(SurgeTile.EDGE_LEFT, path.left_routed, tile);
							Set_Tile_Edge_Available(SurgeTile.EDGE_RIGHT, path.right_routed, tile);
							Set_Tile_Edge_Available(SurgeTile.EDGE_BOTTOM, path.bottom_routed, tile);
						}

						// Colour ids at or above COLOUR_COUNT are counted in slot 0.
						if (tiles[ri, ci].colour_id < GameDefinitions.COLOUR_COUNT)
							report[tiles[ri, ci].colour_id]++;
						else 
							report[0]++;
					}
				}
			}
		}
		
		/// <summary>
		/// Edge markers are taken from and returned to the quad texture pool, and only when the
		/// wanted state differs from the current one, so repeat calls change nothing.
		/// </summary>
		private void Set_Tile_Edge_Available(int edge, bool available, SurgeTile tile)
		{
			if (available && !tile.Get_Edge_Available(edge))
				tile.Set_Edge_Available(edge, buckets.quad_textures.Get());
			else if (!available && tile.Get_Edge_Available(edge))
				buckets.quad_textures.Pool(tile.Set_Edge_Unavailable(edge));
		}

		/// <summary>
		/// An occupied cell stops the flood but becomes routed, with the entering edge marked. An
		/// empty cell not yet flooded is queued, and may be queued more than once before it is
		/// popped.
		/// </summary>
		private void Check_Tile(int r, int c, int edge)
		{
			if (paths[r, c].is_occupied)
			{
				paths[r, c].is_routed = true;

				if (edge == SurgeTile.EDGE_TOP)
					paths[r, c].top_routed = true;
				else if (edge == SurgeTile.EDGE_BOTTOM)
					paths[r, c].bottom_routed = true;
				else if (edge == SurgeTile.EDGE_LEFT)
					paths[r, c].left_routed = true;
				else if (edge == SurgeTile.EDGE_RIGHT)
					paths[r, c].right_routed = true;
			}
			else
			{
				if (!paths[r, c].flood_done)
					open_tiles.Add(paths[r, c]);
			}
		}
	}
}

/*
 * Places new tiles into both sides of the board. New_Game clears both sides and floods them. In a
 * round, Drop_Tiles drops a level-based number of tiles into random columns whose top cell is
 * empty on either side. Get_Available_Columns rebuilds that column list, and a star block can bias
 * the colours.
 */
using System;
using System.Collections.Generic;
using Sce.PlayStation.Core;

namespace Surge
{
	public class TileDropper
	{
		private BucketManager buckets;

		private int columns;

		private int star_id;

		private int current_level;

		private SurgeSide left;
		private SurgeSide right;

		private float tile_drop_count;

		private List<TileColumn> column_list;

		// ------------------------------------------------------

		public TileDropper()
		{
			
		}

		public void Init(BucketManager bucket_manager, int columns_per_side, SurgeSide left_side, SurgeSide right_side)
		{
			buckets = bucket_manager;
			columns = columns_per_side;
			column_list = new List<TileColumn>();
			left = left_side;
			right = right_side;
		}

		public void New_Game()
		{
			left.Remove_All_Tiles();
			right.Remove_All_Tiles();
			
			Set_Level(0);
			Set_Star_Block(-1);

			tile_drop_count = GameDefinitions.TILE_DROP_MINIMUM;
			Drop_Tiles(0, true);
		}

		public void Set_Level(int level)
		{
			// The drop count grows with level and is capped. For example, minimum 2, increment 0.5
			// and level 3 give 3.5, which Drop_Tiles floors to 3.
			tile_drop_count = GameDefinitions.TILE_DROP_MINIMUM + (GameDefinitions.TILE_DROP_LEVEL_INCREMENT * level);
			tile_drop_count = FMath.Min(tile_drop_count, GameDefinitions.TILE_DROP_MAXIMUM);

			current_level = level;
		}

		public void Set_Star_Block(int id)
		{
			star_id = id;
			// -1 turns off the star bias in Drop_Tiles.
			left.star_block = id;
			right.star_block = id;
		}

		public void Drop_Tile(int side, int column, TileType type)
		{
			int colour = JMath.RandomI(GameDefinitions.COLOUR_COUNT);
			Drop_Tile(side, column, colour, type);
		}
		
		public void Drop_Columns()
		{
			left.Drop_Columns();
			right.Drop_Columns();
		}

		public void Drop_Tile(int side, int column, int colour)
		{
			Drop_Tile(side, column, colour, TileType.NORMAL);
		}

		public void Drop_Tile(int side, int column, int colour, TileType type)
		{
			if (side == SurgeSide.SIDE_LEFT)
				left.Drop_Tile_In_Column(column, colour, type);
			else
				right.Drop_Tile_In_Column(column, colour, type);
		}

		/// <summary>
		/// Drops one tile of each colour whose report count is exactly 1 into a random column, with
		/// index c as the colour id; stops once no column is left.
		/// </summary>
		public void Drop_Tiles(int[] colour_report)
		{
			Get_Available_Columns();

			for (int c = 0; c < colour_report.Length; c++)
			{
				if (column_list.Count == 0)
					return;

				if (colour_report[c] == 1)
				{
					Drop_Tile_Into_Column_List(c, JMath.RandomI(column_list.Count));
				}
			}
		}

		public void Drop_Tiles(int round, bool empty)
		{
			// Fractional counts are floored, so only whole tiles drop.
			int to_drop = (int)FMath.Floor(tile_drop_count);
			
			if (empty)
			{
				// When empty is true, both sides are flooded instead of dropping the counted
				// tiles.
				left.Flood_Side();
				right.Flood_Side();
			}
			else
			{
				Get_Available_Columns();
				for (int c = 0; c < to_drop; c++)
				{
					if (column_list.Count == 0)
					{
						break;
					}
					
					int column_index = JMath.RandomI(column_list.Count);
					int	colour = JMath.RandomI(GameDefinitions.COLOUR_COUNT);

					// star block
					if (star_id >= 0 && JMath.Random() < GameDefinitions.STAR_BLOCK_CERTAINTY)
					{
						// With a star block set, a Random() draw below STAR_BLOCK_CERTAINTY
						// replaces the random colour with the star block's id.
						colour = star_id;
					}

					Drop_Tile_Into_Column_List(colour, column_index);
				}
			}
		}
		
		/// <summary>
		/// After the drop, the column leaves column_list once its top cell is filled, so later
		/// picks in the same round never choose a full column.
		/// </summary>
		private void Drop_Tile_Into_Column_List(int colour, int column_to_drop, TileType type = TileType.NORMAL)
		{
			bool removed = false;
			if (column_list[column_to_drop].side == SurgeSide.SIDE_LEFT)
			{
				left.Drop_Tile_In_Column(column_list[column_to_drop].column, colour, type);
				removed = !left.Column_Top_Is_Empty(column_list[column_to_drop].column);
			}
			else
			{
				right.Drop_Tile_In_Column(column_list[column_to_drop].column, colour, type);
				removed = !right.Column_Top_Is_Empty(column_list[column_to_drop].column);
			}
			
			if (removed)
				column_list.RemoveAt(column_to_drop);
		}

		/// <summary>
		/// Rebuilds the list from scratch. For each column index, the left side's entry comes
		/// before the right side's, and only columns with an empty top are kept.
		/// </summary>
		private void Get_Available_Columns()
		{
			column_list.RemoveRange(0, column_list.Count);
			
			for (int c = 0; c < columns; c++)
			{
				TileColumn newCol;

				if (left.Column_Top_Is_Empty(c))
				{
					newCol.side = SurgeSide.SIDE_LEFT;
					newCol.column = c;
					column_list.Add(newCol);
				}

				if (right.Column_Top_Is_Empty(c))
				{
					newCol.side = SurgeSide.SIDE_RIGHT;
					newCol.column = c;
					column_list.Add(newCol);
				}
			}
		}
	}
}

using Sce.PlayStation.Core;

namespace Surge
{
	public class SurgeGridData
	{
		public float grid_x, grid_y, grid_square_width, grid_square_height;

		/// <summary>
		/// Each grid square holds five point intervals. For example, a width of 100 gives a spacing
		/// of 20.
		/// </summary>
		public float grid_point_spacing_x { get {
				return grid_square_width / 5;
			}
		}
		public float grid_point_spacing_y { get {
				return grid_square_height / 5;
			}
		}

		public SurgeGridData ()
		{
		}

		/// <summary>
		/// Returns point indices relative to grid_x/grid_y. With spacing 20 and grid_x 0, px 31
		/// gives index 2. A zero square size divides by zero.
		/// </summary>
		public void Grid_Position(float px, float py, out int out_x, out int out_y)
		{
		    // snap the position in the grid to the nearest point
		    out_x = (int)FMath.Round((px - grid_x) / grid_point_spacing_x);
		    out_y = (int)FMath.Round((py - grid_y) / grid_point_spacing_y);
		}

		/// <summary>
		/// Same rounding as Grid_Position, but returns the snapped position itself.
		/// </summary>
		public void Point_Position(float px, float py, out float out_x, out float out_y)
		{
		    // snap the position in the grid to the nearest point
		    out_x = grid_x + FMath.Round((px - grid_x) / grid_point_spacing_x) * grid_point_spacing_x;
		    out_y = grid_y + FMath.Round((py - grid_y) / grid_point_spacing_y) * grid_point_spacing_y;
		}

		/// <summary>
		/// Inverse of Grid_Position. Indices are not clamped to the grid.
		/// </summary>
		public void Positions_From_Grid(int in_x, int in_y, out float px, out float py)
		{
		    // get position for point
		    px = grid_x + in_x * grid_point_spacing_x;
		    py = grid_y + in_y * grid_point_spacing_y;
		}
	}
}

/*
 * Draws a jagged strand across the full screen width for every finger on the screen while the
 * menus are active. A global touch handler creates a strand on touch down, reusing a pooled one
 * when available; it moves the strand on touch move and returns it to the pool on touch up. Each
 * strand has one point per column of an 80 pixel grid, placed on the touch's row plus a per-column
 * offset. Update counts down two timers per strand; when one runs out it re-walks that side's
 * offsets, pushes the points to the strand and restarts the timers. Added and Removed bracket the
 * handler subscription.
 */
using System;
using System.Collections.Generic;
using Sce.PlayStation.Core;

namespace Surge {
	/// <summary>
	/// State of one lightning strand that follows a touch.
	/// </summary>
	public class MenuLightningStringInfo {
		public int touch_id;
		public float px;
		public float py;
		public int grid_x;
		public int grid_y;
		/// <summary>
		/// Row offset of each grid column from the touch row, one entry per column. It is replaced
		/// with zeros on every Add_Touch, so a reused strand starts flat.
		/// </summary>
		public int[] y_offs;
		public LightningString lightning;
		public bool anim_left;
		public bool anim_change_left;
		/// <summary>
		/// Countdown reduced by Time.Delta in Update; at or below zero, the columns left of the
		/// touch are re-walked. The right-hand fields work the same way for the other side.
		/// </summary>
		public float anim_acc_left;
		/// <summary>
		/// Value the left countdown is reset to after each left re-walk.
		/// </summary>
		public float anim_time_left;
		/// <summary>
		/// Number of re-walks left before anim_time_left is drawn again. A new info starts at zero,
		/// so its first re-walk picks a time at once.
		/// </summary>
		public float anim_change_acc_left;
		public bool anim_right;
		public bool anim_change_right;
		public float anim_acc_right;
		public float anim_time_right;
		public float anim_change_acc_right;

		public MenuLightningStringInfo() {
		}
	}

	/// <summary>
	/// Draws a lightning strand across the screen for every touch in the menus.
	/// </summary>
	public class MenuLightning {
		public DisplayContainer container;
		public bool active;
		private int grid_y_max;
		private int grid_x_max;
		private bool listening;
		private SurgeGridData grid;
		private List<MenuLightningStringInfo> strings;
		private Stack<MenuLightningStringInfo> string_pool;
		private int colour_index = 1;

		public MenuLightning() {
		}

		public void Init(DisplayContainer container) {
			this.container = container;
			strings = new List<MenuLightningStringInfo>();
			string_pool = new Stack<MenuLightningStringInfo>();
			grid = new SurgeGridData();
			grid.grid_square_width = grid.grid_square_height = 80f;
			grid.grid_x = 0f;
			grid.grid_y = 0f;
			// Adding one to the cell found for the far screen corner turns grid_x_max into a
			// column count. A touch clamped to exactly Width then still indexes inside y_offs and
			// the strand's points.
			grid.Grid_Position(Definitions.Width, Definitions.Height, out grid_x_max, out grid_y_max);
			grid_x_max++;
			grid_y_max++;
		}

		public void Added() {
			// The listening flag stops repeated Added calls from subscribing the handler twice,
			// and stops Removed from unsubscribing a handler that was never added.
			if (!listening) {
				listening = true;
				active = true;
				TouchManager.Instance.global_touch_handler += Handle_Touch;
			}
		}

		public void Removed() {
			if (listening) {
				listening = false;
				active = false;
				TouchManager.Instance.global_touch_handler -= Handle_Touch;
			}
		}

		public void Update() {
			for (int index = 0; index < strings.Count; index++) {
				MenuLightningStringInfo info = strings[index];
				info.anim_acc_left -= Time.Delta;
				info.anim_acc_right -= Time.Delta;
				// A freshly created strand has both countdowns at zero, so its first Update
				// re-walks both sides.
				bool changed = false;
				if (info.anim_acc_left <= 0f) {
					info.anim_left = info.anim_change_left = true;
					changed = true;
				}
				if (info.anim_acc_right <= 0f) {
					info.anim_right = info.anim_change_right = true;
					changed = true;
				}
				if (changed) {
					// Order matters here: Anim_Positions reads the anim flags that
					// New_Anim_Counter then clears, and the points are pushed only after the walk
					// has changed the offsets.
					Anim_Positions(info);
					Set_Grid_Positions(info);
					New_Anim_Counter(info);
				}
			}
		}

		private bool Got_Touch(int id) {
			for (int index = 0; index < strings.Count; index++) {
				if (strings[index].touch_id == id) return true;
			}
			return false;
		}

		private void New_Anim_Counter(MenuLightningStringInfo info) {
			if (info.anim_change_left) {
				info.anim_change_acc_left--;
				info.anim_change_left = false;
			}
			if (info.anim_change_right) {
				info.anim_change_acc_right--;
				info.anim_change_right = false;
			}
			if (info.anim_change_acc_left <= 0f) {
				// After a fresh count of 10 plus a random number of re-walks, the period is
				// re-rolled between the menu lightning min and max times.
				info.anim_change_acc_left = 10 + JMath.RandomI(20);
				info.anim_time_left = JMath.Random(GameDefinitions.MENU_LIGHTNING_ANIM_TIME_MIN, GameDefinitions.MENU_LIGHTNING_ANIM_TIME_MAX);
			}
			if (info.anim_left) {
				// Only a side that just fired restarts its countdown; the other side's countdown
				// keeps running.
				info.anim_acc_left = info.anim_time_left;
				info.anim_left = false;
			}
			if (info.anim_change_acc_right <= 0f) {
				info.anim_change_acc_right = 10 + JMath.RandomI(20);
				info.anim_time_right = JMath.Random(GameDefinitions.MENU_LIGHTNING_ANIM_TIME_MIN, GameDefinitions.MENU_LIGHTNING_ANIM_TIME_MAX);
			}
			if (info.anim_right) {
				info.anim_acc_right = info.anim_time_right;
				info.anim_right = false;
			}
		}

		private void Add_Touch(int id, float px, float py, int colour_id) {
			MenuLightningStringInfo info = null;
			colour_index = colour_id;
			if (string_pool.Count != 0) {
				info = string_pool.Pop();
			} else {
				info = Create_Info();
			}
			info.lightning.Set_Colour(153u + GameDefinitions.COLOURS[colour_index]);
			info.touch_id = id;
			info.px = px;
			info.py = py;
			// A fresh zeroed array, so a pooled strand drops its previous shape.
			info.y_offs = new int[grid_x_max];
			grid.Grid_Position(px, py, out info.grid_x, out info.grid_y);
			Set_Grid_Positions(info);
			strings.Add(info);
			container.Add_Child(info.lightning);
		}

		private void Update_Touch(int id, float px, float py) {
			for (int index = 0; index < strings.Count; index++) {
				MenuLightningStringInfo info = strings[index];
				if (info.touch_id == id) {
					int grid_x, grid_y;
					grid.Grid_Position(px, py, out grid_x, out grid_y);
					info.px = px;
					info.py = py;
					// Points are rebuilt only when the touch enters a new grid cell. The offset at
					// the new column is cleared first, so the strand passes through the touch's
					// row there.
					if (info.grid_y != grid_y || info.grid_x != grid_x) {
						if (info.y_offs[grid_x] != 0) {
							info.y_offs[grid_x] = 0;
						}
						Set_Grid_Positions(info);
					}
					info.grid_x = grid_x;
					info.grid_y = grid_y;
				}
			}
		}

		/// <summary>
		/// random walk of the vertical offsets, outwards from the touched column
		/// </summary>
		private void Anim_Positions(MenuLightningStringInfo info) {
			int centre = info.grid_x;
			int offset = info.y_offs[centre];
			float up, down, step;
			if (info.anim_left) {
				// Walks outward from the touch column, carrying offset so neighbouring columns
				// differ by at most one row. The base range is -0.55 to 0.55, so rounding gives -1
				// or +1 only past ±0.5. If the column sat below the running offset, the low end
				// widens to -0.95, so -1 covers 0.45 of the range and +1 only 0.05, pulling the
				// walk back toward the old shape. A column above widens the top end instead.
				for (int column = centre - 1; column >= 0; column--) {
					up = 0.55f;
					down = -0.55f;
					if (info.y_offs[column] < offset) down -= 0.4f; else if (info.y_offs[column] > offset) up += 0.4f;
					step = FMath.Round(JMath.Random(down, up));
					if (step < 0f) offset--; else if (step > 0f) offset++;
					info.y_offs[column] = offset;
				}
			}
			// The right walk restarts from the touch column's own offset, which neither walk
			// changes.
			offset = info.y_offs[centre];
			if (info.anim_right) {
				for (int column = centre + 1; column < grid_x_max; column++) {
					up = 0.55f;
					down = -0.55f;
					if (info.y_offs[column] < offset) down -= 0.4f; else if (info.y_offs[column] > offset) up += 0.4f;
					step = FMath.Round(JMath.Random(down, up));
					if (step < 0f) offset--; else if (step > 0f) offset++;
					info.y_offs[column] = offset;
				}
			}
		}

		private void Set_Grid_Positions(MenuLightningStringInfo info) {
			int grid_x, grid_y;
			float x, y;
			float px = info.px;
			float py = info.py;
			grid.Grid_Position(px, py, out grid_x, out grid_y);
			grid.Positions_From_Grid(grid_x, grid_y, out x, out y);
			info.lightning.Set_Position(grid_x, x, y);
			info.px = px;
			info.py = py;
			int row = grid_y;
			// Each column's point is the grid position of the touch row shifted by that column's
			// offset. This includes the touch column, so its final point carries y_offs[grid_x] as
			// well.
			for (int column = 0; column < grid_x_max; column++) {
				grid.Positions_From_Grid(column, row + info.y_offs[column], out x, out y);
				info.lightning.Set_Position(column, x, y);
			}
		}

		private void Remove_Touch(int id) {
			for (int index = 0; index < strings.Count; index++) {
				if (strings[index].touch_id == id) {
					// Touch ids are unique in strings because Handle_Touch checks Got_Touch before
					// adding, so stopping at the first match is enough. The info goes to the pool
					// together with its LightningString for reuse.
					string_pool.Push(strings[index]);
					container.Remove_Child(strings[index].lightning);
					strings.RemoveAt(index);
					return;
				}
			}
		}

		private MenuLightningStringInfo Get_Info(int id) {
			for (int index = 0; index < strings.Count; index++) {
				if (strings[index].touch_id == id) return strings[index];
			}
			return null;
		}

		private MenuLightningStringInfo Create_Info() {
			MenuLightningStringInfo info = new MenuLightningStringInfo();
			// One strand point per grid column, matching the length of y_offs.
			LightningString lightning = new LightningString(grid_x_max);
			lightning.Set_On_Screen_Colour(872415231u);
			lightning.Render_Flags |= RenderControl.RENDER_FLAG_OFF_SCREEN;
			lightning.screen_width = 2;
			lightning.off_screen_width = 2;
			info.lightning = lightning;
			return info;
		}

		private void Handle_Touch(object sender, TouchEventArgs e) {
			TouchReference touch = TouchManager.Instance.Get_Touch(e.touch_id);
			// Coordinates are clamped to 0..Width and 0..Height so grid lookups stay on the
			// screen's cells.
			float px = FMath.Max(0f, touch.current_screen_x);
			px = FMath.Min(Definitions.Width, px);
			float py = FMath.Max(0f, touch.current_screen_y);
			py = FMath.Min(Definitions.Height, py);
			if (e.touch_type == TouchEventType.TOUCH_DOWN) {
				if (!Got_Touch(e.touch_id)) {
					TouchReference reference = TouchManager.Instance.Get_Touch(e.touch_id);
					// Colour index 4 is used when the touch began on a QuadTexture hit; otherwise
					// a random index from 1 upward is used, skipping 0.
					int colour = reference.hit_on_touch && reference.current_hit is QuadTexture ? 4 : JMath.RandomI(GameDefinitions.COLOUR_COUNT - 1) + 1;
					Add_Touch(e.touch_id, px, py, colour);
				}
			} else if (e.touch_type == TouchEventType.TOUCH_MOVE) {
				// A move for an id with no strand matches nothing in Update_Touch's loop and has
				// no effect; a release for such an id does the same in Remove_Touch.
				Update_Touch(e.touch_id, px, py);
			} else if (e.touch_type == TouchEventType.TOUCH_UP) {
				Remove_Touch(e.touch_id);
			}
		}
	}
}

/*
 * Runs one half of the board: a rows by columns grid of SurgeTile, one SurgeSideVent per row, a
 * pressure gauge and a pather that tracks occupied cells and fills the per-colour report. Init has
 * to run first; it builds the vents, gauge, pather and grid, and the public buckets field must
 * already be set because the pather receives it there. Tiles are drawn from bucket pools by
 * Get_Tile and returned by Pool_Tile. InsertTile, Remove_Tile and Move_Tile keep the grid and the
 * pather's occupancy in step, and after a change Check_Availability and Check_Vents push empty-row
 * status to the vents. Vent events come back through Handle_Vent_Change and animated tile deaths
 * through Handle_Animator_Tile_Death.
 */
using System;
using System.Collections.Generic;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Audio;
using Sce.PlayStation.Core.Imaging;

namespace Surge {
	public class SurgeSide {
		/// <summary>
		/// Init compares the side id against SIDE_LEFT to decide which edge of the gauge rectangle
		/// the vents sit on.
		/// </summary>
		public const int SIDE_LEFT = 0;
		public const int SIDE_RIGHT = 1;

		/// <summary>
		/// Read only by Handle_Animator_Tile_Death, where it gates the shatter sound and particles;
		/// removal and pooling happen either way.
		/// </summary>
		public bool playing;
		public BucketManager buckets;

		private int rows;
		private int columns;
		private int side;
		private Vector2[,] positions;
		private DisplayContainer container;
		private DisplayContainer icon_container;
		private DisplayContainer edge_container;
		private DisplayContainer vent_container;
		private bool frenzy;
		private int frenzy_id;
		private int _current_selection_id;
		/// <summary>
		/// One entry per row, true when that row holds no tiles at all; rebuilt by
		/// Check_Availability.
		/// </summary>
		private bool[] vent_status;
		/// <summary>
		/// One entry per row, set true on a VENT_OPENED event and false on VENT_CLOSED, indexed by
		/// vent id.
		/// </summary>
		private bool[] vent_report;
		/// <summary>
		/// Indexed by colour id and refilled by the pather on every Check_Availability; handed out
		/// as-is through Report.
		/// </summary>
		private int[] colour_report;
		/// <summary>
		/// Holds the array last passed to Update_Tiles so Frenzy_Start and Frenzy_End can rerun it.
		/// </summary>
		private int[] update_report;
		private SurgeScorer scorer;
		private SurgeSideVent[] vents;
		private SurgeTile[,] tiles;
		private SurgeSidePressureGauge gauge;
		private SurgeSidePather pather;
		private SurgeSideTileAnimator animator;
		private Level_Tile_Distribution_Table tile_table;
		private ParticleManager particles;

		public event EventHandler<SideTileChangeArgs> tile_change_handler;
		public event EventHandler<SideTileMovedArgs> tile_move_handler;
		public event EventHandler<EventArgs> vent_change_handler;

		public int[] Report { get { return colour_report; } }
		public int Row_Count { get { return rows; } }
		public bool[] Vent_Report { get { return vent_report; } }
		/// <summary>
		/// Write-only; the value goes straight to the gauge and is not kept here.
		/// </summary>
		public bool[] Opposite_Vent_Report { set { gauge.opposite_vent_report = value; } }
		public bool[] Vent_Status { get { return vent_status; } }

		/// <summary>
		/// Colour id used for star blocks; a negative value turns star placement off in Get_Tile,
		/// and Flood_Side also needs it below COLOUR_COUNT.
		/// </summary>
		private int m_star_block;
		public int star_block { get { return m_star_block; } set { m_star_block = value; } }

		public SurgeSidePressureGauge pressure_gauge { get { return gauge; } }

		public SurgeSide() {}

		/// <summary>
		/// Stores the shared containers and helpers, then builds one vent per row, the colour
		/// report, the pather, the gauge and an empty tile grid. Every array here is sized from
		/// row_count and column_count, so later row and column indices must stay inside them.
		/// </summary>
		public void Init(int side_id, int row_count, int column_count, float tile_size, DisplayContainer vent_container, DisplayContainer display_container, DisplayContainer icon_container, DisplayContainer edge_container, Vector2[,] tile_positions, Rectangle gauge_rect, SurgeScorer surge_scorer, ParticleManager particle_manager, SurgeSideTileAnimator animator) {
			side = side_id;
			rows = row_count;
			columns = column_count;
			container = display_container;
			this.icon_container = icon_container;
			this.edge_container = edge_container;
			scorer = surge_scorer;
			this.vent_container = vent_container;

			container.touch_children_enabled = true;

			this.animator = animator;
			// Deaths from the animator come back here; the handler ignores tiles whose side
			// differs from this one.
			animator.tile_death_handler += Handle_Animator_Tile_Death;

			positions = tile_positions;
			particles = particle_manager;

			// generate vents.
			vent_status = new bool[rows];
			vent_report = new bool[rows];
			vents = new SurgeSideVent[rows];
			for ( int i=0; i<rows; ++i ) {
				vents[i] = new SurgeSideVent();
				// Each vent takes its Y from the first-column tile of its row; its X sits on the
				// gauge's right edge for the left side and on the gauge's left edge for the right
				// side.
				Vector2 vent_position = tile_positions[i,0].Xy;
				if ( side == SIDE_LEFT ) vent_position.X = gauge_rect.X + gauge_rect.Width;
				else vent_position.X = gauge_rect.X;
				vents[i].Init(side, i, tile_size, vent_container, edge_container, vent_position );
				vents[i].change_handler += Handle_Vent_Change;

				// Each vent's emitter is registered so the particle manager drives it.
				particles.Add_Emitter(vents[i].emitter);
			}

			colour_report = new int[GameDefinitions.COLOUR_COUNT];

			pather = new SurgeSidePather();
			pather.Init(rows, columns, side, buckets);

			gauge = new SurgeSidePressureGauge();
			gauge.Init(row_count, side, gauge_rect, container, scorer);
			// Set after gauge.Init, so this value replaces whatever Init left in max_pressure.
			gauge.max_pressure = GameDefinitions.VENT_PRESSURE_MAX;

			tiles = new SurgeTile[rows,columns];
		}

		/// <summary>
		/// Per-frame order is gauge, vents, live tiles, then blocking flags, so blocking reflects
		/// vent state as updated this frame.
		/// </summary>
		public void Update() {
			gauge.Update();
			for(int i=0; i<vents.Length; ++i) {
				vents[i].Update();
			}
			for ( int i=0; i<rows; ++i ) {
				for ( int j=0; j<columns; ++j ) {
					if ( tiles[i,j] != null ) {
						tiles[i,j].Update();
					}
				}
			}
			Check_Blocked_Vents();
		}

		/// <summary>
		/// report is indexed by colour id. A count of 0, or a tile that is not coloured, stops
		/// sparkle and shake; 1 and 2 pick the single or pair intensity. For example, with
		/// report[3] == 2 every coloured tile of colour 3 gets BLOCK_SPARKLE_PAIR and
		/// BLOCK_SHAKE_PAIR. Values other than 0, 1 and 2 only set the emitter active.
		/// </summary>
		public void Update_Tiles(int[] report) {
			update_report = report;

			for ( int i=0; i<rows; ++i ) {
				for ( int j=0; j<columns; ++j ) {
					if ( tiles[i,j] != null ) {
						int id = tiles[i,j].colour_id;
						if ( id < GameDefinitions.COLOUR_COUNT ) { // dont want to update the star block indicator as it's not a colour block.
							if ( report[id] == 0 || !tiles[i,j].coloured ) {
								tiles[i,j].emitter.Active = false;
								tiles[i,j].Shake(false, 0f);
							} else {
								tiles[i,j].emitter.Active = true;
								if ( report[id] == 1 ) {
									tiles[i,j].emitter.intenstity = GameDefinitions.BLOCK_SPARKLE_SINGLE;
									tiles[i,j].Shake(true, GameDefinitions.BLOCK_SHAKE_SINGLE);
								}
								else if ( report[id] == 2 ) {
									tiles[i,j].emitter.intenstity = GameDefinitions.BLOCK_SPARKLE_PAIR;
									tiles[i,j].Shake(true, GameDefinitions.BLOCK_SHAKE_PAIR);
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// The id is also stored so that tiles made later by Get_Tile start with it.
		/// </summary>
		public void Set_Selection_Id(int id) {
			_current_selection_id = id;
			for ( int i=0; i<rows; ++i ) {
				for ( int j=0; j<columns; ++j ) {
					if ( tiles[i,j] != null ) {
						tiles[i,j].current_selection_id = id;
					}					
				}
			}
		}

		public void Open_Vent_Pair(int vent) {
			vents[vent].Open(false, true);
		}

		/// <summary>
		/// Order matters: Set_Level(0) loads the tile table that Get_Tile needs. Vents are then
		/// closed, their arrows hidden and their kept-open flags cleared.
		/// </summary>
		public void New_Game() {
			Set_Level(0);
			gauge.New_Game();
			Enable_Vents();
			Enable_Pressure();
			for(int i=0; i<vents.Length; ++i) {
				vents[i].Close();
				vents[i].Hide_Arrow();
				vents[i].Kept_open = false;
			}
		}

		/// <summary>
		/// Tiles go straight back to the pools with no animation, followed by one availability and
		/// vent check.
		/// </summary>
		public void Wipe() {
			Remove_All_Tiles();
		}

		/// <summary>
		/// Lets tiles fall to fill gaps before the gauge starts the new round.
		/// </summary>
		public void New_Round() {
			Drop_Columns();
			gauge.New_Round();
		}

		public void Round_Over() {
			gauge.Round_Over();
		}

		/// <summary>
		/// Vent open times shrink linearly with level: at level 2 a vent stays open for
		/// VENT_OPEN_TIME minus twice VENT_OPEN_TIME_LEVEL_DECREASE. Levels past the end of
		/// tile_probabilities reuse its last table; with 5 tables, level 7 reads index 4.
		/// </summary>
		public void Set_Level(int level) {
			gauge.Set_Level(level);
			float open_time = GameDefinitions.VENT_OPEN_TIME - GameDefinitions.VENT_OPEN_TIME_LEVEL_DECREASE * level;
			float pair_open_time = GameDefinitions.VENT_PAIR_OPEN_TIME - GameDefinitions.VENT_PAIR_OPEN_TIME_LEVEL_DECREASE * level;
			for(int i=0; i<vents.Length; ++i) {
				vents[i].vent_open_time = open_time;
				vents[i].vent_pair_open_time = pair_open_time;
			}
			int idx = (level>=GameDefinitions.tile_probabilities.Length?GameDefinitions.tile_probabilities.Length-1:level);
			tile_table = GameDefinitions.tile_probabilities[idx];
		}

		/// <summary>
		/// Appends every coloured tile of the given colour, skipping tiles already in the list, so
		/// the same list can collect across several calls.
		/// </summary>
		public void Select_Colour_Tiles(int id, List<SurgeTile> tile_list) {
			for(int i=0; i<rows; ++i) {
				for(int j=0; j<columns; ++j) {
					if ( tiles[i,j] != null ) {
						if ( tiles[i,j].colour_id == id && tiles[i, j].coloured ) {
							if ( !tile_list.Contains(tiles[i,j]) ) tile_list.Add(tiles[i,j]);
						}
					}
				}
			}
		}

		public void Cleared() {
			Open_All_Vents();
			gauge.Cleared();			
		}

		/// <summary>
		/// Fills every empty cell, dropping all of them in together with staggered delays.
		/// </summary>
		public void Flood_Side() {
			// Positions holds pairs, so only half of STAR_BLOCK_CERTAINS slots are drawn; even
			// entries take a random row and odd entries a random column.
			int num_certains = GameDefinitions.STAR_BLOCK_CERTAINS / 2;
			// This local array hides the positions field of tile coordinates inside this method.
			int[] positions = new int[GameDefinitions.STAR_BLOCK_CERTAINS];
			for ( int i=0; i<num_certains; ++i ) {
				positions[i*2] = JMath.RandomI(rows);
				positions[i*2+1] = JMath.RandomI(columns);
			}
			for ( int i=0; i<rows; ++i ) {
				for ( int j=0; j<columns; ++j ) {
					if ( tiles[i,j] == null ) {
						bool star = false;
						// Star cells are placed only when star_block is a real colour id; two
						// draws that pick the same cell just mark that cell once.
						if ( star_block >= 0 && star_block < GameDefinitions.COLOUR_COUNT ) { // star block
							for ( int a=0; a<num_certains; ++a ) {
								if ( positions[a*2] == i && positions[a*2+1] == j ) {
									star = true;
								}
							}
						}

						// Lower rows start first and columns left to right: with 6 rows and 4
						// columns, cell (5,0) waits 0.12 and cell (0,3) waits 0.81.
						float delay = (rows-i) * columns * 0.03f + j * 0.03f;
						if ( star ) Create_Tile(i, j, true, star_block, delay);
						else Create_Tile(i, j, true, delay);
					}
				}
			}
			// Status is recomputed once after the fill, with vent sounds off.
			Check_Availability();
			Check_Vents(false);
		}

		/// <summary>
		/// Works as a set of the tile types currently on the grid; every value is true.
		/// </summary>
		public Dictionary<TileType, bool> Get_Type_Report()
		{
			Dictionary<TileType, bool> types = new Dictionary<TileType, bool>();
			for ( int i=0; i<rows; ++i ) {
				for ( int j=0; j<columns; ++j ) {
					if ( tiles[i,j] != null ) {
						if ( !types.ContainsKey(tiles[i,j].type) ) {
							types.Add(tiles[i,j].type, true);
						}
					}
				}
			}
			return types;
		}

		public SurgeTile Create_Tile(int row, int column, bool animate, int colour_id, float anim_delay=0f) {
			SurgeTile tile = Get_Tile(colour_id);
			return InsertTile(tile,row,column,animate,anim_delay);
		}

		public SurgeTile Create_Tile(int row, int column, bool animate, float anim_delay=0f) {
			SurgeTile tile = Get_Tile();
			return InsertTile(tile,row,column,animate,anim_delay);
		}

		/// <summary>
		/// A random colour is replaced by star_block when a random draw falls below
		/// STAR_BLOCK_CERTAINTY, but only while star_block is non-negative.
		/// </summary>
		public SurgeTile Get_Tile() {
			int colour_id = JMath.RandomI(GameDefinitions.COLOUR_COUNT);

			if ( star_block >= 0 && JMath.Random() < GameDefinitions.STAR_BLOCK_CERTAINTY ) {	// star block
				colour_id = star_block;
			}
			return Get_Tile(colour_id);
		}

		/// <summary>
		/// A first draw against tile_table.normal decides between a plain tile and a special one. A
		/// special tile then draws r up to tile_table.aggregate and walks the fields as rising
		/// upper bounds: with wildcard 0.1 and switch_2 0.3, r = 0.2 gives SWITCHER2. An r past
		/// every bound leaves NORMAL.
		/// </summary>
		public SurgeTile Get_Tile(int colour_id) {
			TileType type = TileType.NORMAL;
			if ( JMath.Random() < tile_table.normal ) {
				type = TileType.NORMAL;
			} else {
				float r = JMath.Random(tile_table.aggregate);
				if ( r < tile_table.wildcard ) type = TileType.WILDCARD;
				else if ( r < tile_table.switch_2 ) type = TileType.SWITCHER2;
				else if ( r < tile_table.switch_3 ) type = TileType.SWITCHER3;
				else if ( r < tile_table.switch_4 ) type = TileType.SWITCHER4;
				else if ( r < tile_table.bomb ) type = TileType.BOMB;
				else if ( r < tile_table.x2 ) type = TileType.X2;
				else if ( r < tile_table.x3 ) type = TileType.X3;
				else if ( r < tile_table.frenzy ) type = TileType.FRENZY;
			}
			return Get_Tile(type, colour_id);
		}

		/// <summary>
		/// Takes one tile, two quads and a selection animation from the buckets, plus a frenzy icon
		/// only for FRENZY tiles; Pool_Tile returns exactly these. Added() runs before colour and
		/// type are set, then the current frenzy state and star flag are applied.
		/// </summary>
		public SurgeTile Get_Tile(TileType type, int colour_id) {
			SurgeTile tile = buckets.surge_tiles.Get();
			QuadTexture quad = buckets.quad_textures.Get();
			QuadTexture quad_icon = buckets.quad_textures.Get();
			tile.tile_container = container;
			tile.icon_container = icon_container;
			tile.edge_container = edge_container;
			tile.selection_anim = buckets.quad_texture_anims.Get();
			tile.quad = quad;
			tile.quad_icon = quad_icon;
			if ( type == TileType.FRENZY ) tile.frenzy_icon = buckets.quad_texture_anims.Get();
			else tile.frenzy_icon = null;
			particles.Add_Emitter(tile.emitter);

			tile.Added();

			tile.colour_id = colour_id;
			tile.type = type;
			tile.current_selection_id = _current_selection_id;

			if ( frenzy ) tile.Frenzy_Start(frenzy_id);

			// Only NORMAL tiles of the star colour get starred; special types of that colour do
			// not.
			if ( colour_id == star_block && type == TileType.NORMAL ) {
				tile.Starred = true;
			}

			return tile;
		}

		/// <summary>
		/// Returns every pooled part and detaches the emitter. Each of the four edges is pooled
		/// only when marked available, using the quad that Set_Edge_Unavailable hands back. Reset
		/// comes before the tile returns to its bucket.
		/// </summary>
		public void Pool_Tile(SurgeTile tile) {
			particles.Remove_Emitter(tile.emitter);
			buckets.quad_textures.Pool(tile.quad);
			buckets.quad_textures.Pool(tile.quad_icon);
			buckets.quad_texture_anims.Pool(tile.selection_anim);
			tile.selection_anim = null;
			if ( tile.frenzy_icon != null ) {
				buckets.quad_texture_anims.Pool(tile.frenzy_icon);
				tile.frenzy_icon = null;
			}
			if ( tile.Get_Edge_Available(0) ) buckets.quad_textures.Pool( tile.Set_Edge_Unavailable(0) );
			if ( tile.Get_Edge_Available(1) ) buckets.quad_textures.Pool( tile.Set_Edge_Unavailable(1) );
			if ( tile.Get_Edge_Available(2) ) buckets.quad_textures.Pool( tile.Set_Edge_Unavailable(2) );
			if ( tile.Get_Edge_Available(3) ) buckets.quad_textures.Pool( tile.Set_Edge_Unavailable(3) );

			tile.Reset();
			buckets.surge_tiles.Pool(tile);
		}

		/// <summary>
		/// Writes the tile into the cell without checking what was there; callers pass empty cells.
		/// The tile first sits one screen height above its slot. With animate it is moved down
		/// through tile_move_handler after anim_delay; otherwise it snaps straight into place.
		/// </summary>
		public SurgeTile InsertTile(SurgeTile tile, int row, int column, bool animate=false, float anim_delay=0f) {
			tiles[row,column] = tile;
			pather.Set_Tile_Occupied(row, column, true);
			tile.row = row;
			tile.column = column;
			tile.side = side;

			float x = positions[row,column].X;
			float y = positions[row,column].Y;
			tile.PositionX = x;
			tile.PositionY = -Definitions.Height + y;
			
			if ( tile_change_handler != null ) tile_change_handler(this, new SideTileChangeArgs(side, tile, TileChangeType.ADDED));

			tile.Add();

			if ( animate ) {
				tile_move_handler(this, new SideTileMovedArgs(tile, x, y, anim_delay));
			} else {
				tile.PositionY = y;
			}

			return tile;
		}

		public void Remove_All_Tiles() {
			for ( int i=0; i<rows; ++i ) {
				for ( int j=0; j<columns; ++j ) {
					Remove_Tile(i,j,false,false);
				}
			}
			Check_Availability();
			Check_Vents(false);
		}

		/// <summary>
		/// An empty cell is a no-op. The cell and the pather are cleared before any handler runs.
		/// With do_anim the tile goes to the animator and is pooled later in
		/// Handle_Animator_Tile_Death; otherwise it is removed and pooled at once.
		/// </summary>
		public void Remove_Tile(int row, int column, bool do_check=true, bool do_anim=false) {
			if ( tiles[row,column] != null ) {
				SurgeTile tile = tiles[row,column];
				tiles[row,column] = null;
				pather.Set_Tile_Occupied(row, column, false);

				tile.Killed();

				if ( tile_change_handler != null ) tile_change_handler(this, new SideTileChangeArgs(side, tile, TileChangeType.REMOVED));
				if ( do_anim ) {
					animator.Add_Tile_Electic(tile, true);
				} else {
					tile.Remove();
					Pool_Tile(tile);
				}
				if ( do_check ) {
					Check_Availability();
					// Vent sounds play only when the removal is animated.
					Check_Vents(do_anim);
				}
			}
		}

		/// <summary>
		/// Any tile already at the destination is removed and pooled first, and that removal runs
		/// the availability and vent checks. The grid and the pather are then updated at both
		/// cells.
		/// </summary>
		public void Move_Tile(int row_from, int column_from, int row_to, int column_to, bool animate) {
			SurgeTile tile = tiles[row_from, column_from];
			if ( tile != null ) {
				if ( tiles[row_to, column_to] != null ) {
					Remove_Tile(row_to, column_to,true,false);
				}
				tile.row = row_to;
				tile.column = column_to;
				tiles[row_to, column_to] = tile;
				tiles[row_from, column_from] = null;
				pather.Set_Tile_Occupied(row_from, column_from, false);
				pather.Set_Tile_Occupied(row_to, column_to, true);

				if( animate ) {
					tile_move_handler(this, new SideTileMovedArgs(tile, positions[row_to, column_to].X, positions[row_to, column_to].Y, 0f));
				} else {
					tile.PositionX = positions[row_to, column_to].X;
					tile.PositionY = positions[row_to, column_to].Y;
				}
			}
		}

		/// <summary>
		/// The flag and id are kept so that tiles created during the frenzy start in frenzy too.
		/// The colour report is then rebuilt and the last update report reapplied.
		/// </summary>
		public void Frenzy_Start(int id) {
			frenzy = true;
			frenzy_id = id;
			for(int i=0; i<rows; ++i) {
				for(int j=0; j<columns; ++j) {
					if ( tiles[i,j] != null ) {
						tiles[i,j].Frenzy_Start(id);
					}
				}
			}
			Check_Availability();
			Update_Tiles(update_report);
		}

		public void Frenzy_End() {
			frenzy = false;
			for(int i=0; i<rows; ++i) {
				for(int j=0; j<columns; ++j) {
					if ( tiles[i,j] != null ) {
						tiles[i,j].Frenzy_End();
					}
				}
			}
			Update_Tiles(update_report);
			Check_Availability();
		}

		public bool Column_Top_Is_Empty(int column) {
			return (tiles[0,column] == null);
		}

		public bool Gauge_Is_Full() {
			// Exact float equality, so this is true only when pressure sits exactly at
			// max_pressure.
			return gauge.pressure == gauge.max_pressure;
		}
		public float Get_Gauge_Pressure_Unit() {
			// Pressure as a fraction of the maximum: pressure 30 with max 120 gives 0.25.
			return gauge.pressure / gauge.max_pressure;
		}
		public float Get_Gauge_Pressure_Rate() {
			return gauge.actual_pressure_rate;
		}
		public void Flash_Pressure_Warning() {
			gauge.Flash_Pressure_Warning();
		}
		public void Show_Pressure_Arrow(DisplayContainer container) {
			gauge.Show_Arrow(container);
		}
		public void Hide_Pressure_Arrow() {
			gauge.Hide_Arrow();
		}
		public void Show_Vent_Arrows(DisplayContainer arrow_container, float scale) {
			for ( int i=0; i<rows; ++i) {
				vents[i].Show_Arrow(arrow_container, scale);
			}
		}
		public void Hide_Vent_Arrows() {
			for ( int i=0; i<rows; ++i) {
				vents[i].Hide_Arrow();
			}
		}

		/// <summary>
		/// Scans from row 0 downward and keeps the last empty row before the first occupied one.
		/// With 6 rows and tiles in rows 4 and 5, target is 3. The tile is inserted at its slot,
		/// lifted to Y = -100, then animated back down to the slot.
		/// </summary>
		public void Drop_Tile_In_Column(int column, int colour_id, TileType type) {
			int target = 0;
			for ( int i=0; i<rows; ++i ) {
				if ( tiles[i,column] == null ) {
					target = i;
				} else {
					break;
				}
			}
			SurgeTile tile = Get_Tile(type, colour_id);
			InsertTile(tile, target, column);
			float x = tile.PositionX;
			float y = tile.PositionY;
			tile.PositionY = -100;
			tile_move_handler(this, new SideTileMovedArgs(tile, x, y, 0f));

			Check_Availability();
			Check_Vents(true);
		}

		/// <summary>
		/// Applies gravity to each column, with row rows-1 as the bottom. target is the next free
		/// row below the tiles already seen. A tile above target moves down to it; a tile at or
		/// below target resets target to the row above itself. For example, with 5 rows and tiles
		/// in rows 1 and 4, target starts at 3 and the tile in row 1 moves to row 3.
		/// </summary>
		public void Drop_Columns() {
			for(int i=0; i<columns; ++i) {
				int target = tiles[rows-1,i] == null ? rows-1 : rows-2;
				for ( int j=rows-1; j>=0; --j ) {
					if ( tiles[j,i] != null ) {
						if ( target > j ) {
							Move_Tile(j, i, target, i, true);
							--target;
						} else {
							target = j-1;
						}
					}
				}
			}
			Check_Availability();
			Check_Vents(true);
		}
		/// <summary>
		/// colour_report is zeroed first because the pather fills it in place through ref.
		/// </summary>
		private void Check_Availability() {
			for ( int i=0; i<colour_report.Length; ++i ) {
				colour_report[i] = 0;
			}
			pather.Check_Availability(ref tiles, ref colour_report);
			for(int j=0; j<rows; ++j) {
				bool empty = true;
				for(int k=columns-1; k>=0; --k ) {
					if ( tiles[j,k] != null ) {
						empty = false;
						break;
					}
				}
				vent_status[j] = empty;
			}
		}

		public void Disable_Blocks() {
			for ( int i=0; i<rows; ++i ) {
				for ( int j=columns-1; j>=0; --j ) {
					if ( tiles[i,j] != null ) {
						tiles[i,j].Enabled = false;
					}
				}
			}
		}

		public void Enable_Blocks() {
			for ( int i=0; i<rows; ++i ) {
				for ( int j=columns-1; j>=0; --j ) {
					if ( tiles[i,j] != null ) {
						tiles[i,j].Enabled = true;
					}
				}
			}
		}

		public void Enable_Pressure() {
			gauge.Enabled = true;
		}

		public void Disable_Pressure() {
			gauge.Enabled = false;
		}

		public void Close_Vents() {
			for(int i=0; i<rows; ++i) {
				vents[i].Close();
			}			
		}

		public void Enable_Vents() {
			for(int i=0; i<rows; ++i) {
				vents[i].Enabled = true;
			}			
		}

		public void Disable_Vents() {
			for(int i=0; i<rows; ++i) {
				vents[i].Enabled = false;
			}			
		}

		public void Enable_Vent(int vent_id) {
			vents[vent_id].Enabled = true;
		}

		public void Disable_Vent(int vent_id) {
			vents[vent_id].Enabled = false;
		}

		public void Open_All_Vents() {
			for(int i=0; i<rows; ++i) {
				vents[i].Open(true, true);
			}				
		}

		public void Keep_Vents_Open() {
			// Only vents that are open now are marked; closed vents keep their flag.
			for(int i=0; i<rows; ++i) {
				if ( vents[i].Is_Open ) vents[i].Kept_open = true;
			}							
		}

		public void Turn_On_Vent_Timeout() {
			for(int i=0; i<rows; ++i) {
				if ( vents[i].Is_Open ) vents[i].Kept_open = false;
			}							
		}

		/// <summary>
		/// Available is assigned only when it differs from the row's empty status, so its setter
		/// runs only on a real change. play_sounds follows do_sounds during the assignment and is
		/// then set back to true.
		/// </summary>
		private void Check_Vents(bool do_sounds) {
			for ( int i=0; i<rows; ++i ) {
				vents[i].play_sounds = do_sounds;
				if ( vent_status[i] ) {
					if ( !vents[i].Available ) {
						vents[i].Available = vent_status[i];
					}
				} else {
					if ( vents[i].Available ) {
						vents[i].Available = vent_status[i];
					}
				}
				vents[i].play_sounds = true;
			}
		}

		private void Check_Blocked_Vents() {
			for ( int i=0; i<rows; ++i ) {
				// A row's tiles are flagged blocking while its vent is unavailable and has been
				// touched.
				bool blocking = (!vents[i].Available && vents[i].touched);
				for ( int j=0; j<columns; ++j ) {					
					if ( tiles[i,j] != null ) {
						tiles[i,j].blocking = blocking;
					}
				}
			}
		}

		/// <summary>
		/// Open and close events feed the gauge and vent_report by vent id. Availability events
		/// rebuild the colour report and row status. Listeners are notified after every event, with
		/// null arguments.
		/// </summary>
		private void Handle_Vent_Change(object sender, SurgeVentEventArgs args) {
			SurgeSideVent vent = sender as SurgeSideVent;

			if ( args.type == SurgeVentEventType.VENT_OPENED ) {
				gauge.Update_Vent(vent.id, true);
				vent_report[vent.id] = true;
			} else if ( args.type == SurgeVentEventType.VENT_CLOSED ) {
				gauge.Update_Vent(vent.id, false);
				vent_report[vent.id] = false;
			} else if ( args.type == SurgeVentEventType.VENT_AVAILABLE ) {
				Check_Availability();
			} else if ( args.type == SurgeVentEventType.VENT_UNAVAILABLE ) {
				Check_Availability();
			}

			if ( vent_change_handler != null ) vent_change_handler(this, null);
		}

		/// <summary>
		/// Finishes removals started by Remove_Tile with do_anim, for tiles on this side only.
		/// Outside frenzy a bomb gets its own sound instead of the shatter sound.
		/// </summary>
		private void Handle_Animator_Tile_Death(object sender, TileDeathEventArgs args) {
			if ( args.tile.side == side ) {
				SurgeTile tile = args.tile;

				if ( playing ) {
					int sound_id = SoundDefinitions.ID_SHATTER;
					if ( tile.type == TileType.BOMB && !frenzy ) sound_id = SoundDefinitions.ID_BOMB_DESTROYED;

					SoundManager.Play_Sound(sound_id, 50);

					particles.Shatter_Box(tile.PositionX, tile.PositionY, SurgeTile.tile_size, SurgeTile.tile_size, tile.Get_Frame());
				}

				args.tile.Remove();
				Pool_Tile(args.tile);
			}
		}
	}
}

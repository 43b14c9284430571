using System.Collections.Generic;
using Sce.PlayStation.Core;
using Xunit;

namespace Surge.Tests
{
	/// <summary>
	/// Rules of play, through the game's own classes joined as SurgeGame and SurgeSide join them:
	/// chain scoring, levels, which tiles are available, the round timer.
	/// </summary>
	public class RulesTests
	{
		BucketManager buckets;
		ParticleManager particles;
		DisplayContainer container;

		public RulesTests()
		{
			Game.Boot();
			buckets = new BucketManager();
			buckets.Init();
			container = new DisplayContainer();
			particles = new ParticleManager();
			particles.Init(container, container);
		}

		/// <summary>
		/// A tile put together as SurgeSide.Get_Tile does.
		/// </summary>
		SurgeTile Tile(TileType type, int colour_id)
		{
			SurgeTile tile = buckets.surge_tiles.Get();
			tile.tile_container = tile.icon_container = tile.edge_container = container;
			tile.selection_anim = buckets.quad_texture_anims.Get();
			tile.quad = buckets.quad_textures.Get();
			tile.quad_icon = buckets.quad_textures.Get();
			particles.Add_Emitter(tile.emitter);
			tile.colour_id = colour_id;
			tile.type = type;
			tile.current_selection_id = -1;
			return tile;
		}

		/// <summary>
		/// A scorer set up as SurgeGame sets it up, at the start of a game with no vents open.
		/// </summary>
		SurgeScorer Scorer()
		{
			SurgeScoreDisplay score = new SurgeScoreDisplay();
			score.Init(container);
			SurgeScoreDisplay target = new SurgeScoreDisplay();
			target.Init(container);
			SurgeEndRoundScoreDisplay round = new SurgeEndRoundScoreDisplay();
			round.Init(container);
			SurgeScorer scorer = new SurgeScorer();
			scorer.Init(score, target, round);
			scorer.New_Game();
			scorer.vent_report = new int[GameDefinitions.COLOUR_COUNT];
			return scorer;
		}

		[Fact]
		public void Chain_Scores_Per_Tile_With_Stars_Vents_And_Multipliers()
		{
			SurgeScorer scorer = Scorer();
			// Points only: no level, trophy or best-score popup.
			scorer.tutorial = true;
			scorer.vent_report[0] = 1;
			SurgeTile star = Tile(TileType.NORMAL, 0);
			star.Starred = true;
			scorer.Tiles_Destroyed(new List<SurgeTile> { Tile(TileType.NORMAL, 0), Tile(TileType.NORMAL, 0), star, Tile(TileType.X2, 0) }, 0, true, true);
			// Four tiles, each worth four times its base: 3 x 400 + 2000, x2 for one open vent, x2 for the X2 tile.
			Assert.Equal(2000f, star.awarded_points);
			Assert.Equal(12800, scorer.Score);
			// Without the increment each tile counts once; two vents give x4, X3 x3, and an X2 in a frenzy nothing.
			scorer.vent_report[1] = 2;
			SurgeTile frenzied = Tile(TileType.X2, 1);
			frenzied.Frenzy_Start(1);
			scorer.Tiles_Destroyed(new List<SurgeTile> { Tile(TileType.NORMAL, 1), Tile(TileType.X3, 1), frenzied }, 1, false, true);
			Assert.Equal(12800 + 300 * 4 * 3, scorer.Score);
		}

		[Fact]
		public void Level_Rises_Once_At_Each_Threshold_With_Its_Bonus()
		{
			SurgeScorer scorer = Scorer();
			int ups = 0;
			scorer.level_change_handler += (sender, args) => ups++;
			scorer.Add_Points(GameDefinitions.LEVEL_THRESHOLDS[0] - 1);
			Assert.Equal(0, scorer.Current_Level);
			scorer.Add_Points(1);
			Assert.Equal(1, scorer.Current_Level);
			Assert.Equal(GameDefinitions.LEVEL_THRESHOLDS[0] + GameDefinitions.LEVEL_BONUS, scorer.Score);
			scorer.Add_Points(GameDefinitions.LEVEL_THRESHOLDS[1] - scorer.Score - 1);
			Assert.Equal(1, scorer.Current_Level);
			scorer.Add_Points(1);
			Assert.Equal(2, scorer.Current_Level);
			Assert.Equal(2, ups);
		}

		[Fact]
		public void Only_Tiles_Open_To_The_Inner_Column_Are_Available()
		{
			// Column 3 is the inner column, next to the play area; tiles cut off from it by other
			// tiles (0,0), (4,0) and the pocket's (5,0), (5,1) are not available.
			string[] board = { "XX..", "X...", "....", "XXX.", "X.X.", "XXX." };
			string[] open = { ".X..", "X...", "....", "XXX.", "..X.", "..X." };
			foreach (int side in new[] { 0, 1 })
			{
				SurgeSidePather pather = new SurgeSidePather();
				pather.Init(6, 4, side, buckets);
				SurgeTile[,] tiles = new SurgeTile[6, 4];
				for (int r = 0; r < 6; r++)
					for (int c = 0; c < 4; c++)
						if (board[r][c] == 'X')
						{
							tiles[r, c] = Tile(TileType.NORMAL, r);
							pather.Set_Tile_Occupied(r, c, true);
						}
				int[] report = new int[GameDefinitions.COLOUR_COUNT];
				pather.Check_Availability(ref tiles, ref report);
				for (int r = 0; r < 6; r++)
					for (int c = 0; c < 4; c++)
						if (tiles[r, c] != null)
							Assert.True(tiles[r, c].available == (open[r][c] == 'X'), "side " + side + " tile " + r + "," + c);
				// The open face points at the inner column: screen right on the left side, screen left on the right.
				Assert.True(tiles[0, 1].Get_Edge_Available(side == 0 ? SurgeTile.EDGE_RIGHT : SurgeTile.EDGE_LEFT));
				Assert.False(tiles[0, 1].Get_Edge_Available(side == 0 ? SurgeTile.EDGE_LEFT : SurgeTile.EDGE_RIGHT));
				// Tiles are counted by colour (here, colour = row).
				Assert.Equal(new[] { 2, 1, 0, 3, 2, 3 }, report);
			}
		}

		[Fact]
		public void A_Drop_Added_During_An_Electric_Animation_Reports_Its_Landing()
		{
			Time.Reset_Game_Timer();
			SurgeSideTileAnimator animator = new SurgeSideTileAnimator();
			animator.Init(4, container, buckets);
			animator.drop_time = 0.05f;
			int dropped = 0;
			animator.tiles_dropped_handler += (sender, args) => dropped++;
			animator.tile_death_handler += (sender, args) => { };
			SurgeTile tile = Tile(TileType.NORMAL, 0);
			animator.Add_Tile_Electic(Tile(TileType.NORMAL, 1), true);
			animator.Add_Tile(tile, 0, 0);
			for (int i = 0; i < 200 && animator.Is_Animating; i++)
			{
				System.Threading.Thread.Sleep(5);
				animator.Update();
			}
			Assert.Equal(1, dropped);
		}

		[Fact]
		public void An_Edge_Spans_The_Tile_With_Its_Frame_Proportions()
		{
			SurgeTile tile = Tile(TileType.NORMAL, 0);
			QuadTexture edge = buckets.quad_textures.Get();
			tile.Set_Edge_Available(SurgeTile.EDGE_TOP, edge);
			TextureInfo info = TextureManager.Instance.Get_Texture_Info(TextureDefinitions.ID_GAME_BLOCKS_EDGES);
			Assert.Equal(info.frame_height * SurgeTile.tile_size / (float)info.frame_width, edge.GetVertexPosition(0, 1) - edge.GetVertexPosition(2, 1), 2);
		}

		static void Run(SurgeTimer timer, int seconds)
		{
			Time.game_delta = 1f;
			for (int i = 0; i < seconds; i++) timer.Update();
		}

		[Fact]
		public void Round_Timer_Ends_Rounds_And_Pays_The_Time_Left_After_A_Clear()
		{
			SurgeScorer scorer = Scorer();
			scorer.tutorial = true;
			SurgeTimer timer = new SurgeTimer();
			timer.Init(container, new Rectangle(100, 60, 996, 560), scorer);
			int ends = 0;
			timer.timer_handler += (sender, args) => ends++;
			timer.New_Game();
			Run(timer, 19);
			Assert.Equal(0, ends);
			Run(timer, 1);
			Assert.Equal(1, ends);
			// Once out, it waits for the next round.
			Run(timer, 5);
			Assert.Equal(1, ends);

			timer.New_Round();
			// A freeze tile holds the time for five seconds; four more pass, leaving 16.
			timer.Tiles_Destroyed(new List<SurgeTile> { Tile(TileType.FREEZE, 0) }, 0, true);
			Run(timer, 9);
			timer.Cleared();
			// The time left runs out three times as fast, each second of it paid to the scorer.
			Run(timer, 5);
			Assert.Equal(15 * GameDefinitions.CLEARED_TIME_BONUS_PER_SECOND, scorer.Score);
			Assert.Equal(1, ends);
			Run(timer, 1);
			Assert.Equal(16 * GameDefinitions.CLEARED_TIME_BONUS_PER_SECOND, scorer.Score);
			Assert.Equal(2, ends);
		}
	}
}

/*
 * Lays out one leaderboard row as three text fields (rank, name and score) inside one container,
 * then fills and colours them from a single high-score entry. The constructor fixes the font and
 * horizontal offsets once, and Show_Score can be called again and again to refill the same row.
 */
using Sce.PlayStation.Core;

using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;



namespace Surge
{
	public class LeaderBoardScoreDisplay
	{
		public DisplayContainer container;

		protected FontPlotter rank_field;
		protected FontPlotter name_field;
		protected FontPlotter score_field;

		public float height;

		public LeaderBoardScoreDisplay()
		{
			this.container = new DisplayContainer();

			int font_id = 6;
			this.rank_field = new FontPlotter();
			this.name_field = new FontPlotter();
			this.score_field = new FontPlotter();

			// Row height is the font map's character height minus 6 pixels; a 30-pixel font gives
			// 24.
			this.height = FontManager.Instance.Get_Font_Map(font_id).CharPixelHeight - 6;
			this.score_field.align = QuadAlign.Left;

			// Every score character takes the width of a digit less 2 pixels. With left alignment,
			// scores of equal length end at the same X in every row.
			this.score_field.Set_Force_Monospace(true, FontManager.Instance.Get_Font_Map(font_id).Get_Numbers_Char_Width() - 2);

			this.rank_field.font_id = this.name_field.font_id = this.score_field.font_id = font_id;

			// Offsets are relative to the container origin. For a width of 960, rank sits at -240,
			// name at -144 and score at +240.
			this.rank_field.PositionX = -Definitions.Width * 0.25f;
			this.name_field.PositionX = -Definitions.Width * 0.15f;
			this.score_field.PositionX = Definitions.Width * 0.25f;

			this.container.Add_Child(this.rank_field);
			this.container.Add_Child(this.name_field);
			this.container.Add_Child(this.score_field);
		}

		public void Show_Score(Online.highscore score)
		{
			// The player's own entry gets its own colour, and all three fields share whichever
			// colour is chosen.
			uint colour = score.isPlayer ? GameDefinitions.HIGHSCORE_COLOUR_PLAYER : GameDefinitions.HIGHSCORE_COLOUR_OTHER;

			this.rank_field.Set_Colour(colour);
			this.name_field.Set_Colour(colour);
			this.score_field.Set_Colour(colour);

			this.rank_field.Set_String(score.rank.ToString());
			this.name_field.Set_String(score.name);
			this.score_field.Set_String(score.score.ToString(GameDefinitions.SCORE_FORMAT));
		}
	}
}

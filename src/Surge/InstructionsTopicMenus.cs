/*
 * Three instruction screens reuse the paged layout by filling its arrays after the base Build. The
 * overview and blocks screens page through matched lists, where page_count comes from titles and
 * textures carry two entries per page. The controls screen instead shows a single page with two
 * paragraphs, each marked by a dash. It hides the arrows and the title field and moves the first
 * paragraph up into the title's place.
 */
using System;

namespace Surge {
	/// <summary>
	/// Single page describing the controls.
	/// </summary>
	public class InstructionsControlsMenu : InstructionsSubMenu {
		protected FontPlotter dash1;
		protected FontPlotter dash2;
		protected FontPlotter dash3;
		protected FontPlotter body_field_2;
		protected FontPlotter body_field_3;

		public InstructionsControlsMenu() {
		}

		protected override void Build() {
			base.Build();
			titles = new string[] { "#INS_TITLE_CONTROLS#" };
			bodies = new string[] { "#INS_BODY_CONTROLS_1#" };
			textures = new int[] {
				TextureDefinitions.ID_INSTR_6,
				TextureDefinitions.ID_INSTR_4
			};

			body_field_2 = new FontPlotter();
			// body_field_2 copies the body field's font, width and scale so the second paragraph matches
			// the first.
			body_field_2.font_id = body_field.font_id;
			body_field_2.PositionX = body_field.PositionX;
			body_field_2.Set_Multiline(true);
			body_field_2.Set_Width(body_field.Get_Width());
			body_field_2.ScaleX = body_field_2.ScaleY = body_field.ScaleX;

			// Each dash uses the body's font and scale and is right-aligned at the body's X. dash1
			// goes with the first paragraph and dash2 with the second.
			dash1 = new FontPlotter();
			dash1.font_id = body_field.font_id;
			dash1.align = QuadAlign.Right;
			dash1.PositionX = body_field.PositionX;
			dash1.ScaleX = dash1.ScaleY = body_field.ScaleX;

			dash2 = new FontPlotter();
			dash2.font_id = body_field.font_id;
			dash2.align = QuadAlign.Right;
			dash2.PositionX = body_field.PositionX;
			dash2.ScaleX = dash2.ScaleY = body_field.ScaleX;

			container.Add_Child(body_field_2);
			container.Add_Child(dash1);
			container.Add_Child(dash2);

			dash1.Set_String("-");
			dash2.Set_String("-");
			body_field_2.Set_String("#INS_BODY_CONTROLS_2#");

			page_title = "#INS_TITLE_CONTROLS#";
			page_count = titles.Length;

			// The first paragraph and its dash take the title field's Y, because main_field is
			// hidden on this screen and a single page needs no arrows.
			body_field.PositionY = dash1.PositionY = main_field.PositionY;
			left_button.container.Visible = right_button.container.Visible = false;
			main_field.Visible = false;
		}

		public override void Added(object data) {
			base.Added(data);
			// This runs after base.Added has set page 0's body string, so Get_Height reflects the
			// actual text. The second paragraph and dash2 then land 5 pixels below the first
			// paragraph.
			body_field_2.PositionY = dash2.PositionY = body_field.PositionY + body_field.Get_Height() + 5f;
		}

		protected override void Set_Page(int index) {
			base.Set_Page(index);
			// Replaces the base title, which would read page_title followed by 1/1, with the plain
			// title.
			Set_Title(page_title);
		}
	}

	/// <summary>
	/// Overview pages.
	/// </summary>
	public class InstructionsOverViewMenu : InstructionsSubMenu {
		public InstructionsOverViewMenu() {
		}

		protected override void Build() {
			base.Build();
			// Four pages: the first three share one title string and differ only in body, while
			// the fourth has its own title. The eight textures give two images per page.
			titles = new string[] {
				"#INS_BODY_OVERVIEW_1#",
				"#INS_BODY_OVERVIEW_1#",
				"#INS_BODY_OVERVIEW_1#",
				"#INS_BODY_OVERVIEW_5#"
			};
			bodies = new string[] {
				"#INS_BODY_OVERVIEW_2#",
				"#INS_BODY_OVERVIEW_3#",
				"#INS_BODY_OVERVIEW_4#",
				"#INS_BODY_OVERVIEW_6#"
			};
			textures = new int[] {
				TextureDefinitions.ID_INSTR_0,
				TextureDefinitions.ID_INSTR_1,
				TextureDefinitions.ID_INSTR_2,
				TextureDefinitions.ID_INSTR_3,
				TextureDefinitions.ID_INSTR_4,
				TextureDefinitions.ID_INSTR_5,
				TextureDefinitions.ID_INSTR_6,
				TextureDefinitions.ID_INSTR_7
			};
			page_title = "#INS_TITLE_OVERVIEW#";
			// page_count must equal titles.Length so the arrow wrap and the n/m counter stay
			// within titles, bodies and textures.
			page_count = titles.Length;
		}
	}

	/// <summary>
	/// Pages describing the special blocks.
	/// </summary>
	public class InstructionsBlocksMenu : InstructionsSubMenu {
		public InstructionsBlocksMenu() {
		}

		protected override void Build() {
			base.Build();
			// Seven pages, with titles taking the odd-numbered strings and bodies the even ones.
			// The fourteen textures pair up per block, so page 0 shows the two STAR images and
			// page 6 the two FRENZY images.
			titles = new string[] {
				"#INS_BODY_BLOCKS_1#",
				"#INS_BODY_BLOCKS_3#",
				"#INS_BODY_BLOCKS_5#",
				"#INS_BODY_BLOCKS_7#",
				"#INS_BODY_BLOCKS_9#",
				"#INS_BODY_BLOCKS_11#",
				"#INS_BODY_BLOCKS_13#"
			};
			bodies = new string[] {
				"#INS_BODY_BLOCKS_2#",
				"#INS_BODY_BLOCKS_4#",
				"#INS_BODY_BLOCKS_6#",
				"#INS_BODY_BLOCKS_8#",
				"#INS_BODY_BLOCKS_10#",
				"#INS_BODY_BLOCKS_12#",
				"#INS_BODY_BLOCKS_14#"
			};
			textures = new int[] {
				TextureDefinitions.ID_INST_STAR_1,
				TextureDefinitions.ID_INST_STAR_2,
				TextureDefinitions.ID_INST_X2_1,
				TextureDefinitions.ID_INST_X2_2,
				TextureDefinitions.ID_INST_X3_1,
				TextureDefinitions.ID_INST_X3_2,
				TextureDefinitions.ID_INST_SWITCH_1,
				TextureDefinitions.ID_INST_SWITCH_2,
				TextureDefinitions.ID_INST_BOMB_1,
				TextureDefinitions.ID_INST_BOMB_2,
				TextureDefinitions.ID_INST_WILD_1,
				TextureDefinitions.ID_INST_WILD_2,
				TextureDefinitions.ID_INST_FRENZY_1,
				TextureDefinitions.ID_INST_FRENZY_2
			};
			page_title = "#INS_TITLE_BLOCKS#";
			page_count = titles.Length;
		}
	}
}

/*
 * Shows instruction pages one at a time. Each page has a title line, a multiline body and a pair
 * of images, and left and right arrows cycle through the pages, wrapping at both ends. Build lays
 * out the shared widgets once, and subclasses fill titles, bodies, textures, page_title and
 * page_count after calling it. Each time the screen is added it returns to the first page, and
 * every page change goes through Set_Page.
 */
namespace Surge {
	/// <summary>
	/// A paged instruction screen: two images, a title and a body text per page,
	/// with arrow buttons to step through the pages.
	/// </summary>
	public class InstructionsSubMenu : SurgeMenuScreen {
		protected QuadTexture image_left;
		protected QuadTexture image_right;
		protected FontPlotter main_field;
		protected FontPlotter body_field;
		protected MenuButtonArrow left_button;
		protected MenuButtonArrow right_button;
		protected int current_page;
		protected int page_count;
		protected string page_title;
		protected string[] titles;
		protected string[] bodies;
		protected int[] textures;

		public InstructionsSubMenu() {
		}

		protected override void Build() {
			base.Build();
			back_button.container.Visible = true;

			//images
			image_left = new QuadTexture();
			image_left.autosize_on_texture_set = false;
			image_left.SetWidth(326f);
			image_left.SetHeight(200f);
			image_left.Texture = TextureDefinitions.ID_INSTR_0;

			image_right = new QuadTexture();
			image_right.autosize_on_texture_set = false;
			image_right.SetWidth(326f);
			image_right.SetHeight(200f);
			image_right.Texture = TextureDefinitions.ID_INSTR_0;

			image_left.varying_texture = image_right.varying_texture = true;
			image_left.PositionY = image_right.PositionY = Definitions.Height * 0.34f;
			// The images are 326 wide with centres 168 either side of the screen centre, so the
			// centres are 336 apart and the inner edges leave a 336 - 326 = 10 pixel gap.
			image_left.PositionX = Definitions.Width * 0.5f - 168f;
			image_right.PositionX = Definitions.Width * 0.5f + 168f;

			//text
			main_field = new FontPlotter();
			main_field.font_id = 6;
			body_field = new FontPlotter();
			body_field.font_id = 5;
			body_field.Set_Width(Definitions.Width * 0.95f);
			body_field.Set_Multiline(true);
			main_field.PositionX = body_field.PositionX = Definitions.Width * 0.025f;
			main_field.PositionY = Definitions.Height * 0.53f;
			// The body starts 5 pixels below the title field's height as measured here, which is
			// before any string has been set.
			body_field.PositionY = main_field.PositionY + main_field.Get_Height() + 5f;

			//arrows
			left_button = new MenuButtonArrow();
			left_button.Direction = ArrowDirection.LEFT;
			left_button.container.PositionX = Definitions.Width * 0.125f;
			left_button.container.PositionY = Definitions.Height * 0.35f;

			right_button = new MenuButtonArrow();
			right_button.Direction = ArrowDirection.RIGHT;
			right_button.container.PositionX = Definitions.Width * 0.875f;
			right_button.container.PositionY = Definitions.Height * 0.35f;

			left_button.tap_handler += Prev_Page_Handler;
			right_button.tap_handler += Next_Page_Handler;

			container.Add_Child(image_left);
			container.Add_Child(image_right);
			container.Add_Child(main_field);
			container.Add_Child(body_field);
			container.Add_Child(left_button.container);
			container.Add_Child(right_button.container);
		}

		public override void Added(object data = null) {
			base.Added(null);
			current_page = 0;
			Set_Page(current_page);
		}

		protected virtual void Set_Page(int index) {
			// Reads titles and bodies at index, and textures at index*2 and index*2+1, so textures
			// must hold two entries per page. For index 2 of 4 pages, the title reads page_title,
			// four spaces, then 3/4, and the images come from textures[4] and textures[5].
			Set_Title(string.Format("{0}    {1}/{2}", page_title, index + 1, page_count));
			main_field.Set_String(titles[index]);
			body_field.Set_String(bodies[index]);
			image_left.Texture = textures[index * 2];
			image_right.Texture = textures[index * 2 + 1];
		}

		protected void Prev_Page_Handler(object sender, TouchEventArgs args) {
			current_page--;
			// Stepping back from page 0 gives -1, which becomes page_count - 1; with 4 pages that
			// is page 3.
			current_page = current_page < 0 ? page_count + current_page : current_page;
			Set_Page(current_page);
		}

		protected void Next_Page_Handler(object sender, TouchEventArgs args) {
			current_page++;
			// The modulo wraps forward from the last page to the first, so page 3 of 4 becomes 4 %
			// 4 = 0.
			current_page %= page_count;
			Set_Page(current_page);
		}
	}
}

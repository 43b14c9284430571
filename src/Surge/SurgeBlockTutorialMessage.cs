/*
 * Shows one-off tutorial panels for special block types, one at a time, and records which have
 * been seen. Init must run first: it builds the display tree under container and fills type_texts,
 * which maps each block type to the number used in the text keys and as the index into
 * GameDefinitions.BLOCK_TUTORIALS. Show_Tutorials pushes unseen types onto a stack and shows the
 * top one. Each OK tap marks that panel seen and shows the next; once the stack is empty, progress
 * is saved and blocks_done_handler fires.
 */
using System;
using System.Collections.Generic;
using Sce.PlayStation.Core.Graphics;

namespace Surge
{
	public class SurgeBlockTutorialMessage
	{
		/// <summary>
		/// Raised with null event args when the stack runs out, after SaveManager.Save has run.
		/// </summary>
		public event EventHandler blocks_done_handler;

		public Dictionary<TileType, int> type_texts;

		public DisplayContainer container;
		public DisplayContainer icon_container;
		public DisplayContainer tile_container;
		public QuadSimple back;
		public QuadTexture icon, tile;
		public FontPlotter title_field, body_field;
		public MenuButton ok_button;

		/// <summary>
		/// The type pushed last is shown first, so panels appear in the reverse of the order the
		/// input dictionary yields them.
		/// </summary>
		private Stack<TileType> blocks_to_show;
		/// <summary>
		/// Set on each pop and read by the OK handler to pick which seen-flag to set.
		/// </summary>
		private TileType current_block;

		private float icon_size;

		public SurgeBlockTutorialMessage ()
		{

		}

		public void Init()
		{
			container = new DisplayContainer();
			icon_container = new DisplayContainer();
			tile_container = new DisplayContainer();

			type_texts = new Dictionary<TileType, int>();
			type_texts.Add(TileType.X2,2);
			type_texts.Add(TileType.X3,3);
			// The three switcher types share index 4, so one seen-flag and one title/body pair
			// cover all of them.
			type_texts.Add(TileType.SWITCHER2,4);
			type_texts.Add(TileType.SWITCHER3,4);
			type_texts.Add(TileType.SWITCHER4,4);
			type_texts.Add(TileType.BOMB,5);
			type_texts.Add(TileType.WILDCARD,6);
			type_texts.Add(TileType.FRENZY,7);

			blocks_to_show = new Stack<TileType>();

			float panel_width,icon_top;
			panel_width = Definitions.Width * 0.6f;
			icon_top = Definitions.Height * 0.19f;

			icon_size = 120.0f;

			back = new QuadSimple();
			back.Set_Colour(0xAA000000);
			back.AlignH = QuadAlign.Centre;
			back.AlignV = QuadAlign.Bottom;
			back.SetWidth(Definitions.Width);
			back.SetHeight(Definitions.Height);
			back.touch_enabled = true;

			icon = new QuadTexture();
			icon.autosize_on_texture_set = false;
			icon.varying_texture = true;

			tile = new QuadTexture();
			tile.SetWidth(icon_size);
			tile.SetHeight(icon_size);
			tile.autosize_on_texture_set = false;
			tile.Texture = TextureDefinitions.ID_GAME_BLOCKS;
			tile.frame = GameDefinitions.COLOUR_COUNT;
			tile.varying_texture = true;

			title_field = new FontPlotter();
			title_field.alignV = QuadAlign.Top;
			body_field = new FontPlotter();

			ok_button = new MenuButton();
			ok_button.title = "#OK#";
			ok_button.tap_handler += Handle_Back_Touch;

			title_field.font_id = (int)Fonts.FONT_SMALL_BOLD;
			body_field.font_id = (int)Fonts.FONT_SMALL;

			float container_width = panel_width;

			// The icon is centred on a point half an icon in from the left edge of a column panel_width
			// wide, which is itself centred on screen. For example, with a width of 960 the column
			// is 576 wide and the icon centre is at 480 - 288 + 60 = 252.
			icon.PositionX = tile.PositionX = (Definitions.Width * 0.5f) - (container_width * 0.5f) + (icon_size * 0.5f);
			icon.PositionY = tile.PositionY = icon_top + (icon_size * 0.5f);

			body_field.PositionX = (Definitions.Width * 0.5f) - (container_width * 0.5f);
			// The body starts 10 units below the icon's bottom edge, flush with the column's left
			// edge.
			body_field.PositionY = icon.PositionY + (icon_size * 0.5f) + 10.0f;

			// The title sits 10 units right of the icon's right edge; with a width of 960 that is
			// 252 + 60 + 10 = 322.
			title_field.PositionX = icon.PositionX + (icon_size * 0.5f) + 10.0f;
			title_field.PositionY = icon_top + (icon_size * 0.5f);

			body_field.Set_Width(panel_width);
			body_field.Set_Multiline(true);

			ok_button.container.PositionX = Definitions.Width * 0.5f;
			ok_button.container.PositionY = Definitions.Height * 0.8f;

			tile_container.Add_Child(tile);
			icon_container.Add_Child(icon);

			container.Add_Child(tile_container);
			container.Add_Child(back);
			container.Add_Child(title_field);
			container.Add_Child(body_field);
			container.Add_Child(ok_button.container);
			container.Add_Child(icon_container);
		}

		/// <summary>
		/// Uses the same type_texts lookup as Show_Tutorials, so it is true exactly when that call
		/// would push something. Types flagged false, or with no type_texts entry, are ignored.
		/// </summary>
		public bool Need_To_Show(Dictionary<TileType,bool> types)
		{
			foreach (KeyValuePair<TileType,bool> kvp in types)
			{
				if (kvp.Value)
				{
					if (type_texts.ContainsKey(kvp.Key))
					{
						if (!GameDefinitions.BLOCK_TUTORIALS[type_texts[kvp.Key]]) return true;
					}
				}
			}
			return false;
		}

		public void Show_Tutorials(Dictionary<TileType,bool> types)
		{
			foreach (KeyValuePair<TileType,bool> kvp in types)
			{
				if (kvp.Value)
				{
					TileType type = kvp.Key;
					// All three switchers share index 4, so folding SWITCHER2 and SWITCHER4 into
					// SWITCHER3 keeps the stack to one switcher panel. The Contains check stops a
					// second push when several switchers are present.
					if (type == TileType.SWITCHER2 || type == TileType.SWITCHER4)
					{
						type = TileType.SWITCHER3;
					}
					if (type_texts.ContainsKey(type) && !blocks_to_show.Contains(type))
					{
						if (!GameDefinitions.BLOCK_TUTORIALS[type_texts[type]])
						{
							blocks_to_show.Push(type);
						}
					}
				}
			}

			// Runs even when nothing was pushed; it then saves and raises blocks_done_handler at
			// once.
			Show_Next_In_Stack();
		}

		private void Show_Next_In_Stack()
		{
			if (blocks_to_show.Count > 0)
			{
				current_block = blocks_to_show.Pop();

				int text_idx = type_texts[current_block];

				title_field.Set_String("#TUTORIAL_BLOCKS_TITLE_" + text_idx + "#");
				body_field.Set_String("#TUTORIAL_BLOCKS_BODY_" + text_idx + "#");

				icon.Texture = TextureDefinitions.ID_GAME_BLOCK_ICONS;

				icon.SetWidth(icon_size);
				icon.SetHeight(icon_size);

				switch(current_block)
				{
					case TileType.X2:
						icon.frame = GameDefinitions.TILE_FRAME_X2;
						break;
					case TileType.X3:
						icon.frame = GameDefinitions.TILE_FRAME_X3;
						break;
					case TileType.SWITCHER2:
						icon.frame = GameDefinitions.TILE_FRAME_SWITCH2;
						break;
					case TileType.SWITCHER3:
						icon.frame = GameDefinitions.TILE_FRAME_SWITCH3;
						break;
					case TileType.SWITCHER4:
						icon.frame = GameDefinitions.TILE_FRAME_SWITCH4;
						break;
					case TileType.BOMB:
						icon.frame = GameDefinitions.TILE_FRAME_BOMB;
						break;
					case TileType.WILDCARD:
						icon.frame = GameDefinitions.TILE_FRAME_WILDCARD;
						break;
					case TileType.FRENZY:
						// The frenzy art comes from its own texture, so its size is scaled by its
						// frame width over the block texture's frame width. For example, frames
						// 192 and 128 wide give 120 × 1.5 = 180.
						float frenzy_size = icon_size * ((float)TextureManager.Instance.Get_Texture_Info(TextureDefinitions.ID_GAME_BLOCK_ICON_FRENZY).frame_width / TextureManager.Instance.Get_Texture_Info(TextureDefinitions.ID_GAME_BLOCKS).frame_width);
						icon.Texture = TextureDefinitions.ID_GAME_BLOCK_ICON_FRENZY;
						icon.SetWidth(frenzy_size);
						icon.SetHeight(frenzy_size);
						icon.frame = 0;
						break;
				}
			}
			else
			{
				SaveManager.Save();

				if (blocks_done_handler != null) blocks_done_handler(this,null);
			}
		}

		private void Handle_Back_Touch(object sender, TouchEventArgs e)
		{
			if (e.touch_type == TouchEventType.TOUCH_TAP)
			{
				// Setting the flag before moving on makes later Need_To_Show and Show_Tutorials
				// calls skip this type.
				GameDefinitions.BLOCK_TUTORIALS[type_texts[current_block]] = true;

				Show_Next_In_Stack();
			}
		}
	}
}

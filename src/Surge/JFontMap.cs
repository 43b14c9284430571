using System;
using System.Collections.Generic;
using System.Xml;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;
using Bounds2 = Sce.PlayStation.HighLevel.GameEngine2D.Base.Bounds2;

namespace Surge
{
	/// <summary>
	/// Glyph atlas of one font: for each character its size in pixels, its UVs in Texture and how
	/// far it moves down from the line top. Built from a system font rendered into a new texture,
	/// or read from a bitmap font layout (&lt;font width height&gt; holding &lt;char id x y width
	/// height yoffset/&gt;, id the character code, boxes in atlas pixels).
	/// </summary>
	public class JFontMap
	{
		public const string AsciiCharSet = " !\"#$%&'()*+,-./0123456789:;<=>?@ABCDEFGHIJKLMNOPQRSTUVWXYZ[\\]^_`abcdefghijklmnopqrstuvwxyz{|}~";

		public class CharData
		{
			public Vector2 PixelSize;
			public Bounds2 UV;
			public float YAdjust;
		}

		public Dictionary<char, CharData> CharSet = new Dictionary<char, CharData>();
		public float CharPixelHeight;
		public Texture2D Texture;

		/// <summary>
		/// Lays the characters out in rows map_size pixels wide and draws them into the texture.
		/// </summary>
		public JFontMap(Font font, string char_set, int map_size)
		{
			int height = font.Metrics.Height;
			List<char> chars = new List<char>();
			List<Vector2> places = new List<Vector2>();
			int x = 0, y = 0;
			foreach (char c in char_set)
			{
				if (CharSet.ContainsKey(c)) continue;
				int width = font.GetTextWidth(c.ToString(), 0, 1);
				if (x + width > map_size)
				{
					x = 0;
					y += height;
				}
				CharData data = new CharData();
				data.PixelSize = new Vector2(width, height);
				CharSet.Add(c, data);
				chars.Add(c);
				places.Add(new Vector2(x, y));
				x += width;
			}
			int map_height = y + height;
			Image image = new Image(ImageMode.Rgba, new ImageSize(map_size, map_height), new ImageColor(0, 0, 0, 0));
			for (int i = 0; i < chars.Count; i++)
			{
				CharData data = CharSet[chars[i]];
				Vector2 p = places[i];
				data.UV = new Bounds2(new Vector2(p.X / map_size, p.Y / map_height),
					new Vector2((p.X + data.PixelSize.X) / map_size, (p.Y + data.PixelSize.Y) / map_height));
				image.DrawText(chars[i].ToString(), new ImageColor(255, 255, 255, 255), font, new ImagePosition((int)p.X, (int)p.Y));
			}
			Texture = new Texture2D(map_size, map_height, false, PixelFormat.Rgba);
			Texture.SetPixels(0, image.ToBuffer());
			image.Dispose();
			CharPixelHeight = height;
		}

		/// <summary>
		/// Glyph sizes are the layout's boxes times tex_scale; y_adjust_down is added to every
		/// glyph's offset.
		/// </summary>
		public JFontMap(string xml_path, string texture_path, float tex_scale, float y_adjust_down)
		{
			Texture = new Texture2D(texture_path, false);
			XmlDocument doc = new XmlDocument();
			doc.Load(xml_path);
			XmlElement root = doc.DocumentElement;
			float map_width = float.Parse(root.GetAttribute("width"));
			float map_height = float.Parse(root.GetAttribute("height"));
			foreach (XmlElement node in root.GetElementsByTagName("char"))
			{
				float x = float.Parse(node.GetAttribute("x"));
				float y = float.Parse(node.GetAttribute("y"));
				float width = float.Parse(node.GetAttribute("width"));
				float height = float.Parse(node.GetAttribute("height"));
				CharData data = new CharData();
				data.PixelSize = new Vector2(width * tex_scale, height * tex_scale);
				data.UV = new Bounds2(new Vector2(x / map_width, y / map_height), new Vector2((x + width) / map_width, (y + height) / map_height));
				data.YAdjust = (float.Parse(node.GetAttribute("yoffset")) + y_adjust_down) * tex_scale;
				CharSet[(char)int.Parse(node.GetAttribute("id"))] = data;
				CharPixelHeight = FMath.Max(CharPixelHeight, data.PixelSize.Y);
			}
		}

		/// <summary>
		/// Sum of the glyph widths; characters not in the map count as nothing.
		/// </summary>
		public int Get_Text_Width(string text)
		{
			float width = 0;
			foreach (char c in text)
			{
				CharData data;
				if (CharSet.TryGetValue(c, out data)) width += data.PixelSize.X;
			}
			return (int)width;
		}

		/// <summary>
		/// Width of the widest digit, for showing numbers monospaced.
		/// </summary>
		public float Get_Numbers_Char_Width()
		{
			float width = 0;
			for (char c = '0'; c <= '9'; c++)
			{
				CharData data;
				if (CharSet.TryGetValue(c, out data)) width = FMath.Max(width, data.PixelSize.X);
			}
			return width;
		}
	}
}

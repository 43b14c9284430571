/*
 * Builds a vertically scrolling credits screen from a fixed list of strings and animates it each
 * frame. Build turns each non-marker string into a centred text plotter with a running vertical
 * offset. Update advances a scroll distance, then places, shows or hides each line inside a band
 * between top and bottom, and fades lines near either edge through Alpha_For_Line. Reset_Scroll
 * restarts the scroll whenever the screen is added and once the last line has passed.
 */
using System.Collections.Generic;
using Sce.PlayStation.Core;

namespace Surge
{
public class CreditsMenu : SurgeMenuScreen
{
	public struct Credit_Line
	{
		/// <summary>
		/// Vertical offset in pixels from the start of the credits, accumulated in Build.
		/// </summary>
		public int py;
		public int height;
		public int sprite;
		public string text;
		
		public FontPlotter display;
	}
	
	/// <summary>
	/// Scroll distance in pixels; Update grows it by speed per second.
	/// </summary>
	public float pos;
	public int max_pos;
	public int top;
	public int bottom;
	public Credit_Line[] credit_lines;
	
	public float speed = 100f;
	public float image_scale = 1.9f;
	
	public float alpha_fade_dist = 50f;
	
	/// <summary>
	/// The entries "&amp;" and "*" are markers, not text: "&amp;" switches the entries after it to
	/// font 3 until the next "*", and "*" ends that and leaves a gap one font-4 line tall.
	/// </summary>
	public static readonly string[] credit_strings = new string[]
	{
		"#ELRATOR_GAME#",
		"*",
		
		"#GAME_CONCEPT#",
		"&",
		"Jordan Reed",
		"Casey Holt",
		"*",
		
		"#CREATIVE_DIRECTOR#",
		"&",
		"Jordan Reed",
		"*",
		
		"#PRODUCER#",
		"&",
		"Morgan Pryce",
		"*",
		
		"#LEAD_PROGRAMMER#",
		"&",
		"Taylor Quinn",
		"*",
		
		"#GAME_DESIGN#",
		"&",
		"Morgan Pryce",
		"*",
		
		"#GRAPHIC_DESIGN#",
		"&",
		"Riley Stone",
		"*",
		
		"#SOUND_DESIGN#",
		"&",
		"Casey Holt",
		"*",
		
		"#LOCALISATION#",
		"&",
		"Example Translations Ltd",
		"*",
		
		"#SCE#",
		"&",
		"Avery Lane",
		"Drew Castell",
		"*",
		
		"CYBORG",
		"&",
		"Robin Vale",
	};
	
	public CreditsMenu()
	{
	}
	
	public override void Added (object data = null)
	{
		base.Added (null);
		
		Reset_Scroll();
	}
	
	protected override void Build ()
	{
		base.Build ();
		
		Set_Title ("#CREDITS#");
		
		back_button.container.Visible = true;
		
		// The visible band runs from 20% to 98% of the screen height; for a height of 500 that is
		// 100 to 490.
		top = (int)(Definitions.Height * 0.2f);
		bottom = (int)(Definitions.Height * 0.98f);
		
		int line_font = 4;
		int title_font = 3;
		int line_height = FontManager.Instance.Get_Font_Height(line_font);
		int title_height = FontManager.Instance.Get_Font_Height(title_font);
		
		List<Credit_Line> lines = new List<Credit_Line>();

		max_pos = 0;
		int line_y = 0;
		
		bool do_title = false;
		
		for (int i = 0; i < credit_strings.Length; i++) {
			if (credit_strings[i] == "&") {
				do_title = true;
				continue;
			} else if (credit_strings[i] == "*") {
				do_title = false;
				line_y += line_height;
				continue;
			}
			
			Credit_Line cl = new Credit_Line();
			
			cl.text = credit_strings[i];
			cl.py = line_y;
			
			FontPlotter fp = new FontPlotter();
			
			fp.PositionX = Definitions.Width * 0.5f;
			
			fp.align = QuadAlign.Centre;
			fp.Set_String(cl.text);
			cl.display = fp;
			
			if (do_title) {
				fp.font_id = title_font;
				cl.height = title_height;
				line_y += title_height;
			} else {
				fp.font_id = line_font;
				cl.height = line_height;
				line_y += line_height;
			}
			
			container.Add_Child(fp);
			
			lines.Add(cl);
			
		}
		
		// Total text height plus the band height, so the scroll keeps going until the last line
		// has risen past top before it restarts.
		max_pos = (int)(line_y + ((bottom - top)*1f));
		
		credit_lines = lines.ToArray();

	}
	
	public override void Update ()
	{
		base.Update ();
		
		// update credit lines
		pos += speed * Time.Delta;
		
		for (int i = 0; i < credit_lines.Length; i++) {
			
			// A line sits at bottom when pos equals its py and rises as pos grows.
			int y = credit_lines[i].py - (int)(pos) + bottom;
			
			// Only lines lying wholly inside the band are shown; a line that is partly outside is
			// hidden rather than clipped.
			if (y > top && bottom > y + credit_lines[i].height) {
				credit_lines[i].display.PositionY = y;
				credit_lines[i].display.Alpha = Alpha_For_Line(i);
				
				credit_lines[i].display.Visible = true;
			} else {
				credit_lines[i].display.Visible = false;
			}
		}
		
		if (pos > max_pos) Reset_Scroll();
	}
	
	public void Reset_Scroll()
	{
		int line_height = FontManager.Instance.Get_Font_Height(4);
		
		pos = line_height * 0.5f;
	}
	
	public float Alpha_For_Line(int index)
	{
		int y = credit_lines[index].py - (int)(pos) + bottom;
			
		int height = credit_lines[index].height;
		
		float top_fade = ((float)y - top)/alpha_fade_dist;
		float bottom_fade = ((float)bottom - (y + height))/alpha_fade_dist;
		
		if (top_fade < 1 || bottom_fade < 1) {
			return FMath.Min(top_fade, bottom_fade);
		} else {
			return 1;
		}
	}
}
}

/*
 * Registers the game's fonts with FontManager. Init_Fonts creates the two regular font files at
 * three sizes each, plus a debug font. It then builds two bitmap fonts, each from an XML
 * description and a PNG image. Last, it sets the font number that ParticleText uses. Init_Fonts
 * has to run before ParticleText draws with that number.
 */
using Sce.PlayStation.Core.Imaging;

namespace Surge
{
	/// <summary>
	/// Font defintions.
	/// </summary>
	public class FontDefintions {
		
		/// <summary>
		/// The font file locations.
		/// </summary>
		public const string FONT_FILE_MAIN = "/Application/assets/fonts/agencyr.ttf";
		public const string FONT_FILE_BIG = "/Application/assets/fonts/agencyb.ttf";
		
		public const string FONT_FILE_DBG = "/Application/assets/fonts/dbg.ttf";
		
		/// <summary>
		/// These two paths carry no extension. Init_Fonts appends ".xml" for the description and
		/// ".png" for the image, as the trailing notes show.
		/// </summary>
		public const string FONT_FILE_SPECIAL = "/Application/assets/fonts/surge_font_agency";//.xml
		public const string FONT_FILE_SPECIAL_WHITE = "/Application/assets/fonts/surge_font_agency_white"; // .png
		
		public FontDefintions () {
		}
		
		public static void Init_Fonts() {
			
			//Sizes
			int size_dbg = 12;
			// The debug font uses only size_dbg. The other two files are each created at
			// size_normal, size_big and size_small, in that order.
			int size_small = 50;
			int size_normal = 58;
			int size_big = 70;
			
			FontManager.Instance.Create_Font (FONT_FILE_MAIN, 	size_normal, FontStyle.Regular);
			FontManager.Instance.Create_Font (FONT_FILE_BIG, 	size_normal, FontStyle.Regular);
			
			FontManager.Instance.Create_Font (FONT_FILE_DBG, 	size_dbg, FontStyle.Regular);
			
			FontManager.Instance.Create_Font (FONT_FILE_MAIN, 	size_big, FontStyle.Regular);
			FontManager.Instance.Create_Font (FONT_FILE_BIG, 	size_big, FontStyle.Regular);
			
			FontManager.Instance.Create_Font (FONT_FILE_MAIN, 	size_small, FontStyle.Regular);
			FontManager.Instance.Create_Font (FONT_FILE_BIG, 	size_small, FontStyle.Regular);
			
			//Special fonts
			FontManager.Instance.Create_Font (FONT_FILE_SPECIAL+".xml",
				FONT_FILE_SPECIAL+".png",
				1.0f,		//Scale
				-90.0f);	//Spacing
			
			// This reuses the XML description of the previous font with the white PNG and twice
			// the scale. Both bitmap fonts use a spacing of -90.
			FontManager.Instance.Create_Font (FONT_FILE_SPECIAL+".xml",
				FONT_FILE_SPECIAL_WHITE+".png",
				2.0f,		//Scale
				-90.0f);	//Spacing
			
			// This is a fixed number set directly, not a value taken from any Create_Font call
			// above.
			ParticleText.font_id = 8;
		}
		
	}
}

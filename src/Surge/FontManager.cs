/*
 * Keeps fonts and their glyph maps in two parallel lists. The int returned by each Create_Font is
 * the index into both, and every other method takes that index. System and file fonts get a
 * JFontMap built from ASCII plus the extra characters gathered by LocalisationManager, so that
 * manager must be set up first if localised letters are to be mapped. Bitmap fonts have a map but
 * no Font. Glyph size and UV lookups read the map, while Create_Texture renders a whole string
 * into a new texture with the Font itself.
 */
using System;
using System.Collections.Generic;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;
using Bounds2 = Sce.PlayStation.HighLevel.GameEngine2D.Base.Bounds2;

namespace Surge
{
    public class FontManager
    {
        /// <summary>
        /// Set by the constructor, which throws if an instance already exists, so create the
        /// manager once through Initialise.
        /// </summary>
        public static FontManager Instance;
        private List<Font> font_list = null;
        private List<JFontMap> map_list = null;
        /// <summary>
        /// Scratch array reused by Set_Letter_UV for four UV pairs; its starting values are
        /// overwritten before each use.
        /// </summary>
        private float[] texcoords = new float[8]{0.0f,0.0f,0.0f,1.0f,1.0f,0.0f,1.0f,1.0f};

        public FontManager()
        {
            if(Instance!=null)
            {
                throw new Exception("FontManager already instantiated");
            }
            Instance=this;	
            Init();
        }

        public static void Initialise()
        {
            new FontManager();
        }

        private void Init()
        {
            font_list = new List<Font>();            
            map_list = new List<JFontMap>();
        }

        /* System Fonts */

        public int Create_Font(FontAlias alias, int size, FontStyle style)
        {
            // LocalisationManager is optional here: without it, or without extra characters, the
            // map covers AsciiCharSet alone.
            string char_set = JFontMap.AsciiCharSet;
            if(LocalisationManager.Instance!=null)
            {
                if(LocalisationManager.Instance.aggregate_additional_chars!=null)
                {
                    char_set+=LocalisationManager.Instance.aggregate_additional_chars;
                }
            }
            Font font = new Font(alias,size,style);
            JFontMap map = new JFontMap(font,char_set,512);
            font_list.Add(font);
            map_list.Add(map);
            // Nothing removes entries from either list, so the count minus one stays a valid id
            // for this font from now on.
            return font_list.Count-1;
        }

        public int Create_Font(String path, int size, FontStyle style)
        {
            string char_set = JFontMap.AsciiCharSet;
            if(LocalisationManager.Instance!=null)
            {
                if(LocalisationManager.Instance.aggregate_additional_chars!=null)
                {
                    char_set+=LocalisationManager.Instance.aggregate_additional_chars;
                }
            }
            Font font = new Font(path,size,style);
            JFontMap map = new JFontMap(font,char_set,512);
            font_list.Add(font);
            map_list.Add(map);
            return font_list.Count-1;
        }
        /* 
         Pre rendered Bitmap Font
         Must create corresponding texture using Sce.PlayStation.Core.Graphics.Texture2D ( new Sce.PlayStation.Core.Graphics.Texture2D (path));
        */
        public int Create_Font(String xml_path, String texture_path, float tex_scale, float y_adjust_down)
        {
            JFontMap map = new JFontMap(xml_path,texture_path,tex_scale,y_adjust_down);
            // The null entry keeps both lists aligned. For this id, Get_Font returns null, and
            // Get_Font_Height and Create_Texture dereference that null, so use only the map
            // methods with bitmap fonts.
            font_list.Add(null);
            map_list.Add(map);
            return font_list.Count-1;
        }

        public Font Get_Font(int font)
        {
            return font_list[font];
        }

        /* Font Maps */

        public int Get_Font_Height(int font)
        {
            return font_list[font].Metrics.Height;
        }

        public JFontMap Get_Font_Map(int font)
        {
            return map_list[font];
        }

        public Texture2D Get_Font_Map_Texture(int font)
        {
            return map_list[font].Texture;
        }

        public Vector2 Get_Letter_Size(int font, char letter)
        {
            return map_list[font].CharSet[letter].PixelSize;
        }

        public void Set_Letter_UV(int font, char letter, int uv_buffer_index, ref VertexBuffer buffer)
        {
            // Corners are copied in the order 00, 01, 10, 11 as eight floats, and SetVertices
            // writes them into the buffer at uv_buffer_index.
            Bounds2 texcoord = map_list[font].CharSet[letter].UV;
            texcoords[0] = texcoord.Point00.X;
            texcoords[1] = texcoord.Point00.Y;
            texcoords[2] = texcoord.Point01.X;
            texcoords[3] = texcoord.Point01.Y;
            texcoords[4] = texcoord.Point10.X;
            texcoords[5] = texcoord.Point10.Y;
            texcoords[6] = texcoord.Point11.X;
            texcoords[7] = texcoord.Point11.Y;	
            buffer.SetVertices (uv_buffer_index, texcoords);			
        }

        /* Creating Textures */

        public int Register_String_Texture(string text, string key, int font_id)
        {
            // Returns whatever id TextureManager assigns to the key for the new texture.
            Texture2D tex = Create_Texture(text, font_id);
            return TextureManager.Instance.Add_Texture(key, tex);
        }

        public Texture2D Create_Texture(string text, int font_id)
        {
            Font font = font_list[font_id];
            // Texture size is the text width by the font line height, for example 120 by 24
            // pixels; an empty string gives a width of one, as an image cannot be zero wide.
            int width = Math.Max (1, font.GetTextWidth (text, 0, text.Length));
            int height = font.Metrics.Height;

            // The background is transparent and the text is drawn in white from the top-left
            // corner.
            Image image = new Image (ImageMode.Rgba, new ImageSize (width, height), new ImageColor (0, 0, 0, 0));
            image.DrawText (text, new ImageColor(255, 255, 255, 255), font, new ImagePosition(0, 0));

            // Built without mipmaps; the image is disposed once its pixels are copied, and the
            // caller owns the returned texture.
            Texture2D texture = new Texture2D (width, height, false, PixelFormat.Rgba);                
            texture.SetPixels (0, image.ToBuffer ());
            image.Dispose ();
            return texture;
        }
    }
}

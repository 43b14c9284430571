/*
 * Holds loaded textures as a singleton in a list, where a texture's id is its list index and each
 * entry pairs it with a TextureInfo. Loading either reads the file into bytes or opens it by path
 * with a caller's TextureInfo. Both routes end in the private Add_Texture, which appends and
 * returns the id. An optional string key maps to an id, and textures and info are then fetched by
 * id.
 */
using System;
using System.Collections.Generic;
using Sce.PlayStation.Core.Graphics;
using System.IO;

namespace Surge
{
    public class TextureManager
    {
        public static TextureManager Instance;
        private Dictionary<string, int> texture_dictionary;
        private List<JTexture> texture_list;

        public TextureManager()
        {
            if (Instance != null)
            {
                // Any second construction throws.
                throw new Exception("FontManager already instantiated");
            }
            Instance = this;
            Init();
        }
        public static void Initialise()
        {
            new TextureManager();
        }
        private void Init()
        {
            texture_list = new List<JTexture>();
            texture_dictionary = new Dictionary<string, int>();
        }
        public Texture2D Get_Texture(int id)
        {
            return texture_list[id].texture;
        }
        public TextureInfo Get_Texture_Info(int id)
        {
            return texture_list[id].info;
        }
        public int Load_Texture(string filename)
        {
            // The whole file is read into a buffer for Texture2D. Wrap is set to clamp to edge,
            // and the info takes the texture's own width and height.
            FileStream fs = File.OpenRead(filename);
            byte[] data = new byte[fs.Length];
            fs.Read(data, 0, (int)fs.Length);
            fs.Close();
            fs.Dispose();
            Texture2D texture = new Texture2D(data, true);
            data = null;
            texture.SetWrap(TextureWrapMode.ClampToEdge);
            return Add_Texture(texture);
        }
        /// <summary>
        /// The caller's info is stored as given and its wrap mode is applied to the texture.
        /// </summary>
        public int Load_Texture(string filename, TextureInfo info) {
            Texture2D texture = new Texture2D(filename, true);
            texture.SetWrap(info.wrap);
            return Add_Texture (texture, info);
        }
        /// <summary>
        /// A key already present is logged and -1 is returned without adding anything, so callers
        /// must check for -1.
        /// </summary>
        public int Add_Texture(String key, Texture2D texture) {
            if (texture_dictionary.ContainsKey(key))
            {
                Console.Write(String.Format("attempted to add texture reference to dictionary, key {0}, already exists", key));
                return -1;
            }
            int value = Add_Texture(texture);
            texture_dictionary.Add(key, value);
            return value;
        }
        /// <summary>
        /// Only the texture is replaced; the stored info keeps the old size.
        /// </summary>
        public void Swap_Texture(int id, Texture2D texture)
        {
            JTexture t = texture_list[id];
            t.texture = texture;
        }
        /// <summary>
        /// The entry stays in the list so later ids don't shift; afterwards Get_Texture and
        /// Get_Texture_Info return null for this id.
        /// </summary>
        public void Dispose_Texture(int id) {
            JTexture jt = texture_list[id];
            jt.texture.Dispose();
            jt.texture = null;
            jt.info = null;
        }
        private int Add_Texture(Texture2D texture)
        {
            TextureInfo info = new TextureInfo(texture.Width, texture.Height);
            return Add_Texture (texture, info);
        }
        private int Add_Texture(Texture2D texture, TextureInfo info) {
            JTexture jt = new JTexture();
            jt.texture = texture;
            jt.info = info;
            texture_list.Add(jt);
            // The new entry was just appended, so its id is the last index. This class never
            // removes entries, so ids stay valid.
            jt.id = texture_list.IndexOf(jt);
            return jt.id;
        }
    }
}

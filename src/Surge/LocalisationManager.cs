/*
 * Loads one XML file of translations into memory and returns strings by key for an elected
 * language. Init makes a single forward pass over the XML. It first reads a data header with one
 * element per language, giving extra font characters and a menu name, and then every item element,
 * storing the first-attribute text of each language child under the item's key. Setting
 * elected_language raises language_change_handler only when the value changes, and
 * Translate_String replaces #key# spans using the elected language. FontManager reads
 * aggregate_additional_chars when it builds glyph maps.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace Surge
{
    public class LocalisationManager
    {
        public static LocalisationManager Instance;
        /// <summary>
        /// The order matters: it defines language indices and the order in which the XML's data
        /// header is read.
        /// </summary>
        public string[] languages = {"en","fr","it","de","es"};
        public string aggregate_additional_chars;					
        public event EventHandler<EventArgs> language_change_handler;
		/// <summary>
		/// Both opens and closes an inline key in Translate_String.
		/// </summary>
		static public readonly char TRANSLATE_INLINE = '#';
        private Dictionary<String,String> additional_chars;
        private Dictionary<String,String> menu_names;
        private string _elected_language;
        public string elected_language 
        {
            get 
            {
				return _elected_language;
            }
            set 
            {
                // Handlers run only on an actual change, and they receive null event args.
                if(_elected_language!=value)
                {
					_elected_language = value;
					if(language_change_handler!=null)
					{
						language_change_handler.Invoke(this, null);
					}
                }
            }
        }
		public int elected_language_index
		{
			get 
			{
				// Gives -1 when no language is elected or the elected code is not in languages.
				return Array.IndexOf<string>(languages, elected_language);
			}
		}

		private Dictionary<String, Dictionary<String, String>> localisation_table;

        public LocalisationManager(string location)
        {
            if(Instance!=null)
            {
                throw new Exception("LocalisationManager already instantiated");
            }
            Instance=this;
            Init(location);
        }

        public static void Initialise(string location)
        {
            new LocalisationManager(location);
        }

        public void Init(string location)
        {
			localisation_table = new Dictionary<String, Dictionary<String, String>>();
            additional_chars = new Dictionary<String, String>(languages.Length);
            menu_names = new Dictionary<String, String> (languages.Length);
            
            // The reader only moves forward, so the header and the items must appear in the order
            // they are read here.
            string xml = System.IO.File.ReadAllText(location);
            XmlReader reader = XmlReader.Create(new StringReader(xml));
            // table 		
            int num_of_languages = languages.Length;
            reader.ReadToFollowing("data");
            for(int i=0; i<num_of_languages; i++)
            {
                // Every listed language must appear in the header in this order, because an absent
                // one sends ReadToFollowing to the end of the document, after which no later
                // language or item is found.
                reader.ReadToFollowing(languages[i]);

                if (reader.HasAttributes) 
                {
                    string characters = reader.GetAttribute("characters");
                    string menu_name = reader.GetAttribute("menu_name");
                    // Only languages whose element has attributes get entries;
                    // Aggregate_Additional_Chars takes a missing one as no characters.
                    additional_chars[languages[i]] = characters;
                    menu_names[languages[i]] = menu_name;
                }
            }

            // create the character list
            aggregate_additional_chars = Aggregate_Additional_Chars();

            while (reader.ReadToFollowing("item")) 
            {
                // The key is the item's first attribute, whatever its name is; a repeated key
                // makes Add throw.
                reader.MoveToFirstAttribute();
                string key = reader.ReadContentAsString ();
                Dictionary<String, String> map = new Dictionary<String, String>();
                localisation_table.Add (key, map);
                
                // save any value found; the item's own elements are read, in any order, so a missing
                // language never takes text from the next item
                reader.MoveToElement ();
                XmlReader item = reader.ReadSubtree ();
                while (item.Read ())
                {
                    string language = item.Name;
                    // The item element itself and end tags fail this test; if a language appears
                    // twice in one item, its last value wins.
                    if (Array.IndexOf (languages, language) >= 0 && item.MoveToFirstAttribute ()) 
                    {
                        string str = item.ReadContentAsString ();
                        map[language] = str;
                    }
                }
            }
        }

        public bool Does_Key_Exist(string key)
        {
            return localisation_table.ContainsKey (key);
        }

        public bool Does_Translation_Exist(string key, string language)
        {
            if(Does_Key_Exist(key) == true)
            {
                return localisation_table[key].ContainsKey (language);
            }
            return false;
        }

        public string Get_Translation(string key, string language)
        {
            // A missing key or language produces visible MISSING text instead of an exception.
            if(Does_Translation_Exist(key, language) == true)
                return localisation_table[key][language];
            return (string.Format("MISSING {0}:{1}", key, language));
        }

        public string Get_Translation(string key)
        {
			if(_elected_language!=null)
			{
				return Get_Translation(key, _elected_language);
			}
			return (string.Format("{0}:no elected language", key));
        }

        private string Aggregate_Additional_Chars()
        {
            string char_list="";

            for(int i=0; i<languages.Length; i++)
            {
                // A language whose header element had no attributes has no entry and adds nothing.
                string add_chars = additional_chars.ContainsKey(languages[i]) ? additional_chars[languages[i]] : null;
                if(add_chars!=null)
                {
                    for(int j=0; j<add_chars.Length; j++)
                    {
                        // Keeps each character's first occurrence in language order; for example,
                        // fr "éè" followed by es "éñ" gives "éèñ".
                        if(char_list.Contains(add_chars[j].ToString())==false)
                        {
                            char_list = char_list+add_chars[j];
                        }
                    }
                }
            }
            return char_list;
        }

        public string Get_Menu_Name(int language)
        {
            // Throws when that language had no attributes in the header, because no entry was
            // stored for it.
            return menu_names [languages [language]];
        }

        public string Get_Menu_Name(string language)
        {
            return menu_names [language];
        }
		
		public static string Translate_String(string str)
		{			
			// Instance is needed only when the string contains the marker.
			if(str.IndexOf(TRANSLATE_INLINE)==-1) {
				return str;
			}
			else 
			{
				int pos = 0;
				int len = str.Length;
				string translation="";
				
				while(pos<len) 
				{
					if(str[pos]==TRANSLATE_INLINE)
					{						
						// Example: "Score #k#!" appends "Score ", then the translation of k, then
						// "!". A marker with no closing partner finds -1 and is dropped, so "a#b"
						// becomes "ab".
						int end_pos = str.IndexOf(TRANSLATE_INLINE, pos+1);
						if(end_pos>0)
						{
							translation+= Instance.Get_Translation(str.Substring(pos+1, end_pos-(pos+1)));
							// pos lands on the closing marker, and the pos++ below steps past it.
							pos = end_pos;
						} 
				} else {
						translation+=str[pos];
					}
					pos++;
				}
				return translation;
			}
		}
		
		
		
    }
}

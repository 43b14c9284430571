/*
 * Lays out a text string as textured quads for the font shader. Set_String translates the text
 * through LocalisationManager and keeps the untranslated text, so the text can be translated again
 * on Added_To_Root and on each language change event. The setters for string, monospace, width and
 * multiline mode set plot_dirty, and in multiline mode they rebuild the line tables through
 * Calculate_Multiline_Dims. PopulateBuffer rebuilds positions and UVs, six vertices per character,
 * only while plot_dirty is set, and grows the vertex buffer when the text needs more room than the
 * current arrays hold.
 */
#region using

using System;
using System.Collections.Generic;

using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;

#endregion
namespace Surge
{
	public class FontPlotter : Display
	{
		/// <summary>
		/// Passed to FontManager to look up the font map used for widths, heights and glyph UVs.
		/// </summary>
		public int			font_id;
		/// <summary>
		/// align places the text horizontally relative to the origin; alignV Centre centres each
		/// glyph on its row, and any other value spans the glyph from 0 to its height.
		/// </summary>
		public QuadAlign	align, alignV;

		/// <summary>
		/// RGBA values in 0..1, written by the Set_Colour overloads and Alpha.
		/// </summary>
		public float[] colour;

		//Array to store the UV coordinates of the font
		protected float[] coordinates;
		
		/// <summary>
		/// display_string is the translated text that gets plotted; actual_string is the text as
		/// passed in, kept so it can be translated again.
		/// </summary>
		private string display_string;
		private string actual_string;

		private bool multi_line = false;
		/// <summary>
		/// Wrap width, in the same units as glyph pixel widths; used only while multi_line is set.
		/// </summary>
		private float multi_line_width = 100.0f;

		/// <summary>
		/// Per-line tables filled by Calculate_Multiline_Dims: the pixel width of each line and the
		/// index in display_string where it starts, plus a character count.
		/// </summary>
		private int multi_line_count;
		private List<int> multi_line_widths;
		private List<int> multi_line_start_indices;
		private List<int> multi_line_lengths;

		private bool do_mono			=	false;
		/// <summary>
		/// Fixed advance per character while do_mono is on; zero means proportional spacing.
		/// </summary>
		private float monospace			=	0.0f;

		/// <summary>
		/// Set whenever a layout input changes; PopulateBuffer rebuilds only while it is set.
		/// </summary>
		private bool plot_dirty			=	true;

		/// <summary>
		/// Unit quad corners as xyz triples in the order top left, top right, bottom right, bottom
		/// left; each plot rewrites the y values to match the vertical alignment.
		/// </summary>
		protected float[]	char_positions	=	new float[] { 0.0f, 0.0f, 0.0f,  1.0f, 0.0f, 0.0f,  1.0f, 1.0f, 0.0f,  0.0f, 1.0f, 0.0f };

		#region Constructors
		public FontPlotter() 
			: base()
		{

		}
		#endregion

		#region Protected Methods
		protected override void Initialise()
		{
			// These fields are set before base.Initialise, which calls CreateBuffer and marks the
			// transform dirty.
			Shader			= ShaderDefinitions.ID_FONT;
			display_string	= "";
			align			= QuadAlign.Min;
			alignV			= QuadAlign.Max;
			// Empty arrays, so the first PopulateBuffer always finds it needs more room and
			// allocates.
			positions		= new float[ 0 ];
			coordinates		= new float[ 0 ];
			colour			= new float[] { 1.0f, 1.0f, 1.0f, 1.0f };
			plot_dirty		= true;

			base.Initialise();
		}
		#endregion

		#region Public Properties

		public int Vertex_Count
		{
			get
			{
				// Two triangles per character make six vertices; e.g. "Hi" gives 12.
				return display_string.Length * 6;
			}
		}

		#endregion

		#region Public Methods
		public void Set_String( string new_string )
		{
			// actual_string keeps the raw text so a language change can translate it again.
			string trans_string	= LocalisationManager.Translate_String( new_string );
			actual_string		= new_string;

			// The comparison is on translated text, so setting text that translates the same way
			// causes no rebuild.
			if ( string.Compare( display_string, trans_string ) != 0 )
			{
				display_string	= trans_string;
				if ( multi_line )
				{
					Calculate_Multiline_Dims();
				}
				plot_dirty		= true;
			}
		}

		public void Set_Force_Monospace( bool force, float width = 0.0f )
		{
			// A width of zero or less turns monospace off even when force is true.
			if ( force && width > 0.0f )
			{
				monospace = width;
				do_mono = true;
			}
			else
			{
				do_mono = false;
				monospace = 0.0f;
			}
			// Monospace changes word widths, so the line breaks are recomputed.
			if ( multi_line )
				Calculate_Multiline_Dims();
			plot_dirty = true;
		}

		public override void Added_To_Root()
		{
			base.Added_To_Root();
			// Translates the stored text again so it follows the language current at attach time.
			if ( !string.IsNullOrEmpty( actual_string ) )
				Set_String( actual_string );

			// This subscription is undone in Removed.
			LocalisationManager.Instance.language_change_handler += Handle_Language_Change;
		}

		public override void Removed()
		{
			base.Removed();
			LocalisationManager.Instance.language_change_handler -= Handle_Language_Change;
		}

		public string Get_String()
		{
			return display_string;
		}

		public float Get_Height()
		{
			// Font row height times line count times scaleY; e.g. a 20-pixel font over 3 lines at
			// scale 1 gives 60.
			int lines = ( multi_line ) ? multi_line_count : 1;
			return FontManager.Instance.Get_Font_Map( font_id ).CharPixelHeight * lines * scaleY;
		}
		
		public int Get_Width()
		{
			// Multiline returns the wrap width rather than the widest line; monospace returns
			// length times advance, e.g. 5 characters at 12 gives 60.
			if ( multi_line )
				return (int)multi_line_width;
			else if ( do_mono )
				return (int)( display_string.Length * monospace );
			else
				return FontManager.Instance.Get_Font_Map( font_id ).Get_Text_Width( display_string );
		}
		
		public void Set_Width( float value )
		{
			// The width is kept even in single-line mode and is used once multiline is switched
			// on.
			multi_line_width = value;
			if ( multi_line )
			{
				Calculate_Multiline_Dims();
				plot_dirty = true;
			}
		}

		public void Set_Multiline( bool value )
		{
			multi_line = value;
			if ( multi_line )
			{
				Calculate_Multiline_Dims();
			}
			plot_dirty = true;
		}
		#endregion

		#region VertexDisplay Method Overrides
		protected override void CreateBuffer()
		{
			// Starts with an empty buffer; PopulateBuffer builds the real one once the text is
			// known.
			vertices = new VertexBuffer( 0, new VertexFormat[ 0 ] );
		}

		public override bool Can_Render()
		{
			// An empty string never renders, whatever Do_Render says.
			if ( display_string.Length > 0 )
				return Do_Render;
			else
				return false;
		}

		public override void PopulateBuffer()
		{
			//If the new plot has more vertices to contain, then we need to 
			//resize our vertex buffer.
			if ( plot_dirty )
			{
				// Each character takes 6 vertices, which means 18 position floats (xyz) and 12 UV
				// floats.
				int numVertsPos			= display_string.Length * 18;
				int numVertsCoord		= display_string.Length * 12;

				// The arrays and buffer only grow; shorter text reuses the existing ones.
				if( numVertsPos > positions.Length )
				{
					vertices.Dispose();
					vertices  = null;
					positions = new float[ numVertsPos ];
					coordinates = new float[ numVertsCoord ];
					// Three streams: xyz position, UV and a four-float stream; this method fills
					// only the first two.
					vertices = new VertexBuffer( display_string.Length * 3 * 2, VertexFormat.Float3, VertexFormat.Float2, VertexFormat.Float4 );
				}

				int vert_count = 0;
				int coord_count = 0;
				float cursorX	= 0.0f;

				if ( !multi_line )
				{
					// Single line: Centre shifts left by half the text width and Max by the full
					// width, so Max text ends at the origin; e.g. width 80 with Centre starts at
					// -40.
					if ( align == QuadAlign.Centre )
						cursorX = -Get_Width() * 0.5f;
					else if (  align == QuadAlign.Max )
						cursorX = -Get_Width();
				}
				else
				{
					// Multiline: Max aligns each line's right edge to multi_line_width rather than
					// to the origin, while Centre still centres on the origin.
					if ( align == QuadAlign.Centre )
						cursorX = -multi_line_widths[ 0 ] * 0.5f;
					else if ( align == QuadAlign.Max )
						cursorX = multi_line_width - multi_line_widths[ 0 ];
				}
				
				JFontMap fMap = FontManager.Instance.Get_Font_Map( font_id );

				// Rewrites the y values of the shared unit quad: Centre spans -0.5 to 0.5,
				// otherwise 0 to 1.
				if ( alignV == QuadAlign.Centre )
				{
					char_positions[ 1 ]		= char_positions[ 4 ]	= -0.5f;
					char_positions[ 7 ]		= char_positions[ 10 ]	= 0.5f;
				}
				else
				{
					char_positions[ 1 ]		= char_positions[ 4 ]	= 0.0f;
					char_positions[ 7 ]		= char_positions[ 10 ]	= 1.0f;
				}

				float singleHeight	= fMap.CharPixelHeight;
				int display_length	= display_string.Length;

				int current_line = 0;
				float current_height = 0.0f;
				for ( int i = 0; i < display_length; ++i )
				{
					// Once i reaches the next line's start index, drops one font row and restarts
					// the cursor using that line's alignment.
					if( multi_line && current_line < ( multi_line_count - 1 ) &&
						i >= multi_line_start_indices[ current_line + 1 ] )
					{
						++current_line;
						current_height += fMap.CharPixelHeight;
						cursorX = 0;
						if ( align == QuadAlign.Centre )
						{
							cursorX = -multi_line_widths[ current_line ] * 0.5f;
						}
						else if ( align == QuadAlign.Max )
						{
							cursorX = multi_line_width - multi_line_widths[ current_line ];
						}
					}
					Char character  = display_string[ i ];
					Vector2 CharPixelSize = new Vector2( 0.0f, 0.0f );
					Bounds2 CharTexCoord = Bounds2.Zero;
					float charYAdj = 0.0f;
					// Newlines and characters missing from the font map get a zero-size quad with
					// zero UVs, so they use buffer space but advance the cursor only by the
					// monospace width, if any.
					if( character != '\n' && fMap.CharSet.ContainsKey( character ) )
					{
						CharPixelSize = fMap.CharSet[ character ].PixelSize;
						CharTexCoord = fMap.CharSet[ character ].UV;
						charYAdj = -fMap.CharSet[ character ].YAdjust;
					}
					// Each quad uses the glyph's own height, while rows still step by the font's
					// CharPixelHeight.
					singleHeight = CharPixelSize.Y;

					float monox_adj = 0.0f;
					if ( do_mono )
						monox_adj = monospace * 0.5f - CharPixelSize.X * 0.5f; 

					//0 //Top Left
					positions[ vert_count	  ]	= char_positions[ 0 ]	* CharPixelSize.X		+ cursorX + monox_adj;
					positions[ vert_count + 1 ]	= char_positions[ 1 ]	* singleHeight			+ current_height + charYAdj;
					positions[ vert_count + 2 ]	= char_positions[ 2 ];

					//1 //Top Right
					positions[ vert_count + 3 ] = char_positions[ 3 ]	* CharPixelSize.X		+ cursorX + monox_adj ;
					positions[ vert_count + 4 ] = char_positions[ 4 ]	* singleHeight			+ current_height + charYAdj;
					positions[ vert_count + 5 ] = char_positions[ 5 ];
					
					//2 //Bottom Right
					positions[ vert_count + 6 ]	= char_positions[ 6 ]	* CharPixelSize.X		+ cursorX + monox_adj;
					positions[ vert_count + 7 ]	= char_positions[ 7 ]	* singleHeight			+ current_height + charYAdj;
					positions[ vert_count + 8 ] = char_positions[ 8 ];

					//3 //Top Left
					positions[ vert_count + 9  ] = char_positions[ 0 ]	* CharPixelSize.X		+ cursorX + monox_adj;
					positions[ vert_count + 10 ]	= char_positions[ 1 ]	* singleHeight			+ current_height + charYAdj;
					positions[ vert_count + 11 ] = char_positions[ 2 ];

					//4 //Bottom Right
					positions[ vert_count + 12 ] = char_positions[ 6 ]	* CharPixelSize.X		+ cursorX + monox_adj;
					positions[ vert_count + 13 ] = char_positions[ 7 ]	* singleHeight			+ current_height + charYAdj;
					positions[ vert_count + 14 ] = char_positions[ 8 ];
					
					//5 //Bottom Left
					positions[ vert_count + 15 ]	= char_positions[ 9 ]	* CharPixelSize.X		+ cursorX + monox_adj;
					positions[ vert_count + 16 ]	= char_positions[ 10 ]	* singleHeight			+ current_height + charYAdj;
					positions[ vert_count + 17 ] = char_positions[ 11 ];

					
					// UVs follow the same six-vertex order as the positions, with V flipped as 1 -
					// y.
					coordinates[ coord_count	  ] = CharTexCoord.Point01.X;
					coordinates[ coord_count + 1  ] = 1.0f - CharTexCoord.Point01.Y;

					coordinates[ coord_count + 2  ] = CharTexCoord.Point11.X;
					coordinates[ coord_count + 3  ] = 1.0f - CharTexCoord.Point11.Y;

					coordinates[ coord_count + 4  ] = CharTexCoord.Point10.X;
					coordinates[ coord_count + 5  ] = 1.0f - CharTexCoord.Point10.Y;

					coordinates[ coord_count + 6  ] = CharTexCoord.Point01.X;
					coordinates[ coord_count + 7  ] = 1.0f - CharTexCoord.Point01.Y;

					coordinates[ coord_count + 8  ] = CharTexCoord.Point10.X;
					coordinates[ coord_count + 9  ] = 1.0f - CharTexCoord.Point10.Y;

					coordinates[ coord_count + 10 ] = CharTexCoord.Point00.X;
					coordinates[ coord_count + 11 ] = 1.0f - CharTexCoord.Point00.Y;

					vert_count	+= 18;
					coord_count	+= 12;

					// The advance is the monospace width whenever it is positive, otherwise the
					// glyph width.
					cursorX += ( monospace > 0.0f ) ? monospace : CharPixelSize.X;
				}
				
				// Positions go to stream 0 and UVs to stream 1.
				vertices.SetVertices( 0, positions );
				vertices.SetVertices( 1, coordinates );
				
				plot_dirty = false;
			}
		}

		#endregion

		#region Colour Methods
		
		public void Set_Colour( uint argb )
		{
			// Unpacks 0xAARRGGBB into RGBA order; e.g. 0xFF00FF00 gives 0, 1, 0, 1.
			colour[0] = ((argb >> 16) & 0xFF) / 255.0f;
			colour[1] = ((argb >> 8)  & 0xFF) / 255.0f;
			colour[2] = ((argb >> 0)  & 0xFF) / 255.0f;
			colour[3] = ((argb >> 24) & 0xFF) / 255.0f;
		}
		
		public void Set_Colour( Vector4 argb )
		{
			// Copies the components across in R, G, B, A order.
			colour[0] = argb.R;
			colour[1] = argb.G;
			colour[2] = argb.B;
			colour[3] = argb.A;
		}

		public float Alpha
		{
			set
			{
				colour[ 3 ] = value;
			}
			get
			{
				return colour[ 3 ];
			}
		}
		#endregion
		
		#region Event Handling
		#region Language Handling
		protected void Handle_Language_Change( object sender, EventArgs args )
		{
			// Passes the untranslated text back through Set_String so it is translated into the
			// new language.
			if ( !string.IsNullOrEmpty( actual_string ) ) 
				Set_String( actual_string );
		}
		#endregion
		#endregion

		/// <summary>
		/// Word-wraps display_string against multi_line_width. Each pass measures a piece from
		/// index up to the next space (the space included) or newline, and closes the current line
		/// first if adding that piece to a non-empty line would pass the width. E.g. "ab cd" with
		/// monospace 10 and width 30: "ab " measures 30, then "cd" would make 50, so the lines
		/// start at 0 and 3 with widths 30 and 20.
		/// </summary>
		private void Calculate_Multiline_Dims()
		{
			int length				= 0;
			multi_line_widths		= new List<int>();
			multi_line_start_indices = new List<int>();
			multi_line_lengths		= new List<int>();
			JFontMap fMap			= FontManager.Instance.Get_Font_Map( font_id );
			Font font				= FontManager.Instance.Get_Font( font_id );
			
			string line_string		= display_string;
			int total_length		= display_string.Length;
			int index				= 0;
			int start_index			= 0;

			string endline			= "\n";
			while ( index < total_length )
			{
				// A newline at the cursor closes the current line even when it is empty, so a
				// blank line gets an entry of width 0.
				if ( line_string.Substring( index, 1 ) == endline )
				{
					multi_line_widths.Add( length );
					multi_line_start_indices.Add( start_index );
					multi_line_lengths.Add( index - start_index );
					length = 0;
					++index;
					start_index = index;
				}
				else
				{
					// Both searches start after index, so the piece always includes the current
					// character.
					int find_end_line	= line_string.IndexOf( endline, index + 1 );
					int find_space		= line_string.IndexOf( " ", index + 1 );
					
					bool found_space, found_end_line;
					found_space		= found_end_line = false;

					int end_index;
					if ( find_end_line >= 0 && find_space >= 0 )
					{
						// Whichever of space or newline comes first ends the piece.
						if ( find_end_line > find_space )
						{
							end_index	= find_space;
							found_space = true;
						}
						else
						{
							end_index		= find_end_line;
							found_end_line	= true;
						}
					}
					else if ( find_end_line >= 0 )
					{
						end_index = find_end_line;
						found_end_line = true;
					}
					else if ( find_space >= 0 )
					{
						end_index = find_space;
						found_space = true;
					}
					else
						end_index = total_length;

					int substring_length = end_index - index;

					// A trailing space stays with its word and counts toward the line width.
					if ( found_space )
						++substring_length;

					float width		= ( monospace > 0.0f ) ? substring_length * monospace : fMap.Get_Text_Width( line_string.Substring( index, substring_length ) );
										
					// A piece wider than the limit on its own still goes onto an empty line and is
					// not split.
					if ( length > 0 && length + width > multi_line_width )
					{
						multi_line_widths.Add( length );
						multi_line_start_indices.Add( start_index );
						multi_line_lengths.Add( index - start_index );
						length		= 0;
						start_index = index;
					}
					length		+= (int)width;
					// Without a space the index jumps one past end_index, stepping over the
					// newline that ended the piece.
					index		+= ( substring_length + ( ( found_space ) ? 0 : 1 ) );
					
					// A newline closes this line after the piece has been added to it.
					if ( found_end_line )
					{
						multi_line_widths.Add( length );
						multi_line_start_indices.Add( start_index );
						multi_line_lengths.Add( index - start_index );
						length = 0;
						start_index = index;
						
					}
				}
			}
			// Closes the last line if it has any width.
			if ( length > 0 )
			{
				multi_line_widths.Add( length );
				multi_line_start_indices.Add( start_index );
				multi_line_lengths.Add( index - start_index );
			}

			multi_line_count = multi_line_widths.Count;
		}
	} 
}

/*
 * Names shared by the shader code: integer ids, .cgx program file names that ShaderManager appends
 * to Definitions.SHADER_LOCATION, vertex attribute names and uniform names.
 */
using Sce.PlayStation.Core.Graphics;

namespace Surge
{
	public class ShaderDefinitions
	{
		/// <summary>
		/// Ids 0 to 9, one per constant; nothing in this class ties an id to a file name, so each
		/// pairing is kept by convention.
		/// </summary>
		public const int ID_SIMPLE  = 0;
        public const int ID_VERTCOL = 1;
        public const int ID_TEXTURE = 2;
        public const int ID_LINE    = 3;
        public const int ID_FONT    = 4;
		public const int ID_POINT   = 5;
		public const int ID_TRI     = 6;
		public const int ID_OFF		= 7;
		public const int ID_REPLACE = 8;
		public const int ID_COLOUR  = 9;
		
		public const string SHADER_SIMPLE   = "Simple.cgx";
        public const string SHADER_TEXTURE  = "TextureBatch.cgx";
        public const string SHADER_LINE     = "Line.cgx";
        public const string SHADER_FONT     = "Font.cgx";
        public const string SHADER_OFF		= "OffScreenTexture.cgx";
        public const string SHADER_REPLACE	= "TextureColourReplace.cgx";
        public const string SHADER_COLOUR	= "VertCol.cgx";
        /// <summary>
        /// The four blur files have no id constant; ShaderManager hands all four to a single
        /// BlurShader.
        /// </summary>
        public const string SHADER_BLUR		= "Blur.cgx";
        public const string SHADER_BLUR_H	= "Blur_H.cgx";
        public const string SHADER_BLUR_V	= "Blur_V.cgx";
        public const string SHADER_BLUR_C	= "Blur_C.cgx";
		public const string SHADER_POINT    = "Point.cgx";
		public const string SHADER_TRI      = "TriangleParticle.cgx";
		
		/// <summary>
		/// Attribute and uniform names are plain strings, so a change here must be matched inside
		/// the .cgx programs.
		/// </summary>
		public const string PARAM_POSITION    = "a_Position";
        public const string PARAM_TEXCOORD    = "a_TexCoord";
        public const string PARAM_COLOUR      = "a_Color";

        public const string UNIFORM_WVP       = "WorldViewProj";
        public const string UNIFORM_MAT_COLOR = "MaterialColor";
        
        public ShaderDefinitions ()
        {
        }
	}
}

/*
 * An animated quad whose type and ID_REPLACE shader id route it to ColourReplaceShader.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;

namespace Surge
{
	public class QuadTextureColourReplace : QuadTextureAnim
	{
		public QuadTextureColourReplace()
		{
			Shader = ShaderDefinitions.ID_REPLACE;
		}
	}
}

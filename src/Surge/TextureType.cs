/*
 * Distinguishes a single texture from a sheet texture.
 */
namespace Surge
{
	public enum TextureType
	{
		TYPE_TEXTURE,
		TYPE_SHEET
	}
}

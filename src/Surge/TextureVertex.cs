/*
 * Per-vertex layout matching ColourReplaceShader's five attributes: position, colour, texcoord,
 * transform and angle.
 */
using Sce.PlayStation.Core;

namespace Surge
{
	public struct TextureVertex
	{
		public Vector3	Position;
		public Vector4	Color;
		public Vector2	TexCoord;
		public Vector4  Transform;
		public float    Angle;
	}
}

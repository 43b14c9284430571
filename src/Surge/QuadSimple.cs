/*
 * A quad in one flat colour drawn with the simple shader. Its vertex buffer carries positions
 * only, and the four-float RGBA colour stays in the public colour array rather than the buffer.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;

namespace Surge
{
    public class QuadSimple : Quad
    {
        public float[] colour;

        public QuadSimple()
        {
            Shader = ShaderDefinitions.ID_SIMPLE;
        }

        protected override void Initialise()
        {
            colour = new float[]
            {
                1,1,1,1
            };
            base.Initialise();
        }

        /// <summary>
        /// Unpacks 0xAARRGGBB into RGBA floats in 0..1; alpha comes from the top byte but is stored
        /// last.
        /// </summary>
        public void Set_Colour(uint argb)
        {
            colour[0] = ((argb >> 16) & 0xFF) / 255.0f;
            colour[1] = ((argb >> 8) & 0xFF) / 255.0f;
            colour[2] = ((argb >> 0) & 0xFF) / 255.0f;
            colour[3] = ((argb >> 24) & 0xFF) / 255.0f;
        }

        public void Set_Colour(Vector4 argb)
        {
            colour[0] = argb.R;
            colour[1] = argb.G;
            colour[2] = argb.B;
            colour[3] = argb.A;
        }

        protected override void CreateBuffer()
        {
            // Positions only; colour is not a vertex stream for this quad.
            vertices = new VertexBuffer(4, new VertexFormat[] { VertexFormat.Float3 });
        }

        public override void PopulateBuffer()
        {
            vertices.SetVertices(0, positions);
        }
    }
}

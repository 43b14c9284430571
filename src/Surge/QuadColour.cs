/*
 * A quad with a colour per vertex. The constructor picks the colour shader, and four RGBA entries
 * start as opaque white. The vertex buffer carries a float3 position stream and a float4 colour
 * stream, filled from positions and colours.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;

namespace Surge
{
    public class QuadColour : Quad
    {
        protected float[] colours;

        public QuadColour()
        {
            Shader = ShaderDefinitions.ID_COLOUR;
        }

        protected override void Initialise()
        {
            colours = new float[]
            {
                1,1,1,1,
                1,1,1,1,
                1,1,1,1,
                1,1,1,1
            };
            base.Initialise();
        }

        /// <summary>
        /// Unpacks 0xAARRGGBB into RGBA in 0..1. For example, 0x80FF0000 gives R 1, G 0, B 0 and A
        /// 128/255, about 0.50.
        /// </summary>
        public void SetVertexColour(int index, uint argb)
        {
            colours[index * 4 + 0] = ((argb >> 16) & 0xFF) / 255.0f;
            colours[index * 4 + 1] = ((argb >> 8) & 0xFF) / 255.0f;
            colours[index * 4 + 2] = ((argb >> 0) & 0xFF) / 255.0f;
            colours[index * 4 + 3] = ((argb >> 24) & 0xFF) / 255.0f;
        }
        /// <summary>
        /// Reads R, G, B and A from the vector by name, so its component order does not matter
        /// here.
        /// </summary>
        public void SetVertexColour(int index, Vector4 argb)
        {
            colours[index * 4 + 0] = argb.R;
            colours[index * 4 + 1] = argb.G;
            colours[index * 4 + 2] = argb.B;
            colours[index * 4 + 3] = argb.A;
        }

        protected override void CreateBuffer()
        {
            // Stream 0 is the float3 position and stream 1 the float4 colour, matching the indices
            // PopulateBuffer uses.
            vertices = new VertexBuffer(4, new VertexFormat[] { VertexFormat.Float3, VertexFormat.Float4 });
        }

        public override void PopulateBuffer()
        {
            vertices.SetVertices(0, positions);
            vertices.SetVertices(1, colours);
        }

    }
}

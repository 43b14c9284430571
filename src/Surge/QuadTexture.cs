/*
 * A textured quad whose vertex buffer has five streams: position, colour, UV, a transform of
 * position and scale, and rotation. PopulateBuffer compares colour, rotation and transform against
 * cached per-vertex copies and uploads only the streams that changed. UVs upload when
 * coordinates_dirty is set, and positions upload every time. Setting Texture looks up frame data
 * in TextureManager, can resize the quad to one frame, and reapplies the frame to set the UVs. A
 * second PopulateBuffer writes the same values into a shared TextureVertex array instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;

namespace Surge
{
    public class QuadTexture : Quad
    {
        public bool batched;
        public VertexBuffer matrix_buffer;
        public bool autosize_on_texture_set = true;
        public float[] colour;

        /// <summary>
        /// Two floats (u, v) per vertex, in the same vertex order as positions.
        /// </summary>
        protected float[] coordinates;
        protected bool coordinates_dirty;
        protected ushort[] indices;

        /// <summary>
        /// Cached copies of the last uploaded data, repeated for all four vertices; PopulateBuffer
        /// compares against their first entries.
        /// </summary>
        protected float[] p_out, trans_out;
        protected int texture_id;
        protected bool calc_p_out;
        protected float[] col_out;
        protected float[] rot_out;

        public bool varying_texture = false;

        public QuadTexture()
        {

        }

        protected override void Initialise()
        {
            Shader = ShaderDefinitions.ID_TEXTURE;

            coordinates = new float[]
            {
                0, 1,
                1, 1,
                1, 0,
                0, 0
            };

            colour = new float[]
            {
                1,1,1,1
            };

            col_out = new float[16];

            p_out = new float[16];
            trans_out = new float[16];

            // -1 makes the first PopulateBuffer upload rotation unless Rotation is exactly -1.
            rot_out = new float[4];
            rot_out[0] = -1.0f;


            // Two triangles, 0-1-2 and 0-2-3, covering the four vertices in their top-left,
            // top-right, bottom-right, bottom-left order.
            indices = new ushort[] { 0, 1, 2, 0, 2, 3};
            batched = false;
            
            coordinates_dirty = true;

            base.Initialise();
        }

        protected override void CreateBuffer()
        {
            // Stream order is position (3), colour (4), UV (2), transform (4) and rotation (1);
            // PopulateBuffer writes them by these indices.
            vertices = new VertexBuffer(4, 6, new VertexFormat[] { VertexFormat.Float3, VertexFormat.Float4, VertexFormat.Float2, VertexFormat.Float4, VertexFormat.Float });
            vertices.SetIndices(indices);
        }


        public override void PopulateBuffer()
        {
            // col_out starts at zeros and colour at ones, so the first call always uploads colour.
            if (colour[0] != col_out[0] || colour[1] != col_out[1] || colour[2] != col_out[2] || colour[3] != col_out[3])
            {
                colour.CopyTo(col_out, 0);
                colour.CopyTo(col_out, 4);
                colour.CopyTo(col_out, 8);
                colour.CopyTo(col_out, 12);
                vertices.SetVertices(1, col_out);
            }

            if (rot_out[0] != Rotation)
            {
                rot_out[0] = rot_out[1] = rot_out[2] = rot_out[3] = Rotation;
                vertices.SetVertices(4, rot_out );
            }

            // Packs positionX, positionY, scaleX and scaleY into every vertex. A fresh zeroed
            // cache uploads on the first call unless all four values are 0.
            if (trans_out[0] != positionX || trans_out[1] != positionY || trans_out[2] != scaleX || trans_out[3] != scaleY)
            {
                float[] trans = new float[] { positionX, positionY, scaleX, scaleY };
                trans.CopyTo(trans_out, 0);
                trans.CopyTo(trans_out, 4);
                trans.CopyTo(trans_out, 8);
                trans.CopyTo(trans_out, 12);
                vertices.SetVertices(3, trans_out);
            }

            calc_p_out = false;
            if(coordinates_dirty)
            {
                vertices.SetVertices(2, coordinates);
                coordinates_dirty = false;
            }
            vertices.SetVertices(0, positions);
        }

        /// <summary>
        /// col_out is left alone, so if the colour was not white, the next PopulateBuffer sees the
        /// change and uploads white.
        /// </summary>
        public override void Reset()
        {
            base.Reset();
            colour[0] = colour[1] = colour[2] = colour[3] = 1;
        }

        /// <summary>
        /// Fills the four entries from vertices_p onward with the same colour, transform and angle.
        /// Position and UV are set per vertex. Neither vertices_p nor v_count changes here, so the
        /// caller advances them.
        /// </summary>
        public void PopulateBuffer(ref TextureVertex[] vertices, ref int vertices_p, ref int v_count)
        {
            vertices[vertices_p + 0].Color.R = vertices[vertices_p + 1].Color.R = vertices[vertices_p + 2].Color.R = vertices[vertices_p + 3].Color.R =  colour[0];
            vertices[vertices_p + 0].Color.G = vertices[vertices_p + 1].Color.G = vertices[vertices_p + 2].Color.G = vertices[vertices_p + 3].Color.G = colour[1];
            vertices[vertices_p + 0].Color.B = vertices[vertices_p + 1].Color.B = vertices[vertices_p + 2].Color.B = vertices[vertices_p + 3].Color.B = colour[2];
            vertices[vertices_p + 0].Color.A = vertices[vertices_p + 1].Color.A = vertices[vertices_p + 2].Color.A = vertices[vertices_p + 3].Color.A = colour[3];

            vertices[vertices_p + 0].Transform.X = vertices[vertices_p + 1].Transform.X = vertices[vertices_p + 2].Transform.X = vertices[vertices_p + 3].Transform.X =  positionX;
            vertices[vertices_p + 0].Transform.Y = vertices[vertices_p + 1].Transform.Y = vertices[vertices_p + 2].Transform.Y = vertices[vertices_p + 3].Transform.Y =  positionY;
            vertices[vertices_p + 0].Transform.Z = vertices[vertices_p + 1].Transform.Z = vertices[vertices_p + 2].Transform.Z = vertices[vertices_p + 3].Transform.Z =  scaleX;
            vertices[vertices_p + 0].Transform.W = vertices[vertices_p + 1].Transform.W = vertices[vertices_p + 2].Transform.W = vertices[vertices_p + 3].Transform.W =  scaleY;

            vertices[vertices_p + 0].Angle = vertices[vertices_p + 1].Angle = vertices[vertices_p + 2].Angle = vertices[vertices_p + 3].Angle =  Rotation;

            for (int i = 0; i < 4; i++)
            {
                vertices[vertices_p + i].Position.X =  positions[i * 3 + 0];
                vertices[vertices_p + i].Position.Y =  positions[i * 3 + 1];
                vertices[vertices_p + i].Position.Z =  positions[i * 3 + 2];

                vertices[vertices_p + i].TexCoord.X =  coordinates[i * 2 + 0];
                vertices[vertices_p + i].TexCoord.Y =  coordinates[i * 2 + 1];
            }
        }
                


        protected int _frame = 0;
        public int frame 
        { 
            get { return _frame; } 
            // Values at or past frame_count throw. Left vertices (0, 3) take u0 and right vertices
            // take u1. Top vertices (0, 1) take v1 and bottom vertices take v0.
            set
            {
                TextureInfo ti = TextureManager.Instance.Get_Texture_Info(texture_id);
                if (value >= ti.frame_count)
                    throw new Exception(string.Format("frame {0} out of bounds for texture {1}", value, texture_id));

                FrameUV fuv = ti.frames[value];
                coordinates[0] = coordinates[6] = fuv.u0;
                coordinates[2] = coordinates[4] = fuv.u1;
                coordinates[1] = coordinates[3] = fuv.v1;
                coordinates[5] = coordinates[7] = fuv.v0;
                coordinates_dirty = true;
                _frame = value;
            }
        }

        /// <summary>
        /// The fixed UV edge matches the geometric edge that SetWidth anchors: Min keeps the left u
        /// at 0, and Max keeps the right u at 1. With None, no UV changes, but the upload flag is
        /// still set.
        /// </summary>
        public void Set_Coords_Unit_H(float val)
        {
            if (AlignH == QuadAlign.Centre)
            {
                coordinates[0] = coordinates[6] = JMath.Map(val, 1, 0, 0.0f, 0.5f);
                coordinates[2] = coordinates[4] = JMath.Map(val, 0, 1, 0.5f, 1.0f);
            }
            else if (AlignH == QuadAlign.Min)
            {
                coordinates[0] = coordinates[6] = 0.0f;
                coordinates[2] = coordinates[4] = JMath.Map(val, 0, 1, 0.0f, 1.0f);
            }
            else if(AlignH == QuadAlign.Max)
            {
                coordinates[0] = coordinates[6] = JMath.Map(val, 0, 1, 1.0f, 0.0f);
                coordinates[2] = coordinates[4] = 1.0f;
            }
            coordinates_dirty = true;
        }
        /// <summary>
        /// Here Max keeps the bottom v at 0 and Min keeps the top v at 1. This matches SetHeight,
        /// where Max anchors the bottom edge and Min the top edge.
        /// </summary>
        public void Set_Coords_Unit_V(float val)
        {
            if (AlignV == QuadAlign.Centre)
            {
                coordinates[5] = coordinates[7] = JMath.Map(val, 1, 0, 0.0f, 0.5f);
                coordinates[1] = coordinates[3] = JMath.Map(val, 0, 1, 0.5f, 1.0f);
            }
            else if (AlignV == QuadAlign.Max)
            {
                coordinates[5] = coordinates[7] = 0.0f;
                coordinates[1] = coordinates[3] = JMath.Map(val, 0, 1, 0.0f, 1.0f);
            }
            else if(AlignV == QuadAlign.Min)
            {
                coordinates[5] = coordinates[7] = JMath.Map(val, 0, 1, 1.0f, 0.0f);
                coordinates[1] = coordinates[3] = 1.0f;
            }
            coordinates_dirty = true;
        }

        public virtual int Texture
        {
            set 
            {
                // texture_id is stored first because the frame setter below looks up frame data by
                // it.
                texture_id = value;
                TextureInfo t = TextureManager.Instance.Get_Texture_Info(texture_id);
                float w = t.frame_width;
                float h = t.frame_height;

                // The sizing goes through SetWidth and SetHeight, so the quad's alignment decides
                // which edges move.
                if (autosize_on_texture_set)
                {
                    SetWidth(w);
                    SetHeight(h);
                }

                // The current frame is kept if the new texture has that many frames; otherwise it
                // falls back to 0, which the frame setter accepts whenever frame_count is at least
                // 1.
                if (_frame < t.frame_count)
                    frame = _frame;
                else
                    frame = 0;
            }
            get { return texture_id; }
        }

        public override Matrix4 CreateModelMatrix()
        {
            calc_p_out = true;
            return base.CreateModelMatrix();
        }

        /// <summary>
        /// Same 0xAARRGGBB unpack as the other quads; PopulateBuffer detects the change by value,
        /// so no flag is needed.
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

    }
}

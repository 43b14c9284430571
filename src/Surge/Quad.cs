/*
 * A four-vertex rectangle whose size is set along each axis relative to an alignment anchor.
 * positions holds x, y, z per vertex in the order top-left, top-right, bottom-right, bottom-left,
 * with y pointing up. Every vertex write sets dirty and update_touch_points. Update_Touch_Points
 * rebuilds a two-triangle touch area from those vertices, scaled per edge by touch_expansions.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;

namespace Surge
{
    public class Quad : Display
    {
        /// <summary>
        /// Chooses which edge SetWidth and SetHeight keep at the origin. Centre straddles it, and
        /// None keeps the current left or bottom edge where it is.
        /// </summary>
        public QuadAlign AlignH;
        public QuadAlign AlignV;

        /// <summary>
        /// One factor per edge: [0] left x, [1] right x, [2] bottom y and [3] top y.
        /// </summary>
        protected float[] touch_expansions;


        public Quad()
            : this(QuadAlign.Centre)
        {

        }

        public Quad(QuadAlign align)
            : this(align, align)
        {

        }

        public Quad(QuadAlign horizontal, QuadAlign vertical)
        {
            AlignH = horizontal;
            AlignV = vertical;
        }



        protected override void Initialise()
        {
            // Default shape spans x 0..1 and y -1..1.
            positions = new float[]
            {
                0.0f, 1.0f, 0.0f,
                1.0f, 1.0f, 0.0f,
                1.0f, -1.0f, 0.0f,
                0.0f, -1.0f, 0.0f
            };

            // Six vertices, two triangles; Update_Touch_Points overwrites every entry from
            // positions.
            touch_positions = new float[]
            {
                0.0f, 1.0f, 0.0f,
                1.0f, 1.0f, 0.0f,
                1.0f, -1.0f, 0.0f,
                1.0f, 1.0f, 0.0f,
                1.0f, -1.0f, 0.0f,
                0.0f, -1.0f, 0.0f

            };

            touch_expansions = new float[]
            {
                1, 1, 1, 1
            };

            base.Initialise();
        }



        public void SetWidth(float w)
        {
            switch (AlignH)
            {
                case QuadAlign.Centre:
                    {
                        // Width 100 centred gives left x -50 and right x 50.
                        SetVertexPosition(0, 0, w * -0.5f);
                        SetVertexPosition(1, 0, w * 0.5f);
                        SetVertexPosition(2, 0, w * 0.5f);
                        SetVertexPosition(3, 0, w * -0.5f);
                        break;
                    }
                // Min pins the left edge at 0 and grows right; Max pins the right edge at 0 and
                // grows left.
                case QuadAlign.Min:
                    {
                        SetVertexPosition(0, 0, 0);
                        SetVertexPosition(1, 0, w);
                        SetVertexPosition(2, 0, w);
                        SetVertexPosition(3, 0, 0);
                        break;
                    }
                case QuadAlign.Max:
                    {
                        SetVertexPosition(0, 0, -w);
                        SetVertexPosition(1, 0, 0);
                        SetVertexPosition(2, 0, 0);
                        SetVertexPosition(3, 0, -w);
                        break;
                    }
                case QuadAlign.None:
                    {
                        // Only the right-hand vertices move, each to its own left partner's x plus
                        // w.
                        SetVertexPosition(1, 0, GetVertexPosition(0, 0) + w);
                        SetVertexPosition(2, 0, GetVertexPosition(3, 0) + w);
                        break;
                    }
            }
        }


        public void SetHeight(float h)
        {
            switch (AlignV)
            {
                // Height 100 centred gives top y 50 and bottom y -50.
                case QuadAlign.Centre:
                    {
                        SetVertexPosition(0, 1, h * 0.5f);
                        SetVertexPosition(1, 1, h * 0.5f);
                        SetVertexPosition(2, 1, h * -0.5f);
                        SetVertexPosition(3, 1, h * -0.5f);
                        break;
                    }
                // Min keeps the top edge at 0 and extends downward; Max keeps the bottom at 0 and
                // extends upward.
                case QuadAlign.Min:
                    {
                        SetVertexPosition(0, 1, 0);
                        SetVertexPosition(1, 1, 0);
                        SetVertexPosition(2, 1, -h);
                        SetVertexPosition(3, 1, -h);
                        break;
                    }
                case QuadAlign.Max:
                    {
                        SetVertexPosition(0, 1, h);
                        SetVertexPosition(1, 1, h);
                        SetVertexPosition(2, 1, 0);
                        SetVertexPosition(3, 1, 0);
                        break;
                    }
                case QuadAlign.None:
                    {
                        // Only the top vertices move, each to the y of the bottom vertex below it
                        // plus h.
                        SetVertexPosition(0, 1, GetVertexPosition(3, 1) + h);
                        SetVertexPosition(1, 1, GetVertexPosition(2, 1) + h);
                        break;
                    }
            }
        }

        /// <summary>
        /// Sets all four edges to the same factor.
        /// </summary>
        public void Set_Touch_Expansion(float factor)
        {
            touch_expansions[0] = factor;
            touch_expansions[1] = factor;
            touch_expansions[2] = factor;
            touch_expansions[3] = factor;
            update_touch_points = true;
        }

        /// <summary>
        /// axis is an edge index 0..3 as listed on touch_expansions, not an x/y axis.
        /// </summary>
        public void Set_Touch_Expansion(int axis, float factor)
        {
            touch_expansions[axis] = factor;
            update_touch_points = true;
        }

        public void SetVertexPosition(int index, Vector2 position)
        {
            positions[index * 3 + 0] = position.X;
            positions[index * 3 + 1] = position.Y;
            update_touch_points = true;
            dirty = true;
        }

        public void SetVertexPosition(int index, float positionX, float positionY)
        {
            positions[index * 3 + 0] = positionX;
            positions[index * 3 + 1] = positionY;
            update_touch_points = true;
            dirty = true;
        }

        /// <summary>
        /// axis 0, 1 or 2 picks x, y or z; with index 0..3 it addresses positions[index*3+axis].
        /// </summary>
        public void SetVertexPosition(int index, int axis, float position)
        {
            positions[index * 3 + axis] = position;
            update_touch_points = true;
            dirty = true;
        }

        public float GetVertexPosition(int index, int axis)
        {
            return positions[index * 3 + axis];
        }

        public Vector2 GetVertexPosition(int index)
        {
            return new Vector2(positions[index * 3], positions[index * 3 + 1]);
        }

        public override void Reset()
        {
            base.Reset();
            // Back to Centre, as the parameterless constructor sets.
            AlignH = AlignV = QuadAlign.Centre;
        }


        /// <summary>
        /// Each factor multiplies a coordinate, so it scales about the origin rather than the
        /// quad's centre. A centred quad of width 100 with left factor 1.2 gets a left touch x of
        /// -60. A Min-aligned quad's left edge at 0 does not change under any factor. Triangles are
        /// (v0, v1, v2) and (v0, v2, v3); z is copied without scaling.
        /// </summary>
        protected override void Update_Touch_Points()
        {
            float[] p = touch_positions;
            p[0] = p[9] = positions[0] * touch_expansions[0];
            p[1] = p[10] = positions[1] * touch_expansions[3];
            p[2] = p[11] = positions[2];
            p[3] = positions[3] * touch_expansions[1];
            p[4] = positions[4] * touch_expansions[3];
            p[5] = positions[5];
            p[6] = p[12] = positions[6] * touch_expansions[1];
            p[7] = p[13] = positions[7] * touch_expansions[2];
            p[8] = p[14] = positions[8];
            p[15] = positions[9] * touch_expansions[0];
            p[16] = positions[10] * touch_expansions[2];
            p[17] = positions[11];
        }

        public override void Dispose()
        {
            base.Dispose();
        }

    }
}

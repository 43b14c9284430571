/*
 * Builds a 2D orthographic camera matrix from a position and size, and rebuilds it only when
 * needed. Each setter marks the camera dirty, and UpdateMatrices recomputes projection times view
 * only in that case. GetWVP multiplies the cached matrix by a model matrix, so UpdateMatrices must
 * run after any change and before GetWVP for the result to reflect that change.
 */
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Input;

namespace Surge
{
    public class Camera2D : IDisposable
    {
        private Matrix4 projectionMatrix;
        private Matrix4 viewMatrix;
        private Matrix4 cam_matrix;
        private Vector3 viewEye;
        private Vector3 viewTarget;
        private Vector3 viewUp;
        private float positionX;
        private float positionY;
        private float width;
        private float height;
        /// <summary>
        /// Set by the constructor and by every setter; cleared only by UpdateMatrices.
        /// </summary>
        private bool dirty;

        public Camera2D() : this(100f,100f)
        {
        }

        public Camera2D(float w, float h) : this(0, 0, w, h)
        {
        }

        public Camera2D(float x, float y, float w, float h)
        {
            positionX = x;
            positionY = y;
            width = w;
            height = h;
            dirty = true;
            Initialise();
        }

        protected void Initialise()
        {
            projectionMatrix = Matrix4.Identity;
            viewMatrix = Matrix4.Identity;
            cam_matrix = Matrix4.Identity;
            // Eye and target sit at y = height and look along +z, with up as -y; UpdateMatrices
            // sets their y to the current height before each rebuild.
            viewEye = new Vector3(0,height,0);
            viewTarget = new Vector3(0,height,1);
            viewUp = new Vector3(0,-1,0);
        }

        public void UpdateMatrices()
        {
            if (dirty)
            {
                // x spans positionX to positionX+width and y spans positionY to positionY+height,
                // with near 32768 and far 0; for example, a 960 by 544 camera at the origin covers
                // x 0..960 and y 0..544.
                Matrix4.Ortho(positionX, positionX + width, positionY, positionY + height, 32768, 0, out projectionMatrix);
                viewEye.Y = viewTarget.Y = height;
                Matrix4.LookAt(ref viewEye, ref viewTarget, ref viewUp, out viewMatrix);
                Matrix4.Multiply(ref projectionMatrix, ref viewMatrix, out cam_matrix);
                dirty = false;
            }
		}

        public Matrix4 GetWVP(Matrix4 modelMatrix)
        {
            return cam_matrix * modelMatrix;
        }


        public float PositionX
        {
            get
            {
                return positionX;
            }
            set
            {
                positionX = value;
                dirty = true;
            }
        }

        public float PositionY
        {
            get
            {
                return positionY;
            }
            set
            {
                positionY = value;
                dirty = true;
            }
        }

        public float Width
        {
            get
            {
                return width;
            }
            set
            {
                width = value;
                dirty = true;
            }
        }

        public float Height
        {
            get
            {
                return height;
            }
            set
            {
                height = value;
                dirty = true;
            }
        }

        public Vector2 Unproject(TouchData touch)
        {
            Vector2 proj = new Vector2();
            Unproject(touch.X, touch.Y, out proj);
            return proj;
        }

        public void Unproject(float tx, float ty, out Vector2 res)
        {
            // Each coordinate is offset by 0.5 and then scaled by the camera size. With positionX
            // 0 and width 100, tx 0 gives 50 and tx 0.5 gives 100.
            res.X = positionX + (tx + 0.5f) * width;
            res.Y = positionY + (ty + 0.5f) * height;
        }

        #region IDisposable implementation
        public void Dispose ()
        {
        }
        #endregion
    }
}

/*
 * Acts as a scene-graph node that holds child displays, keeps its own local position, rotation and
 * scale, and computes transforms for its subtree. Adding or removing a child reports it up the
 * parent chain through Child_Added and Child_Removed. If the container already sits under a
 * DisplayList, the new child is also told through Added_To_Root. Pre_Render walks the children in
 * list order and gives them increasing depths. For each child it composes the world transform from
 * this container's transform and the child's model matrix, derives wvp and its inverse from the
 * camera, and recurses into child containers. The inverse is what the touch conversions use.
 */
using System;
using System.Collections.Generic;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;

namespace Surge
{
	public class DisplayContainer : IDisplayContainer, IDisplay, IWVPProvider, ITouchClientContainer
	{
        private IDisplayContainer _parent;

		public IDisplayContainer parent
        {
            get
            {
                return _parent;
            }
            set
            {
                _parent = value;
            }
        }

        private bool _visible = true;
        public bool Visible
        {
            get
            {
                return _visible;
            }
            set
            {
                _visible = value;
            }
        }

        private int _depth;
        /// <summary>
        /// Setting a different value marks the container dirty, because CreateModelMatrix uses
        /// Depth as the z translation; setting the same value leaves dirty alone.
        /// </summary>
        public int Depth { get { return _depth; } set { if (_depth != value) dirty = true; _depth = value; } }
        private bool dirty;
        public bool Dirty 
        { 
            get { return dirty; }
            set { dirty = value; }
        }

        private bool _touch_children_enabled;
        public bool touch_children_enabled
        {
            get { return _touch_children_enabled; }
            set { _touch_children_enabled = value; }
        }

        /// <summary>
        /// Walks up from the parent and returns the first ancestor that is a DisplayList. Returns
        /// null when there is no parent or no ancestor is one; the container itself is never
        /// checked.
        /// </summary>
        public DisplayList root
        {
			get{

                if (parent != null)
                {
                    IDisplayContainer c = parent;
                    while (true)
                    {
                        if (c is DisplayList)
                        {
                            return (c as DisplayList);
                        }
                        if (c.parent == null)
                        {
                            return null;
                        }
                        c = c.parent;
                    }
                }
                return null;
			}

        }

        public List<IDisplay> display_list;
        private Matrix4 transMatrix;
        private Matrix4 rotMatrix;
        private Matrix4 scaleMatrix;
        private Matrix4 out_matrix;
        private Matrix4 _transform;


        public DisplayContainer() : this(true)
        {
        }

        /// <summary>
        /// Scale starts at 1 so the default model matrix keeps the content's size, and dirty starts
        /// true so the first CreateModelMatrix call builds the matrix.
        /// </summary>
        public DisplayContainer(bool touchable) : base()
        {
            transMatrix = new Matrix4();
            rotMatrix = new Matrix4();
            scaleMatrix = new Matrix4();
            scaleX = scaleY = 1;
            display_list = new List<IDisplay>();
            touch_children_enabled = true;
            dirty = true;
        }

        /// <summary>
        /// Returns null and changes nothing if the child is already in this list. Otherwise it
        /// appends the child, passes it up the chain through Child_Added, and calls Added_To_Root
        /// only when an ancestor DisplayList exists.
        /// </summary>
        public IDisplay Add_Child(IDisplay child)
        {
            if (!Contains(child))
            {
                child.parent = this;
                display_list.Add(child);
                Child_Added(child);
                if (root != null) child.Added_To_Root();
                return child;
            }
            else
                return null;
        }

        /// <summary>
        /// Behaves like Add_Child but inserts at index; the index goes straight to List.Insert, so
        /// a value outside 0..Child_Count throws.
        /// </summary>
        public IDisplay Add_Child_At(IDisplay child, int index)
        {
            if (!Contains(child))
            {
                child.parent = this;
                display_list.Insert(index, child);
                Child_Added(child);
                if (root != null) child.Added_To_Root();
                return child;
            }
            else
                return null;
        }
        
		/// <summary>
		/// The child is notified and its removal is reported up the chain while it is still in the
		/// list and still has this parent; the method returns null if the child is not here.
		/// </summary>
		public IDisplay Remove_Child(IDisplay child)
        {
            if (Contains(child))
            {
                child.Removed();
                Child_Removed(child);
                display_list.Remove(child);
                child.parent = null;
                return child;
            }
            else
                return null;
        }

        /// <summary>
        /// A non-null root implies a non-null parent, so parent.Child_Added is reachable here. Each
        /// existing child is reported up the chain and then notified in turn, so nested descendants
        /// get registered too.
        /// </summary>
        public void Added_To_Root()
        {
            if (root != null)
            {
				int i;
                int ilen = display_list.Count;
                for (i = 0; i < ilen; i++)
                {
                    parent.Child_Added(display_list[i]);
                    display_list[i].Added_To_Root();
                }
            }
        }

        /// <summary>
        /// Each child is notified first, which recurses into its own children, and then its removal
        /// is reported up the chain; the children stay in this list.
        /// </summary>
        public void Removed()
        {
            int i;
            int ilen = display_list.Count;
            for (i = 0; i < ilen; i++)
            {
                display_list[i].Removed();
                Child_Removed(display_list[i]);
            }
        }
        
		public bool Contains(IDisplay child)
        {
            return display_list.Contains(child);
        }

        public bool Child_Added(IDisplay child)
        {
            if (parent != null)
            {
                return parent.Child_Added(child);
            }
            else
                return false;
        }

        public bool Child_Removed(IDisplay child)
        {
            if (parent != null)
            {
                return parent.Child_Removed(child);
            }
            else
                return false;
        }
			
		public int Child_Count{
            get {
                return display_list.Count;
            }
		}
		
		/// <summary>
		/// The index goes straight to the list indexer, so out-of-range values throw.
		/// </summary>
		public IDisplay Get_Child(int index){
			return display_list[index];
		}

        private float positionX;
        /**
         * <summary>Local x position </summary>
         */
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

        private float positionY;
        /**
         * <summary>Local y position </summary>
         */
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

        private float positionZ;
        /**
         * <summary>Local z position relative to parent</summary>
         */
        public float PositionZ
        {
            get
            {
                return positionZ;
            }
            set
            {
                positionZ = value;
                dirty = true;
            }
        }

        private float rotation;
        /**
         * <summary>Local rotation</summary>
         */
        public float Rotation{
            get{
                return rotation;
            }
            set{
                rotation = value;
                dirty = true;
            }
        }
        private float scaleX;
        /**
         * <summary>Local scale in x</summary>
         */
        public float ScaleX{
            get{
                return scaleX;
            }
            set{
                scaleX = value;
                dirty = true;
            }
        }

        private float scaleY;
        /**
         * <summary>Local scale in y</summary>
         */
        public float ScaleY{
            get{
                return scaleY;
            }
            set {
                scaleY = value;
                dirty = true;
            }
        }

        public Matrix4 transform
        {
            get
            {
                return _transform;
            }
            set
            {
                _transform = value;
            }
        }



        private Matrix4 _wvp;
        /// <summary>
        /// Written by the parent's Pre_Render; wvp_inv maps clip-space points back into this
        /// container's local space.
        /// </summary>
        public Matrix4 wvp { get { return _wvp; } set { _wvp = value; } }
        private Matrix4 _wvp_inv;
        public Matrix4 wvp_inv { get { return _wvp_inv; } set { _wvp_inv = value; } }

        public Vector2 Get_Touch_Position_Local(int touch_id)
        {
            // The touch's screen_coords are treated as a clip-space point and multiplied by
            // wvp_inv, so the result is only current after Pre_Render has refreshed the matrices.
            TouchReference touch = TouchManager.Instance.Get_Touch(touch_id);
            Vector4 result = wvp_inv * touch.screen_coords.Xy01;
            return result.Xy;
        }

        public Vector2 Get_Touch_Position_Local(Vector2 pixel_position)
        {
            // Converts pixels to the -1..1 range the inverse matrix expects, as screen_coords does
            // for touches, flipping y. With width 960, pixel x 480 maps to 0.
            Vector4 result = wvp_inv * new Vector2(pixel_position.X/Definitions.Width*2-1, 1-pixel_position.Y/Definitions.Height*2).Xy01;
            return result.Xy;
        }

        /// <summary>
        /// Returns the number of depth slots the children and their subtrees used. For children
        /// [leaf, container holding three leaves]: the leaf gets 1 and the container gets 2. The
        /// nested call returns 3, so depth becomes 2 + 3 + 1 = 6, and 6 is returned.
        /// </summary>
        public int Pre_Render(Camera2D camera2D, bool do_render, bool do_matrices)
        {
            int count = display_list.Count;
            int depth = 0;
            // A hidden container forces do_render false for its whole subtree, which skips matrix
            // updates and clears Do_Render on every shader client below it.
            if (do_render) do_render = _visible;
            for (int i = 0; i < count; i++)
            {

                // Depth is assigned before the dirty check, so for a container child a changed
                // depth marks it dirty and its matrices are rebuilt in this pass.
                display_list[i].Depth = (++depth);

                bool child_dirty = false;
                bool not_touch = false;
                
                // child_dirty is captured before the matrix update because the child's
                // CreateModelMatrix clears its flag. It is then passed down so that a moved
                // container rebuilds the matrices of all its descendants.
                if (display_list[i] is IDisplayContainer) child_dirty = (display_list[i] as IDisplayContainer).Dirty;
                // QuadTexture children, other than QuadTextureOffScreen, that have touch_enabled
                // false skip the matrix update.
                if (display_list[i] is QuadTexture && !(display_list[i] is QuadTextureOffScreen))
                    if (!(display_list[i] as VertexDisplay).touch_enabled) not_touch = true;

                if (do_render && (do_matrices || display_list[i].Dirty) && !not_touch)
                {
                    // The world transform is this container's transform times the child's model
                    // matrix, so _transform must already hold this container's world transform
                    // when Pre_Render runs.
                    display_list[i].transform = _transform * display_list[i].CreateModelMatrix();
                    display_list[i].wvp = camera2D.GetWVP(display_list[i].transform);
                    display_list[i].wvp_inv = Matrix4.Inverse(display_list[i].wvp);

                }

                if (display_list[i] is IShaderClient) (display_list[i] as IShaderClient).Do_Render = do_render && display_list[i].Visible;
                if (display_list[i] is IDisplayContainer)
                {
                    // Once do_matrices is true it stays true for the entire subtree.
                    depth += ((display_list[i] as IDisplayContainer).Pre_Render(camera2D, do_render, do_matrices ? true : child_dirty) + 1);
                }
            }
            return depth;
        }

		public Matrix4 CreateModelMatrix(){
			// Cached until a setter or a Depth change marks the container dirty. The product is
			// translate * rotate * scale, so scale applies first, then rotation, then translation;
			// for example, a rotation of 90 becomes about 1.5708 radians.
			if(dirty){
                // Depth, as set by Pre_Render, is used as z, so drawing order also gives depth
                // order; a new Depth marks the container dirty.
                Matrix4.Translation(positionX, positionY, Depth, out transMatrix);
                Matrix4.RotationZ(rotation / 180f * 3.1415927f, out rotMatrix);
                Matrix4.Scale(scaleX, scaleY, 1f, out scaleMatrix);
                out_matrix = transMatrix * rotMatrix * scaleMatrix;
                dirty = false;
			}
			return out_matrix;
		}


    }

    public class DisplayContainerRoot
    {
        
    }
}

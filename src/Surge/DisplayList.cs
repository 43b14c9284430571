/*
 * Acts as the top of one display tree: it owns a root DisplayContainer, a Camera2D and a
 * RenderControl, and as a container it reports no parent, itself as root and identity matrices.
 * Pre_Render builds the root's model, world-view-projection and inverse matrices from the list's
 * camera and then hands the walk down to the root container. Child_Added and Child_Removed pass
 * display objects to RenderControl, which files each shader client into the RenderList for its
 * shader. Render then draws those lists in a fixed shader order, not in tree order. The list's own
 * wvp_inv, assigned from outside, maps touch and pixel positions into local space.
 */
using System;
using System.Collections.Generic;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;

namespace Surge
{
    public class DisplayList : IDisplayContainer, IWVPProvider, ITouchClientContainer
    {
        public RenderControl render_control;
        public int id;
        public Boolean enabled;
        public bool touch_children_enabled { get; set; }
        

        /// <summary>
        /// The only child: Child_Count reports one and Get_Child returns this container for any
        /// index.
        /// </summary>
        protected DisplayContainer root_container;
        protected DisplayManagerDelegate manager_delegate;
        /// <summary>
        /// Returned by transform, wvp and CreateModelMatrix, so anything combining with the list's
        /// matrices gets them unchanged.
        /// </summary>
        protected Matrix4 identitity;
        protected Camera2D camera;
        protected Boolean visible;
        protected int depth;
        protected Boolean dirty;

        public Camera2D Camera { 
            get { 
                return camera; 
            } 
            set { 
                camera = value; 
            }
        }

        public Boolean Visible {
            get
            {
                return visible;
            }
            set
            {
                visible = value;
            }
        }

        public int Depth {
            get {
                return depth;
            }
            set {
                depth = value;
            }
        }

        public bool Dirty {
            get {
                return dirty;
            }
            set {
                dirty = value;
            }
        }

        /* IDisplayContianer */


        public IDisplayContainer parent { 
            // Always null, and the setter discards its value; together with root returning the
            // list itself, this makes the list the top of its tree.
            get {
                return null ;
            } 
            set { }
        }
        public DisplayList root { 
            get { 
                return this; 
            }
            set { }
        }
        public Matrix4 transform {
            get {
                return identitity;
            }
            set { }
        }


        public Matrix4 wvp {
            get {
                return identitity;
            }
            set {}
        }

        private Matrix4 wvp_inv_out;
        /// <summary>
        /// Unlike wvp, this is stored; Pre_Render sets the root container's wvp_inv, not this one,
        /// and both Get_Touch_Position_Local overloads multiply by whatever was last assigned here.
        /// </summary>
        public Matrix4 wvp_inv {
            get {
                return wvp_inv_out;
            }
            set {
                wvp_inv_out = value;
            }
        }

        /* Coordinates */

        public Vector2 Get_Touch_Position_Local(int touch_id)
        {
            // The dictionary lookup in Get_Touch throws if touch_id is not held, so check
            // TouchManager.Got_Touch first; screen_coords already gives the touch in -1..1 with y
            // up.
            TouchReference tr = TouchManager.Instance.Get_Touch(touch_id);
            Vector4 v = wvp_inv * tr.screen_coords.Xy01;
            return v.Xy;
        }
        public Vector2 Get_Touch_Position_Local(Vector2 pixel_position)
        {
            // Pixels are mapped to -1..1 with y up, as screen_coords maps touches, since the
            // inverse matrix expects that space.
            Vector4 v = wvp_inv * new Vector2(pixel_position.X / Definitions.Width * 2 - 1, 1 - pixel_position.Y / Definitions.Height * 2).Xy01; 
            return v.Xy;
        }

        /// <summary>
        /// RenderControl.Init reads ShaderManager.Instance, so the shader manager must exist before
        /// any list is built; Init also resets the static render_count shared by every
        /// RenderControl.
        /// </summary>
        public DisplayList(DisplayManagerDelegate _manager_delegate)
        {
            // create stage container
            manager_delegate = _manager_delegate;
            camera = new Camera2D (Definitions.Width, Definitions.Height);
            root_container = new DisplayContainer();
            root_container.parent = this;
            identitity = Matrix4.Identity;
            visible = true;
            render_control = new RenderControl();
            render_control.Init();
        }

        public DisplayContainer main_container
        {
            get
            {
                return root_container;
            }
        }

        /// <summary>
        /// The list's own camera is passed down, and do_matrices and do_render are replaced by the
        /// root's dirty flag and visibility before use; the result is whatever the root container's
        /// Pre_Render returns.
        /// </summary>
        public int Pre_Render(Camera2D not_used, Boolean do_render, Boolean do_matrices)
        {
            root_container.Depth = depth;

            do_matrices = root_container.Dirty;
            if (root_container.Dirty)
            {
                // The model matrix is rebuilt only when the root is dirty.
                root_container.transform = root_container.CreateModelMatrix();
            }
            // The wvp and its inverse are rebuilt on every call, not only when dirty, so a camera
            // change reaches the root even when the root itself has not moved.
            root_container.wvp = camera.GetWVP(root_container.transform);
            root_container.wvp_inv = Matrix4.Inverse(root_container.wvp);
            do_render = root_container.Visible;

            // A hidden list or hidden root passes do_render false, but the dirty flag still goes
            // down so matrices can be updated.
            return root_container.Pre_Render(camera, do_render && visible, do_matrices);
        }

        public void Render(GraphicsContext graphics, uint flags)
        {
            // Draws what RenderControl collected through Child_Added, grouped by shader, rather
            // than walking the tree.
            render_control.Render(graphics, camera, flags);
        }

        /* IDisplay */
        public bool Child_Added(IDisplay child)
        {
            // True only when the child is an IShaderClient whose shader's list accepts it; any
            // other child is not drawn by this list.
            return render_control.Add_Child(child);
        }

        public bool Child_Removed(IDisplay child)
        {
            return render_control.Remove_Child(child);
        }

        public void Added_To_Root()
        {
        }

        public void Removed()
        {
        }
        public int Child_Count
        {
            get
            {
                return 1;
            }
        }

        public IDisplay Get_Child(int index)
        {
            return main_container;
        }

        public Matrix4 CreateModelMatrix()
        {
            return identitity;
        }
    }

    /* Render Control */

    public class RenderControl
    {
        /// <summary>
        /// Static, so shared by every RenderControl: render_count rises on each Add_Child and falls
        /// on each Remove_Child whether or not the child was accepted, and each Init sets it back
        /// to zero.
        /// </summary>
        public static int call_count = 0;
        public static int render_count = 0;

        public const uint RENDER_FLAG_SCREEN = 0x1;
        public const uint RENDER_FLAG_OFF_SCREEN = 0x2;

        private RenderList[] render_lists;

        public RenderControl()
        {
        }

        /// <summary>
        /// Must run before Render, Add_Child or Remove_Child, because the constructor creates no
        /// lists. The array has ten slots and receives nine assignments indexed by
        /// ShaderDefinitions IDs, so those IDs must be below ten, and at least one slot stays null.
        /// </summary>
        public void Init()
        {
            render_count = 0;
            render_lists = new RenderList[10];

            render_lists[ShaderDefinitions.ID_SIMPLE] = new RenderList();
            render_lists[ShaderDefinitions.ID_SIMPLE].shader = ShaderManager.Instance.simple_shader;

            // Only the texture slot uses RenderListTexture; every other slot uses the base
            // RenderList.
            render_lists[ShaderDefinitions.ID_TEXTURE] = new RenderListTexture();
            render_lists[ShaderDefinitions.ID_TEXTURE].shader = ShaderManager.Instance.texture_shader;

            render_lists[ShaderDefinitions.ID_LINE] = new RenderList();
            render_lists[ShaderDefinitions.ID_LINE].shader = ShaderManager.Instance.line_shader;

            render_lists[ShaderDefinitions.ID_FONT] = new RenderList();
            render_lists[ShaderDefinitions.ID_FONT].shader = ShaderManager.Instance.font_shader;

            render_lists[ShaderDefinitions.ID_POINT] = new RenderList();
            render_lists[ShaderDefinitions.ID_POINT].shader = ShaderManager.Instance.point_shader;

            render_lists[ShaderDefinitions.ID_TRI] = new RenderList();
            render_lists[ShaderDefinitions.ID_TRI].shader = ShaderManager.Instance.tri_shader;

            render_lists[ShaderDefinitions.ID_OFF] = new RenderList();
            render_lists[ShaderDefinitions.ID_OFF].shader = ShaderManager.Instance.off_shader;

            render_lists[ShaderDefinitions.ID_REPLACE] = new RenderList();
            render_lists[ShaderDefinitions.ID_REPLACE].shader = ShaderManager.Instance.replace_shader;

            render_lists[ShaderDefinitions.ID_COLOUR] = new RenderList();
            render_lists[ShaderDefinitions.ID_COLOUR].shader = ShaderManager.Instance.colour_shader;
        }

        /// <summary>
        /// Lists are drawn in this fixed sequence, not by array index: off-screen first and font
        /// last. Between shader groups, draw order follows this sequence regardless of where an
        /// object sits in the tree.
        /// </summary>
        public void Render(GraphicsContext graphics, Camera2D camera, uint flags)
        {			
            Time.Update_Perf_Tick(Definitions.PERF_FLAG_RENDER_DETAIL);
			render_lists [ShaderDefinitions.ID_OFF].Render (graphics, camera, flags);
			Time.Poll_Perf_Timer ("    shader: off screen", Definitions.PERF_FLAG_RENDER_DETAIL);
			
			render_lists [ShaderDefinitions.ID_SIMPLE].Render (graphics, camera, flags);
			Time.Poll_Perf_Timer ("    shader: simple", Definitions.PERF_FLAG_RENDER_DETAIL);
			
			render_lists [ShaderDefinitions.ID_LINE].Render (graphics, camera, flags);
			Time.Poll_Perf_Timer ("    shader: line", Definitions.PERF_FLAG_RENDER_DETAIL);
			
			render_lists [ShaderDefinitions.ID_REPLACE].Render (graphics, camera, flags);
			Time.Poll_Perf_Timer ("    shader: replace", Definitions.PERF_FLAG_RENDER_DETAIL);
			
			render_lists [ShaderDefinitions.ID_COLOUR].Render (graphics, camera, flags);
			Time.Poll_Perf_Timer ("    shader: colour", Definitions.PERF_FLAG_RENDER_DETAIL);
			
			render_lists [ShaderDefinitions.ID_TEXTURE].Render (graphics, camera, flags);
			Time.Poll_Perf_Timer ("    shader: texture", Definitions.PERF_FLAG_RENDER_DETAIL);
			
			render_lists [ShaderDefinitions.ID_POINT].Render (graphics, camera, flags);
			Time.Poll_Perf_Timer ("    shader: point", Definitions.PERF_FLAG_RENDER_DETAIL);
			
			render_lists [ShaderDefinitions.ID_TRI].Render (graphics, camera, flags);
			Time.Poll_Perf_Timer ("    shader: tri", Definitions.PERF_FLAG_RENDER_DETAIL);
			
			render_lists [ShaderDefinitions.ID_FONT].Render (graphics, camera, flags);
			Time.Poll_Perf_Timer ("    shader: font", Definitions.PERF_FLAG_RENDER_DETAIL);
			
        }

        public bool Add_Child(IDisplay child)
        {         
            render_count++;
            if (child is IShaderClient == true)
            {
                IShaderClient client = child as IShaderClient;
                int shader = client.Shader;
                // The slot is taken straight from client.Shader, which must name a filled slot;
                // the shader's Can_Render then decides whether the client joins the list.
                if (render_lists[shader].shader.Can_Render(client) == true)
                {
                    render_lists[shader].Add(client);
                    return true;
                }
            }
            return false;
        }

        public bool Remove_Child(IDisplay child)
        {            
            render_count--;
            if (child is IShaderClient == true)
            {
                IShaderClient client = child as IShaderClient;
                int shader = client.Shader;
                // Contains is checked first, so removing a child that was never added, or was
                // refused on add, returns false.
                if (render_lists[shader].Contains(client) == true)
                { 
                    render_lists[shader].Remove(client);
                    return true;
                }
            }
            
            return false;
        }
    }
}

/*
 * Owns the display lists and drives each frame's rendering. Render refreshes every list's camera
 * matrices, gives each list a depth range in list order, and can run an off-screen blur pass. It
 * then clears the screen, renders the visible lists and swaps buffers. Three reduced-size
 * off-screen framebuffers, each with its own colour texture and depth buffer, are built once in
 * Init and exposed through read-only texture properties. Children added to or removed from any
 * list reach one shared RenderControl through a DisplayManagerDelegate that wraps the two
 * protected callbacks.
 */
using System;
using System.Collections.Generic;

using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;



namespace Surge
{
    public class DisplayManager
    {
        /// <summary>
        /// Write-only: true sets off_clear to 2, and false is ignored.
        /// </summary>
        public bool clear_off_screen
        {
            set { if(value == true) off_clear = 2; }
        }

        /// <summary>
        /// Texture ids handed to the blur shader in Off_Screen_Render: id 1 for the pass into
        /// frame_buffer2, id 2 for the horizontal pass into frame_buffer3, and id 3 for the
        /// vertical pass into frame_buffer1.
        /// </summary>
        public int off_tex_id_1;
        public int off_tex_id_2;
        public int off_tex_id_3;

        protected List<DisplayList> display_lists;
        /// <summary>
        /// Render loops run to list_count, not display_lists.Count, so lists must be added only
        /// through Create_New_Display_List, which bumps both together.
        /// </summary>
        protected int list_count = 0;
        protected DisplayManagerDelegate list_delegate;

        protected RenderControl renderControl;

        protected FrameBuffer frame_buffer1;
        protected Texture2D off_screen_texture1;
        protected DepthBuffer off_screen_depth1;

        protected FrameBuffer frame_buffer2;
        protected Texture2D off_screen_texture2;
        protected DepthBuffer off_screen_depth2;

        protected FrameBuffer frame_buffer3;
        protected Texture2D off_screen_texture3;
        protected DepthBuffer off_screen_depth3;

        private int off_clear = 0;
        public bool do_off_screen = false;

        public DisplayManager()
        {
            Init();
        }

        protected void Init()
        {
            display_lists = new List<DisplayList>();
            // Built before the first list is created, because every DisplayList receives this
            // delegate in its constructor.
            list_delegate = new DisplayManagerDelegate(this, List_Child_Added, List_Child_Removed);

            renderControl = new RenderControl();
            renderControl.Init();
            // At least one list exists once Init returns, so Get_Display_List(0) is valid.
            Create_New_Display_List();

            // Integer division by 4 on each axis; a 960×544 viewport would give 240×136 textures.
            int reduce = 4;
            int tex_w = Definitions.Viewport_Width / reduce;
            int tex_h = Definitions.Viewport_Height / reduce;

            frame_buffer1 = new FrameBuffer();
            off_screen_texture1 = new Texture2D(tex_w, tex_h, false, PixelFormat.Rgba, PixelBufferOption.Renderable);
            off_screen_depth1 = new DepthBuffer(tex_w, tex_h, PixelFormat.Depth16);
            frame_buffer1.SetDepthTarget(off_screen_depth1);
            frame_buffer1.SetColorTarget(off_screen_texture1, 0);

            frame_buffer2 = new FrameBuffer();
            off_screen_texture2 = new Texture2D(tex_w, tex_h, false, PixelFormat.Rgba, PixelBufferOption.Renderable);
            off_screen_depth2 = new DepthBuffer(tex_w, tex_h, PixelFormat.Depth16);
            frame_buffer2.SetDepthTarget(off_screen_depth2);
            frame_buffer2.SetColorTarget(off_screen_texture2, 0);

            frame_buffer3 = new FrameBuffer();
            off_screen_texture3 = new Texture2D(tex_w, tex_h, false, PixelFormat.Rgba, PixelBufferOption.Renderable);
            off_screen_depth3 = new DepthBuffer(tex_w, tex_h, PixelFormat.Depth16);
            frame_buffer3.SetDepthTarget(off_screen_depth3);
            frame_buffer3.SetColorTarget(off_screen_texture3, 0);

            // Runs the setter, so off_clear starts at 2.
            clear_off_screen = true;
        }

        public Texture2D Off_Screen_Texture_1
        {
            get { return off_screen_texture1; }
        }

        public Texture2D Off_Screen_Texture_2
        {
            get { return off_screen_texture2; }
        }

        public Texture2D Off_Screen_Texture_3
        {
            get { return off_screen_texture3; }
        }

        public DisplayList Create_New_Display_List()
        {
            DisplayList d = new DisplayList(list_delegate);
            list_count++;
            display_lists.Add(d);
            return d;
        }

        public DisplayList Get_Display_List(int index)
        {
            return display_lists[index];
        }

        public int Display_List_Count
        {
            get { return display_lists.Count; }
        }
        public void Update()
        {

        }

        public void Render(GraphicsContext graphics)
        {
            int next_depth = 0;

            Time.Update_Perf_Tick(Definitions.PERF_FLAG_RENDER);


            // Matrices are refreshed for every list first, because Pre_Render below takes each
            // list's camera.
            for (int i = 0; i < list_count; i++)
                display_lists[i].Camera.UpdateMatrices();

            Time.Poll_Perf_Timer("matrices", Definitions.PERF_FLAG_RENDER);

            // Depth ranges are laid out back to back. If list 0's Pre_Render returns 5, list 0
            // gets Depth 0 and list 1 gets Depth 6. The extra 1 keeps ranges apart even when a
            // list returns 0.
            for (int i = 0; i < list_count; i++)
            {
                display_lists[i].Depth = next_depth;
                next_depth += display_lists[i].Pre_Render(display_lists[i].Camera, true, true) + 1;
            }

            Time.Poll_Perf_Timer("pre render", Definitions.PERF_FLAG_RENDER);

            if (do_off_screen)
            {
                Off_Screen_Render(graphics);
                Time.Poll_Perf_Timer("off screen", Definitions.PERF_FLAG_RENDER);
                // The off-screen pass leaves frame_buffer1 bound, so the screen has to be bound
                // again before the clear.
                graphics.SetFrameBuffer(graphics.Screen);
            }


            // The viewport must be set again here because the off-screen pass shrank it to the
            // texture size.
            graphics.SetViewport(Definitions.Viewport_X, Definitions.Viewport_Y, Definitions.Viewport_Width, Definitions.Viewport_Height);

            graphics.SetClearColor(0, 0, 0, 1f);

            graphics.Clear();

            Time.Poll_Perf_Timer("render prep and clear", Definitions.PERF_FLAG_RENDER);

            long timer = Time.Get_Ticks();
            // Reset each frame so the count covers only this frame's screen pass.
            RenderControl.call_count = 0;
            //Multiple display lists.
            for (int i = 0; i < list_count; i++)
                if (display_lists[i].Visible)
                {
                    long timer2 = Time.Get_Ticks();
                    display_lists[i].Render(graphics, RenderControl.RENDER_FLAG_SCREEN);
                    // Per-list timings print only when the render flag is set in Time.perf_mask.
                    if ((Time.perf_mask & Definitions.PERF_FLAG_RENDER) != 0)
                        System.Console.Write("\tlist{0}, {1} \n", i, Time.Get_Ticks() - timer2);
                }
            if ((Time.perf_mask & Definitions.PERF_FLAG_RENDER) != 0)
                System.Console.Write(" render, {0} \n", Time.Get_Ticks() - timer);
            // The perf tick is taken just before the swap, so the "swap" poll times SwapBuffers
            // alone.
            Time.Update_Perf_Tick(Definitions.PERF_FLAG_RENDER);
            graphics.SwapBuffers();
            Time.Poll_Perf_Timer("swap", Definitions.PERF_FLAG_RENDER);
        }

        protected virtual void Off_Screen_Render(GraphicsContext graphics)
        {
            Time.Update_Perf_Tick(Definitions.PERF_FLAG_OFF_RENDER);
            // All three framebuffers share the same size, so frame_buffer1's size serves for every
            // pass.
            graphics.SetViewport(0, 0, frame_buffer1.Width, frame_buffer1.Height);
            graphics.SetClearColor(0.0f, 0.0f, 0.0f, 0f);

            Time.Poll_Perf_Timer("off screen setup", Definitions.PERF_FLAG_OFF_RENDER);

            // The pass order matters. The blur shader first fills frame_buffer2 from off_tex_id_1,
            // then visible lists draw on top with the off-screen flag. A horizontal pass then
            // writes frame_buffer3 and a vertical pass writes frame_buffer1, each reading the id
            // set just before it.
            graphics.SetFrameBuffer(frame_buffer2);

            Time.Poll_Perf_Timer("off screen clear for transfer", Definitions.PERF_FLAG_OFF_RENDER);

           ShaderManager.Instance.blur_shader.texture_id = off_tex_id_1;
           ShaderManager.Instance.blur_shader.Render_Clear(graphics,null,null,RenderControl.RENDER_FLAG_OFF_SCREEN);


            Time.Poll_Perf_Timer("off screen transfer", Definitions.PERF_FLAG_OFF_RENDER);

            for (int i = 0; i < list_count; i++)
                if (display_lists[i].Visible)
                    display_lists[i].Render(graphics, RenderControl.RENDER_FLAG_OFF_SCREEN);

            Time.Poll_Perf_Timer("off screen render", Definitions.PERF_FLAG_OFF_RENDER);

            graphics.SetFrameBuffer(frame_buffer3);

            ShaderManager.Instance.blur_shader.texture_id = off_tex_id_2;
            ShaderManager.Instance.blur_shader.Render_H(graphics,null,null,RenderControl.RENDER_FLAG_OFF_SCREEN);

            graphics.SetFrameBuffer(frame_buffer1);

            ShaderManager.Instance.blur_shader.texture_id = off_tex_id_3;
            ShaderManager.Instance.blur_shader.Render_V(graphics,null, null, RenderControl.RENDER_FLAG_OFF_SCREEN);

            Time.Poll_Perf_Timer("off screen blur", Definitions.PERF_FLAG_OFF_RENDER);

        }

        /// <summary>
        /// Both callbacks return RenderControl's own bool result unchanged.
        /// </summary>
        protected bool List_Child_Added(IDisplay child)
        {
            return renderControl.Add_Child(child);
        }

        protected bool List_Child_Removed(IDisplay child)
        {
            return renderControl.Remove_Child(child);
        }

    }
}

/*
 * Turns the platform's per-frame touch data into tracked TouchReference objects and into touch
 * events for display objects. Update first maps raw touches into the viewport. It then releases
 * touches that vanished or went up, creates references for new IDs and updates moving ones. Last,
 * it hit-tests every held touch against the DisplayManager's display lists. Hit-testing walks
 * containers from the last child to the first and tests each ITouchClient's triangles, transformed
 * by its wvp, against the touch in -1..1 space. The first client hit receives down, move, over,
 * out, up and tap events, and global_touch_handler receives every event, including those that have
 * no target.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Input;

namespace Surge
{
    public class TouchManager
    {
        public static TouchManager Instance;
        /// <summary>
        /// Receives every event that Handle_Event sends, including those whose client is null.
        /// </summary>
        public event EventHandler<TouchEventArgs> global_touch_handler;

        /// <summary>
        /// Held touches keyed by platform ID; an entry lives from the first frame its ID appears
        /// until the touch goes up or disappears.
        /// </summary>
        Dictionary<int, TouchReference> touchDict;
        /// <summary>
        /// Collects IDs to drop, because touchDict cannot be changed while it is being enumerated.
        /// </summary>
        Stack<int> removal_stack;

        DisplayManager display;

        public static void Initialise(DisplayManager display_manager)
        {
            new TouchManager(display_manager);
        }

        public TouchManager(DisplayManager display_manager)
        {
            if (Instance != null)
                throw new Exception("TouchManager is already instantiated");

            Instance = this;
            display = display_manager;
            removal_stack = new Stack<int>(Definitions.MAX_TOUCHES);
            touchDict = new Dictionary<int, TouchReference>(Definitions.MAX_TOUCHES);
        }

        public void Update()
        {
            List<TouchData> raw_touches = Touch.GetData(0);

            // modify raw touch data to viewport coords
            List<TouchData> viewport_touches = new List<TouchData>(raw_touches.Count);
            for (int i = 0; i < raw_touches.Count; i++)
            {
                viewport_touches.Add(Modify_Touch_To_Viewport(raw_touches[i]));
            }

            // create touch objects or update existing ones
            int j=0;

            int id;
            TouchData touchData;
            TouchReference touch;
            // Any held ID missing from this frame's data is released: it gets TOUCH_UP, and
            // TOUCH_TAP if it qualifies, and is then removed.
            foreach (KeyValuePair<int, TouchReference> pair in touchDict)
            {
                Boolean found=false;
                // check for removed touches
                for (int i = 0, max = viewport_touches.Count; i < max; i++)
                {
                    if (viewport_touches[i].ID == pair.Key)
                    {
                        found=true;
                        break;
                    }
                }
                if (found == false)
                {
                    this.removal_stack.Push(pair.Key);
                }
            }
            int removal_size = this.removal_stack.Count;
            for (j = 0; j < removal_size; j++)
            {
                int touch_key = this.removal_stack.Pop();
                Handle_Touch_Up(touchDict[touch_key]);
                touchDict.Remove(touch_key);
            }

            // add/update touches
            for (j = 0; j < viewport_touches.Count; j++)
            {
                id = viewport_touches[j].ID;
                touchData = viewport_touches[j];
                // A new ID starts with previous equal to current, so HasMoved is false on its
                // first frame; its screen position is stored in pixels.
                if (touchDict.ContainsKey(viewport_touches[j].ID) == false)
                {				
                    touch = new TouchReference();
                    touch.id = id;
                    Touch_To_Screen(touchData,out touch.current_screen_x, out touch.current_screen_y);
                    touch.previous_screen_x = touch.current_screen_x;
                    touch.previous_screen_y = touch.current_screen_y;
                    touch.previousX = touch.currentX = touchData.X;
                    touch.previousY = touch.currentY = touchData.Y;

                    touch.down_time = Time.Get_Timer();
                    touch.status = touchData.Status;
                    touchDict[touchData.ID] = touch;
                }
            }

            // update touches
            for (j = 0; j < viewport_touches.Count; j++)
            {
                id = viewport_touches[j].ID;
                touchData = viewport_touches[j];		
                // Skipped entries, and IDs not held at this point, are ignored.
                if ((touchData.Skip == false)&&(touchDict.ContainsKey(touchData.ID)==true))
                {
                    touch = touchDict[touchData.ID];
                    touch.status = touchData.Status;
                    // Only Move updates positions, and the old values shift into previous first,
                    // so HasMoved and TOUCH_MOVE reflect motion since the last frame.
                    if ((touchData.Status == TouchStatus.Move)&&(touch.to_remove==false))
                    {
                        // update touch info
                        if(touch!=null)
                        {
                            touch.previousX = touch.currentX;
                            touch.previousY = touch.currentY;
                            touch.currentX = touchData.X;
                            touch.currentY = touchData.Y;
                            touch.previous_screen_x = touch.current_screen_x;
                            touch.previous_screen_y = touch.current_screen_y;
                            Touch_To_Screen(touchData,out touch.current_screen_x, out touch.current_screen_y);
                        }
                    }
                    else if ((touchData.Status == TouchStatus.Up) || (touchData.Status == TouchStatus.Canceled)||(touchData.Status == TouchStatus.None))
                    {
                        // handle up
                        Handle_Touch_Up(touch);
                        // Up, Canceled and None all end the touch. Events go to the last client
                        // hit, and the removed touch is not hit-tested in this frame.
                        touchDict.Remove(touch.id);				
                    }
                }
            }

            // check touches against displayed objects	
            Check_Touches();
        }

        public Boolean Got_Touch(int touch_id)
        {
            return touchDict.ContainsKey(touch_id);
        }

        /// <summary>
        /// The dictionary lookup throws for an ID that is not held; Got_Touch tells whether it is
        /// held.
        /// </summary>
        public TouchReference Get_Touch(int touch_id)
        {
            return touchDict[touch_id];
        }

        private void Check_Touches()
        {
            foreach (KeyValuePair<int, TouchReference> pair in touchDict)
            {
                if (pair.Value != null)
                {
                    // A miss still goes through Handle_Touch_Hit with a null client. The previous
                    // client then gets TOUCH_MOVE_OUT, and the global handler still sees down
                    // events.
                    if (Check_Touch(pair.Value) == false)
                        Handle_Touch_Hit(null, null, pair.Value);
                }
            }
        }

        private void Handle_Touch_Hit(DisplayList display_list, ITouchClient child, TouchReference touch)
        {
			int id = touch.id;
            // current_hit is replaced before events are sent, so Handle_Touch_Up later targets the
            // latest client or null.
            ITouchClient last = touch.current_hit;
            touch.current_hit = child;
   
            /* Current */
            if (touch.status == TouchStatus.Down)  {
                if (child != null) {
                    touch.hit_on_touch = true;
                } else {
                    touch.hit_on_touch = false;
                }
				Handle_Event(child, new TouchEventArgs(TouchEventType.TOUCH_DOWN, id));
            }
            else if (touch.status == TouchStatus.Move)
            {
				if (last != child) {

					// This flag is never cleared, so once the hit changes the touch cannot tap.
					// Example: press on A, slide onto B and back to A, then release; A gets
					// TOUCH_UP but no TOUCH_TAP.
					touch.hit_changed = true;
					if (last != null) {
						Handle_Event(last, new TouchEventArgs(TouchEventType.TOUCH_MOVE_OUT, id));
					}
					if (child != null) {
						Handle_Event(child, new TouchEventArgs(TouchEventType.TOUCH_MOVE_OVER, id));
					}
				}
				
				if (child != null) {
					// TOUCH_MOVE is sent only when the normalised position changed since the last
					// frame.
					if (touch.HasMoved ()) {
						Handle_Event (child, new TouchEventArgs (TouchEventType.TOUCH_MOVE, id));
					}
				}
            }
        }

        private void Handle_Touch_Up(TouchReference touch)
        {
			int id = touch.id;
            // When current_hit is null, only the global handler hears the up.
            Handle_Event(touch.current_hit, new TouchEventArgs(TouchEventType.TOUCH_UP, id));
            if(touch.hit_on_touch==true && touch.hit_changed==false)
            {
                Handle_Event(touch.current_hit, new TouchEventArgs(TouchEventType.TOUCH_TAP, id));
            }
        }

        private void Handle_Event(ITouchClient child, TouchEventArgs args)
        {
            if (child != null)
                child.Dispatch_Touch_Event(args);
            if (global_touch_handler != null)
            {
                global_touch_handler(this, args);
            }
        }

        private Boolean Check_Touch(TouchReference touch)
        {
            int layers = display.Display_List_Count;

            // assigned_display_list is -1 by default, so every list is searched; a value of 0 or
            // more limits the test to that one list.
            if (touch.assigned_display_list >= 0)
            {
                if (Check_Touch_On_Layer(touch, display.Get_Display_List(touch.assigned_display_list)) == true)
                    return true;
            }
            else
            {
                // Goes from the last list to the first and stops at the first hit.
                for (int display_list = layers - 1; display_list >= 0; display_list--)
                {
                    if (Check_Touch_On_Layer(touch, display.Get_Display_List(display_list)) == true)
                        return true;
                }
            }
            return false;
        }



        private Boolean Check_Touch_On_Layer(TouchReference touch, DisplayList display_list)
        {
            return Check_Touch_On_Container(touch, display_list, display_list.main_container);
        }
			

        private Boolean Check_Touch_On_Container(TouchReference touch, DisplayList display_list, DisplayContainer container)
        {
            Camera2D camera = display_list.Camera;
            if (container != null)
            {
                // The container must implement ITouchClientContainer or the cast throws; when
                // touch_children_enabled is false, none of its children or nested containers are
                // tested.
                if (((ITouchClientContainer)container).touch_children_enabled == true)
                {
                    int count = container.Child_Count;
                    // The last child is tested first, so a later child wins over an earlier one; a
                    // child that is both client and container is tested itself before its
                    // children.
                    for (int i = count - 1; i >= 0; i--)
                    {
                        IDisplay child = container.Get_Child(i);
                        Boolean check;
                        if (child is ITouchClient == true)
                        {
                            // Uses the child's current wvp, so hits line up with the matrices last
                            // computed for that child.
                            check = Check_Touch_On_Client(touch, child as ITouchClient, child.wvp, camera);
                            if (check == true)
                            {
                                Handle_Touch_Hit(display_list, child as ITouchClient, touch);
                                return true;
                            }
                        }
                        if (child is DisplayContainer == true)
                        {
                            check = Check_Touch_On_Container(touch, display_list, child as DisplayContainer);
                            if (check == true)
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }

        private Boolean Check_Touch_On_Client(TouchReference touch, ITouchClient child, Matrix4 transform, Camera2D camera)
        {
            if (child.touch_enabled == true)
            {
                float[] touch_points = child.touch_points;

                // Only the Triangles hit type is tested; a client of any other type never hits.
                if (child.touch_type == TouchHitType.Triangles)
                {
                    Boolean check = Check_Triangles(ref touch, ref touch_points, ref transform, camera);					
                    if (check == true) return check;
                }
            }
            return false;
        }


        private Boolean Check_Triangles(ref TouchReference touch, ref float[] points, ref Matrix4 transform, Camera2D camera)
        {
            // touch_points holds x, y and z per vertex, nine floats per triangle; any floats
            // beyond a multiple of nine are ignored.
            int triangles = points.Length / 9;
            for (int i = 0; i < triangles; i++)
            {
                Vector4 vertex1 = new Vector4(points[i * 9], points[i * 9 + 1], points[i * 9 + 2], 1);
                Vector4 vertex2 = new Vector4(points[i * 9 + 3], points[i * 9 + 4], points[i * 9 + 5], 1);
                Vector4 vertex3 = new Vector4(points[i * 9 + 6], points[i * 9 + 7], points[i * 9 + 8], 1);
                vertex1 = transform * vertex1;
                vertex2 = transform * vertex2;
                vertex3 = transform * vertex3;

                // The transformed vertices and screen_coords are compared as they are, in x and y
                // only.
                Vector2 touch_position = touch.screen_coords;
                Vector2 t1 = vertex1.Xy;
                Vector2 t2 = vertex2.Xy;
                Vector2 t3 = vertex3.Xy;

                Boolean _check = JMath.Barycentric(ref t1, ref t2, ref t3, ref touch_position);
                if (_check == true)
                    return true;
            }
            return false;
        }

        private void Touch_To_Screen(TouchData touch_data,out float px, out float py)
        {
            // Maps normalised -0.5..0.5 to pixels: X of -0.5 gives 0, and X of 0 gives half of
            // Definitions.Width.
            px = (touch_data.X+0.5f) * (Definitions.Width);
            py = (touch_data.Y+0.5f) * (Definitions.Height);
        }

        // Modified touch to viewport coords
        private TouchData Modify_Touch_To_Viewport(TouchData t)
        {
            float width = Definitions.Actual_Width;
            float height = Definitions.Actual_Height;
            // Example: with Actual_Width 1000, Viewport_X 100 and Viewport_Width 800, a raw X of
            // -0.4 becomes (0.1 - 0.1) / 0.8 - 0.5 = -0.5, the viewport's left edge, and a raw 0
            // becomes (0.5 - 0.1) / 0.8 - 0.5 = 0. Touches outside the viewport fall beyond
            // -0.5..0.5.
            float v_x = (Definitions.Viewport_X / width);
            float v_y = (Definitions.Viewport_Y / height);
            float v_w = Definitions.Viewport_Width / width;
            float v_h = Definitions.Viewport_Height / height;
            t.X = t.X + 0.5f;
            t.Y = t.Y + 0.5f;
            t.X = (t.X - v_x) / v_w;
            t.Y = (t.Y - v_y) / v_h;
            t.X = t.X - 0.5f;
            t.Y = t.Y - 0.5f;
            return t;
        }

    }

    /// <summary>
    /// Holds the state of one held touch, created by TouchManager.Update and dropped when the touch
    /// ends. Positions come in pairs: currentX and currentY are normalised to -0.5..0.5 across the
    /// viewport, current_screen_x and current_screen_y are in pixels, and the previous fields hold
    /// last frame's values.
    /// </summary>
    public class TouchReference
    {
        public int id;
        public int data_id;
        /// <summary>
        /// -1 means no list is assigned, so every display list is hit-tested.
        /// </summary>
        public int assigned_display_list;
        public float currentX, currentY;
        public float previousX, previousY;
        public float current_screen_x, current_screen_y;
        public float previous_screen_x, previous_screen_y;
        public Boolean to_remove = false;
        public Boolean ingore = false;
        public long down_time;
        public TouchStatus status;
        /// <summary>
        /// The client under the touch at the last hit test, or null; it receives TOUCH_UP and
        /// TOUCH_TAP.
        /// </summary>
        public ITouchClient current_hit;

        /// <summary>
        /// Together these two flags decide TOUCH_TAP, which fires only when the press began on a
        /// client and the hit never changed.
        /// </summary>
        public Boolean hit_on_touch;
        public Boolean hit_changed;
        Vector2 screen_out;

        public TouchReference()
        {
            assigned_display_list = -1;
            screen_out = new Vector2();
        }

        public Vector2 screen_coords { 
            get {
                // Scales to -1..1 and flips y: currentX 0.25 and currentY -0.5 give (0.5, 1). The
                // same field is rewritten on every read.
                screen_out.X = currentX * 2;
                screen_out.Y = currentY * -2;
                return screen_out;

            }
        }

        public Boolean HasMoved()
        {
            // Compares the normalised positions, not pixel positions.
            return (currentX != previousX) || (currentY != previousY);
        }
    }
}

/*
 * Event data for one touch: the kind of touch event and the id of the touch that raised it.
 */
using System;

namespace Surge
{
    public class TouchEventArgs : EventArgs
    {

        public TouchEventType touch_type;
        public int touch_id;

        public TouchEventArgs(TouchEventType type, int id)
        {
            touch_type = type;
            touch_id = id;
        }



    }
}

/*
 * Carries two callbacks from a DisplayManager to its display lists, so a list can report added or
 * removed children without holding the manager. Each method calls its callback and returns its
 * bool result.
 */
using System;

namespace Surge
{
    public class DisplayManagerDelegate
    {
        private DisplayManager manager;
        private Func<IDisplay, bool> child_added;
        private Func<IDisplay, bool> child_removed;

        public DisplayManagerDelegate(DisplayManager display_manager, Func<IDisplay,bool> added, Func<IDisplay,bool> removed)
        {
            manager = display_manager;
            child_added = added;
            child_removed = removed;
        }

        public bool Child_Added(IDisplay child)
        {
            return child_added(child);
        }

        public bool Child_Removed(IDisplay child)
        {
            return child_removed(child);
        }


    }
}

/*
 * Base class for one menu page. Init stores the id, creates a container holding an invisible,
 * touch-enabled quad sized Definitions.Width by Definitions.Height, and then calls Build so
 * subclasses can add their content. container stays null until Init has run. Subclasses notify
 * listeners through Dispatch.
 */
using System;

namespace Surge
{
	public class MenuScreen
	{
		public event EventHandler<MenuScreenEventArgs> menu_event_handler;

		public int id{get;private set;}
		public DisplayContainer container{get;private set;}

		public bool See_Through;
		
		private QuadSimple touch_block;
		
		public MenuScreen ()
		{
		}
		
		public void Init(int menu_id)
		{
			id = menu_id;
			container = new DisplayContainer();
			
			touch_block = new QuadSimple();
			touch_block.AlignH = QuadAlign.Min;
			touch_block.AlignV = QuadAlign.Max;
			touch_block.SetWidth(Definitions.Width);
			touch_block.SetHeight(Definitions.Height);
			touch_block.Visible = false;
			touch_block.touch_enabled = true;
			
			See_Through = false;
			
			container.Add_Child(touch_block);
			
			Build();
		}
		
		protected virtual void Build()
		{
		}
		public virtual void Update()
		{
		}
		public virtual void Added(object data = null)
		{
		}
		public virtual void Removed()
		{
		}
		
		/// <summary>
		/// When no handler is subscribed, the event is dropped silently.
		/// </summary>
		protected void Dispatch(MenuScreenEventArgs args)
		{
			if(menu_event_handler != null)
	        {
	            menu_event_handler(this, args);
	        }
		}
	}
	
	public class MenuScreenEventArgs : EventArgs
    {
        public object type, page, data;
        public MenuScreenEventArgs(object event_type, object event_page = null, object event_data = null)
        {            
            type = event_type;
            page = event_page;
            data = event_data;
        }
    }
}

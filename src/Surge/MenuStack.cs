/*
 * Keeps menu screens registered by integer id and shows them as a stack, where only the top screen
 * gets Update. Init must run first to create the back and menu containers under the display's main
 * container. Pushing adds a screen's container, subscribes to its events and sets the screens
 * below to the top's See_Through, and popping undoes this. Screens navigate by raising events that
 * Handle_Menu_Event maps to show, push or pop. New_Menu is a subclass hook run after each change.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Surge
{
	public class MenuStack
	{
		private DisplayList display;
		private DisplayContainer container;
		protected DisplayContainer back_container;
		protected DisplayContainer menu_container;
		
		private Dictionary<int, MenuScreen> menus;
		protected Stack<MenuScreen> display_stack;
		
		public MenuStack ()
		{
		}
		
		public virtual void Init(DisplayList display_list) {
			display = display_list;
			
			container = display.main_container;
			
			back_container = new DisplayContainer();
			container.Add_Child(back_container);
			menu_container = new DisplayContainer();
			container.Add_Child(menu_container);
			
			menus = new Dictionary<int, MenuScreen>();
			display_stack = new Stack<MenuScreen>();
		}
		
		public virtual void Update() {
			if(display_stack.Count > 0) {
				display_stack.Peek().Update();
			}
		}
		
		/// <summary>
		/// Re-registering an id replaces the earlier screen, and Init tells the screen its id.
		/// </summary>
		public void Register_Menu(int id, MenuScreen menu) {
			if(menus.ContainsKey(id)) {
				Unregister_Menu(id);
			}
			menus[ id] = menu;
			menu.Init(id);
		}
		
		public void Unregister_Menu(int id) {
			menus.Remove(id);
		}
		
		public void Show_Menu(int id, object data = null) {
			Clear_Stack();
			Push_Menu(id, data);
		}
		
		/// <summary>
		/// An unregistered id throws. A screen already on the stack is left alone, so Added is not
		/// called again and data is dropped.
		/// </summary>
		public void Push_Menu(int id, object data = null) {
			MenuScreen screen = menus[id];
			if(!display_stack.Contains(screen)) {
				display_stack.Push(screen);
				menu_container.Add_Child(screen.container);
				screen.container.Visible = true;
				screen.menu_event_handler += Handle_Menu_Event;
				Set_Under_Top_Visible(screen.See_Through);
				screen.Added(data);
				New_Menu();
			}
		}
		
		public virtual void Pop_Menu() {
			if(display_stack.Count > 0) {
				Console.WriteLine(String.Format("POP {0}", display_stack.Count- 1));
				MenuScreen screen = display_stack.Pop();
				screen.Removed();
				screen.menu_event_handler -= Handle_Menu_Event;
				menu_container.Remove_Child(screen.container);
				if(display_stack.Count > 0) {
					// The new top is made visible again and the menus under it take its
					// See_Through, as when it was pushed.
					display_stack.Peek().container.Visible = true;
					Set_Under_Top_Visible(display_stack.Peek().See_Through);
				}
				New_Menu();
			}
		}
		
		protected virtual void New_Menu() {}
		
		/// <summary>
		/// Pops once per entry, so New_Menu runs for every popped screen as well as after the
		/// following push in Show_Menu.
		/// </summary>
		public void Clear_Stack() {
			if(display_stack.Count > 0) {
				for(int i = display_stack.Count - 1; i >= 0; --i) {
					Pop_Menu();
				}
			}
		}
		
		protected void Set_Under_Top_Visible(bool val) {
			// Stack enumeration starts at the top, so the first MoveNext lands on the top and the
			// loop sets only the Count - 1 screens below it.
			Stack<MenuScreen>.Enumerator iter = display_stack.GetEnumerator();
			iter.MoveNext();
			for(int i = 0; i < display_stack.Count - 1; ++i) {
				iter.MoveNext();
				Console.WriteLine(iter.Current);
				iter.Current.container.Visible = val;
			}
		}
		
		protected virtual void Handle_Menu_Event(object sender, MenuScreenEventArgs args) {
			if(args.type is MenuEventArgs) {
				MenuEventArgs m_args = (MenuEventArgs) args.type;
				if(m_args == MenuEventArgs.SHOW_MENU) {
					Show_Menu((int) args.page, args.data);
				} else if(m_args == MenuEventArgs.SHOW_MENUS) {
					// Example pages {2, 5, 7}: 2 is shown with no data, 5 is pushed with none, and
					// only 7, the last, receives args.data.
					int[] pages = args.page as int[];
					Show_Menu(pages[0], null);
					for(int i = 1; i < pages.Length; ++i) {
						if(i == pages.Length -1)
							Push_Menu(pages[i], args.data);
						else
							Push_Menu(pages[i], null);
					}
				} else if(m_args == MenuEventArgs.PUSH_MENU) {
					Push_Menu((int) args.page, args.data);
				} else if(m_args == MenuEventArgs.POP_MENU) {
					Pop_Menu();
				}
			}
		}
	}
}

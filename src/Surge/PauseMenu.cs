/*
 * Builds a popup pause screen on the shared menu base. It removes the title's backing quad, moves
 * the title down and stacks three buttons. A tap runs the base handler first, then either resumes
 * the game through a menu event or pushes the paused restart or paused main-menu screen.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Imaging;

namespace Surge
{
	public class PauseMenu : SurgeMenuScreen
	{
		MenuButton resume_button;
		MenuButton restart_button;
		MenuButton main_menu_button;

		public PauseMenu()
		{
		}
		
		protected override void Build ()
		{
			base.Build ();

			Show_Popup = true;
			container.Remove_Child(title_quad);
			title_field.PositionY = Definitions.Height * 0.25f;
			title_field.Set_String("#PAUSED#");
			title_field.font_id = 4;
			
			resume_button = Create_Button("#RESUME#", 0.42f, 1.0f);
			restart_button = Create_Button("#RESTART#", 0.555f, 1.0f);
			main_menu_button = Create_Button("#MAIN_MENU#", 0.69f, 1.0f);
		}

		protected override void Handle_Button_Tap (object sender, TouchEventArgs args)
		{
			base.Handle_Button_Tap(sender, args);
			if (sender == resume_button)
			{
				Dispatch_Menu_Event(SurgeMenuEventArgs.RESUME_GAME);
			}
			else if (sender == restart_button)
			{
				Push_Screen(SurgeMenus.MENU_PAUSED_RESTART);
			}
			else if (sender == main_menu_button)
			{
				Push_Screen(SurgeMenus.MENU_PAUSED_MAIN);
			}
		}
	}
}

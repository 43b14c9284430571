/*
 * Names four menu event kinds, which are passed around as plain enum values.
 */
namespace Surge
{
	public enum MenuEventArgs
	{
		SHOW_MENU,
		SHOW_MENUS,
		PUSH_MENU,
		POP_MENU
	}
}

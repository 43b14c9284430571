/*
 * Shows one toggle button per available language and stores the tapped one as the elected
 * language. Buttons are added in the order of the language list, so a button's index in buttons is
 * also its language index. Update_Toggle then marks only the button whose language matches the
 * elected one.
 */
using System;
using System.Collections.Generic;

using Sce.PlayStation.Core;

namespace Surge
{
public class LanguageMenu : SurgeMenuScreen
{
	List<MenuButton> buttons;
	
	public LanguageMenu()
	{
	}
	
	protected override void Build()
	{
		base.Build();
		
		// init buttons
		button_pos = (int)(Definitions.Height * 0.25f);
		
		back_button.container.Visible = true;
		
		int language_count = LocalisationManager.Instance.languages.Length;
		
		Set_Title ("#LANGUAGE#");

		buttons = new List<MenuButton>(language_count);
		for (int i = 0; i < language_count; i++) {
			buttons.Add ( Add_Button( LocalisationManager.Instance.Get_Menu_Name(i), 1f ));
		}
	}

	public override void Added (object data = null)
	{
		base.Added (null);
		
		Update_Toggle();
	}
	
	protected override void Handle_Button_Tap(object sender, TouchEventArgs args)
	{
		base.Handle_Button_Tap (sender, args);
		
		if (sender is MenuButton) {
			// Buttons outside the list, such as back, give -1 and change nothing; a valid tap also
			// flags the settings for saving.
			int index = buttons.IndexOf((MenuButton)sender);
			if (index >= 0) {
				LocalisationManager.Instance.elected_language = LocalisationManager.Instance.languages[index];
				SaveManager.save_dirty = true;
			}
		}
		
		Update_Toggle();
	}
	
	protected void Update_Toggle()
	{
		int language_count = LocalisationManager.Instance.languages.Length;
		string elected = LocalisationManager.Instance.elected_language;
		
		for (int i = 0; i < language_count; i++) {
			if (LocalisationManager.Instance.languages[i] == elected) buttons[i].Toggled = true;
			else buttons[i].Toggled = false;
		}
	}
}
}


/*
 * Shows a popup that asks whether to leave for the main menu. Build removes title_quad, puts a
 * question title and a message line under it and adds yes and no buttons. Handle_Button_Tap either
 * dispatches the MAIN_MENU menu event or pops this screen.
 */
namespace Surge
{
    public class MainMenuConfirmMenu : SurgeMenuScreen
    {
        #region Properties

        private FontPlotter message_field;
        private MenuButton yes_button;
        private MenuButton no_button;

        #endregion

        #region Constructors

        public MainMenuConfirmMenu()
        { }

        #endregion

        #region Methods

        protected override void Build()
        {
            base.Build();

            Show_Popup = true;

            container.Remove_Child(title_quad);

            message_field = new FontPlotter();
            message_field.align = QuadAlign.None;
            message_field.PositionX = Definitions.Width * 0.5f;
            message_field.font_id = 0;

            title_field.PositionY = Definitions.Height * 0.25f;
            title_field.Set_String("#MAIN_MENU_Q#");
            title_field.font_id = 4;

            // The title's text and font are set before this line, so Get_Height uses them, and the
            // message sits 8 units below the title.
            message_field.PositionY = title_field.PositionY + title_field.Get_Height() + 8.0f;
            message_field.Set_String("#ALL_PROGRESS_WILL_BE_LOST#");

            container.Add_Child(message_field);

            yes_button = Create_Button("#YES#", 0.545f, 1.0f);
            no_button = Create_Button("#NO#", 0.69f, 1.0f);
        }

        protected override void Handle_Button_Tap(object sender, TouchEventArgs args)
        {
            // The base handler is not called here, so only the yes and no buttons have any effect.
            if (sender == yes_button) Dispatch_Menu_Event(SurgeMenuEventArgs.MAIN_MENU);
            else if (sender == no_button) Pop_Screen();
        }

        #endregion
    }
}

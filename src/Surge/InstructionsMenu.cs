
/*
 * Shows a menu of three buttons, each opening a different instructions screen through Push_Screen,
 * plus a wrapped text line near the bottom that shows a random tip. Build lays out the buttons and
 * the tip field once, Added sets new tip text each time the screen is shown, and Handle_Button_Tap
 * routes taps after the base handler has run.
 */
namespace Surge
{
    public class InstructionsMenu : SurgeMenuScreen
    {
        #region Properties

        private MenuButton overview_button;
        private MenuButton controls_button;
        private MenuButton blocks_button;

        private FontPlotter tip_field;

        #endregion

        #region Constructors

        public InstructionsMenu()
        { }

        #endregion

        #region Methods

        protected override void Build()
        {
            base.Build();

            back_button.container.Visible = true;

            Set_Title("#INSTRUCTIONS#");

            // These are set before the three Add_Button calls so that the calls can use them. Both
            // are fractions of screen height, truncated by the casts: at a height of 544,
            // button_pos is (int)163.2 = 163 and button_spacing is (int)10.88 = 10.
            button_pos = (int)(Definitions.Height * 0.3f);
            button_spacing = (int)(Definitions.Height * 0.02f);
            overview_button = Add_Button("#INS_TITLE_OVERVIEW#");
            controls_button = Add_Button("#INS_TITLE_CONTROLS#");
            blocks_button = Add_Button("#INS_TITLE_BLOCKS#");

            // The tip text is centred at 83% of screen height and wraps at 90% of screen width.
            // Its string is set only in Added.
            tip_field = new FontPlotter();
            tip_field.PositionX = Definitions.Width * 0.5f;
            tip_field.PositionY = Definitions.Height * 0.83f;
            tip_field.align = QuadAlign.None;
            tip_field.font_id = 5;
            tip_field.Set_Multiline(true);
            tip_field.Set_Width(Definitions.Width * 0.9f);

            container.Add_Child(tip_field);
        }

        protected override void Handle_Button_Tap(object sender, TouchEventArgs args)
        {
            base.Handle_Button_Tap(sender, args);

            // Senders are compared by reference with the three buttons, so a tap from any other
            // button does nothing beyond the base handler.
            if (sender == overview_button) Push_Screen(SurgeMenus.MENU_INSTRUCTIONS_OVERVIEW);
            else if (sender == controls_button) Push_Screen(SurgeMenus.MENU_INSTRUCTIONS_CONTROLS);
            else if (sender == blocks_button) Push_Screen(SurgeMenus.MENU_INSTRUCTIONS_BLOCKS);
        }

        public override void Added(object data)
        {
            base.Added(data);

            // This picks a new tip each time the screen is added, not once at build time. If
            // JMath.RandomI(6) returns 0..5, tip_number is 1..6, so the tip string keys must cover that
            // whole range.
            int tip_number = 1 + JMath.RandomI(6);
            tip_field.Set_String("#TIP_TITLE# #TIP_BODY_" + tip_number + "#");
        }

        #endregion
    }
}


/*
 * Builds one reusable popup panel: a background quad, a title and a message inside one container.
 * Init must run first because it creates all the fields the other methods use. Show_Info switches
 * the background frame and layout between the trophy and high-score styles and then sets the
 * message. Set_Alpha fades the background and message together.
 */
namespace Surge
{
    public class PopupDisplay
    {
        #region Properties

        public DisplayContainer container;

        private QuadTexture back;

        private FontPlotter title_field;
        private FontPlotter message_field;

        #endregion

        #region Constructors

        public PopupDisplay()
        {
        }

        #endregion

        #region Methods

        public void Init()
        {
            container = new DisplayContainer();

            back = new QuadTexture();
            back.Texture = TextureDefinitions.ID_POPUP;

            // The text starts left of the container's origin by a tenth of the screen width, for
            // example -96 on a screen 960 wide.
            float x = Definitions.Width * -0.1f;
            title_field = new FontPlotter();
            title_field.PositionX = x;
            title_field.font_id = 5;

            message_field = new FontPlotter();
            message_field.PositionX = x;
            message_field.alignV = QuadAlign.None;
            message_field.font_id = 5;

            container.Add_Child(back);
            container.Add_Child(title_field);
            container.Add_Child(message_field);
        }

        public void Set_Alpha(float value)
        {
            // Only the alpha channel, index 3, of the message and background changes. The title's
            // alpha is left as it is.
            message_field.colour[3] = back.colour[3] = value;
        }

        public void Show_Info(PopupInfo info)
        {
            Set_Alpha(1.0f);

            // Any other popup type only gets its message set, and keeps the frame and layout left
            // by the previous popup.
            if (info.type == PopupType.POPUP_TROPHY)
            {
                back.frame = 0;
                title_field.Visible = true;
                title_field.Set_String("#TROPHY_AWARDED#");
                title_field.PositionY = -37.0f;
                message_field.PositionY = 20.0f;
                title_field.ScaleX = title_field.ScaleY = 0.8f;
            }
            else if(info.type == PopupType.POPUP_HIGHSCORE)
            {
                back.frame = 1;
                title_field.Visible = false;
                message_field.PositionY = 10.0f;
            }

            message_field.Set_String(info.message);
        }

        #endregion
    }
}

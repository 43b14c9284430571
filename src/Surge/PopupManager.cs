/*
 * Manages the single popup through static state. Init takes the container that holds popups and
 * builds the one PopupDisplay, and it must run before Update or Show_Popup. Show_Popup adds the
 * display, plays a sound for high scores and starts the display_time countdown. Update subtracts
 * Time.Delta from the countdown, fades the display over the last POPUP_FADE_TIME seconds and
 * removes it once the countdown reaches zero.
 */
using System;
using Sce.PlayStation.Core;


namespace Surge
{
    public class PopupManager
    {
        #region Properties

        private static DisplayContainer main_container;

        private static PopupDisplay display;

        private static float display_time;

        #endregion

        #region Constructors

        public PopupManager()
        {
        }

        #endregion

        #region Methods

        public static void Init(DisplayContainer container)
        {
            main_container = container;
            // Touch is turned off for the children of the popup container.
            main_container.touch_children_enabled = false;

            display = new PopupDisplay();
            display.Init();
            display.container.PositionX = Definitions.Width * 0.5f;
            display.container.PositionY = Definitions.Height - 100;
        }

        public static void Update()
        {
            if (display.container.Visible)
            {
                display_time -= Time.Delta;
                if (display_time < GameDefinitions.POPUP_FADE_TIME)
                {
                    // display_time is mapped from the range 0 to POPUP_FADE_TIME onto alpha 0 to
                    // 1. With a fade time of 0.5 and 0.25 left, alpha is 0.5.
                    float alpha = JMath.Map(display_time, 0.0f, GameDefinitions.POPUP_FADE_TIME, 0.0f, 1.0f);
                    display.Set_Alpha(alpha);
                }

                if (display_time <= 0.0f)
                {
                    display.container.Visible = false;
                    main_container.Remove_Child(display.container);
                }
            }
        }

        public static void Show_Popup(PopupInfo info)
        {
            Console.WriteLine("show popup, {0} : {1}", info.type, info.message);
            
            if(info.type == PopupType.POPUP_HIGHSCORE)
            {
                SoundManager.Play_Sound(SoundDefinitions.ID_NEW_BEST);
            }

            main_container.Add_Child(display.container);
            display.Show_Info(info);
            display.container.Visible = true;
            // Calling this again while a popup is visible restarts the full countdown, and
            // Show_Info resets alpha to 1.
            display_time = GameDefinitions.POPUP_MESSAGE_DISPLAY_TIME;
        }

        #endregion
    }
}

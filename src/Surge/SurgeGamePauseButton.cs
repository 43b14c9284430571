namespace Surge {
	/// <summary>
	/// The in-game pause button.
	/// </summary>
	public class SurgeGamePauseButton : MenuButton {
		public SurgeGamePauseButton() {
			back.Render_Flags = RenderControl.RENDER_FLAG_SCREEN;
		}

		/// <summary>
		/// use a larger quad as hit area
		/// </summary>
		public void Set_Larger_Hit(Quad big) {
			big.touch_enabled = true;
			big.touch_handler += Handle_Touch;
		}
	}
}

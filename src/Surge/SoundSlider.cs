/*
 * Drives a horizontal slider whose handle maps a value from 0 to 1 onto x positions -275 to 275 in
 * its container. A touch-down on the handle starts a drag and subscribes to the global touch
 * handler, so that touch is followed even off the handle until it lifts. Stop_Drag unsubscribes
 * and flags the settings for saving. The slider only holds the value and applies it nowhere
 * itself.
 */
using Sce.PlayStation.Core;

namespace Surge
{
public class SoundSlider
{
	private DisplayContainer container;
	
	private QuadTexture slide_back;
	private QuadTexture slide_handle;
	
	private float left_x;
	private float right_x;
	
	private bool dragging = false;
	/// <summary>
	/// The one touch the drag follows; -1 while idle.
	/// </summary>
	private int drag_id = -1;
	/// <summary>
	/// The handle's x minus the finger's x when the drag starts. It is added back while dragging,
	/// so the handle keeps its grab point instead of jumping under the finger.
	/// </summary>
	private float drag_off;
	
	private float slider_value;

	public SoundSlider()
	{
	}
	
	public void Init(DisplayContainer slider_container)
	{
		container = slider_container;

		slide_back = new QuadTexture();
		slide_back.Texture = TextureDefinitions.ID_MENU_SLIDER_BACK;
		slide_back.touch_enabled = false;
		
		slide_handle = new QuadTexture();
		slide_handle.Texture = TextureDefinitions.ID_MENU_SLIDER_HANDLE;
		slide_handle.touch_handler += Slide_Handle_Touch;
		slide_handle.touch_enabled = true;
		
		slide_handle.PositionY = -5;
		
		slide_back.Render_Flags |= (uint)TouchFlags.NO_TOUCH;
		slide_handle.Render_Flags |= (uint)TouchFlags.NO_TOUCH;
		
		right_x = 275;
		
		left_x = -right_x;
		
		container.Add_Child(slide_back);
		container.Add_Child(slide_handle);
	}
	
	public float Value
	{
		get {
			return slider_value;
		}
		set {
			slider_value = value;
			// Not clamped: 0.5 puts the handle at 0 and 0.25 at -137.5, while values outside 0 to
			// 1 place it beyond the track ends.
			slide_handle.PositionX = JMath.Map(value, 0, 1, left_x, right_x);
		}
	}
	
	public bool is_dragging
	{
		get {
			return dragging;
		}
	}
		
	private void Slide_Handle_Touch(object sender, TouchEventArgs args)
	{
		if (args.touch_type == TouchEventType.TOUCH_DOWN) {
			Start_Drag(args.touch_id);
		}
	}
	

	private void Handle_Drag_Global_Touch(object sender, TouchEventArgs args)
	{
		if (args.touch_id == drag_id && dragging) {
			if (args.touch_type == TouchEventType.TOUCH_UP) {
				// stop tapping
				Stop_Drag();
			} else if (args.touch_type == TouchEventType.TOUCH_MOVE) {
				// update tapping position
				Update_Drag_Value();
			}
		}
	}
	
	private void Update_Drag_Value()
	{
		Vector2 touch_pos = container.Get_Touch_Position_Local(drag_id);
		
		// Clamped to the track before mapping back. A finger at local x 200 with an offset of
		// -62.5 gives x 137.5 and a value of 0.75.
		float handle_x = JMath.Clamp(drag_off + touch_pos.X, left_x, right_x);
		slide_handle.PositionX = handle_x;
		
		slider_value = JMath.Map(handle_x, left_x, right_x, 0, 1);
	}
	
	private void Start_Drag(int touch_id)
	{
		// A second touch-down during a drag is ignored, so only one touch moves the handle.
		if (!dragging) {
			dragging = true;
			drag_id = touch_id;
			
			Vector2 touch_pos = container.Get_Touch_Position_Local(drag_id);
			
			drag_off = slide_handle.PositionX - touch_pos.X;
			
			TouchManager.Instance.global_touch_handler += Handle_Drag_Global_Touch;
			
			slide_handle.frame = 1;
		}
	}
	
	private void Stop_Drag()
	{
		TouchManager.Instance.global_touch_handler -= Handle_Drag_Global_Touch;
		dragging = false;
		drag_id = -1;
		
		slide_handle.frame = 0;
		
		SaveManager.save_dirty = true;
	}
}
}

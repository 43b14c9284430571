namespace Surge
{
	/// <summary>
	/// Render_Flags bits beside RenderControl's screen (1) and off-screen (2) pass bits.
	/// </summary>
	public enum RenderFlags : uint
	{
		PER_VERTEX_COLOUR_DISABLED = 0x4
	}

	/// <summary>
	/// Render_Flags bit marking a display that takes no ordinary touches.
	/// </summary>
	public enum TouchFlags : uint
	{
		NO_TOUCH = 0x8
	}
}

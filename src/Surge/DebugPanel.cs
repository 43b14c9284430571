/*
 * Shows a frames-per-second readout averaged over the last ten frame deltas. Init creates the text
 * fields and attaches the fps field to the given list's main container. Update, called once per
 * frame, writes Time.Delta into a ring buffer, sums the buffer, and rewrites the text.
 */
using Sce.PlayStation.Core;

namespace Surge
{
	public class DebugPanel
	{
		public const int FPS_FRAMES_AVERAGE = 10;

		private DisplayList display;

		private float[] fps_vals;

		private int fps_val_index;

		private float fps_val = 0f;

		private float fps_target = 0f;
		
		FontPlotter fps_field;
		FontPlotter mem_field;

		public DebugPanel()
		{
		}

		public void Init(DisplayList display_list)
		{
			display = display_list;

			fps_vals = new float[FPS_FRAMES_AVERAGE];

			fps_val_index = 0;
			
			
			fps_field = new FontPlotter();
			fps_field.font_id = 2;
			fps_field.Set_String("fps : 60");
			fps_field.ScaleY = fps_field.ScaleX = Definitions.Scale;
			
			mem_field = new FontPlotter();
			mem_field.font_id = 2;
			mem_field.PositionY = fps_field.Get_Height();
			mem_field.Set_String("mem : 60");
			mem_field.ScaleY = mem_field.ScaleX = Definitions.Scale;
			
			display_list.main_container.Add_Child(fps_field);
		}
		
		public void Update()
		{
			float total = 0f;
			
			// The index wraps at FPS_FRAMES_AVERAGE, so the newest delta overwrites the oldest.
			fps_vals[fps_val_index++] = Time.Delta;
			if (fps_val_index >= FPS_FRAMES_AVERAGE) fps_val_index = 0;
			
			for (int i=0;i<FPS_FRAMES_AVERAGE;i++)
			{
				total += fps_vals[i];
			}
			
			// Frame count over summed seconds: ten deltas of 0.02 sum to 0.2, giving 50. Until the
			// buffer fills, its zero slots shrink the total, so the value reads high.
			fps_target = FMath.Floor(FPS_FRAMES_AVERAGE / total) ;
			
			fps_val += (fps_target - fps_val) * 1f;
			
			string fps_output_string = string.Format("fps : {0}", fps_val.ToString("0"));
			
			fps_field.Set_String(fps_output_string);
		}
	}
}

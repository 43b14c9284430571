using Sce.PlayStation.Core.Graphics;

namespace Surge
{
	public class Definitions
	{
		/// <summary>
		/// File names are appended directly to these paths, so the trailing slash is required.
		/// </summary>
		public const string SHADER_LOCATION  = "/Application/shaders/";
        public const string ASSET_LOCATION   = "/Application/assets/";
        public const string TEXTURE_LOCATION = "/Application/assets/textures/";
        public const int MAX_TOUCHES = 6;
        /// <summary>
        /// Each flag is a distinct bit so flags can be ORed into Time.perf_mask, e.g. 1 | 4 = 5
        /// enables RENDER and OFF_RENDER.
        /// </summary>
        public const int PERF_FLAG_RENDER = 1;
        public const int PERF_FLAG_UPDATE = 2;
        public const int PERF_FLAG_OFF_RENDER = 4;
        public const int PERF_FLAG_UPDATE_OVERVIEW = 8;
        public const int PERF_FLAG_RENDER_OVERVIEW = 16;
        public const int PERF_FLAG_RENDER_DETAIL = 32;
        /// <summary>
        /// These static screen values stay zero until something assigns them.
        /// </summary>
        public static int Width;
        public static int Height;
        /// <summary>
        /// the ratio of the window back buffer (the simulators front buffer is *1.5 of the natively supported ratio) */
        /// </summary>
        public static float Ratio;
        public static float Scale;
        /// <summary>
        /// The actual size of the backbuffer. This represents the unstretched backbuffer frame.
        /// </summary>
        public static int Actual_Width;
        public static int Actual_Height;
        public static int Viewport_X;
        public static int Viewport_Y;
        public static int Viewport_Width;
        public static int Viewport_Height;
        public Definitions() {
        }
	}
}

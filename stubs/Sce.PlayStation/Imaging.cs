// Stand-in of the device runtime (Sce.PlayStation.Core.Imaging): metrics come from the font size; nothing is rasterised.
namespace Sce.PlayStation.Core.Imaging
{
	public enum FontAlias { System }
	public enum FontStyle { Regular }
	public enum ImageMode { Rgba }

	public struct FontMetrics
	{
		public int Height;
	}

	public class Font
	{
		readonly int size;

		public Font(FontAlias alias, int size, FontStyle style) { this.size = size; }
		public Font(string filename, int size, FontStyle style) { this.size = size; }

		public FontMetrics Metrics { get { return new FontMetrics { Height = size }; } }

		/// <summary>Every character is half the font size wide, rounded up over the whole run.</summary>
		public int GetTextWidth(string text, int offset, int len) { return (len * size + 1) / 2; }
	}

	public struct ImageColor
	{
		public ImageColor(int r, int g, int b, int a) { }
	}

	public struct ImagePosition
	{
		public ImagePosition(int x, int y) { }
	}

	public struct ImageSize
	{
		internal int width, height;

		public ImageSize(int width, int height) { this.width = width; this.height = height; }
	}

	public class Image
	{
		readonly ImageSize size;

		public Image(ImageMode mode, ImageSize size, ImageColor color) { this.size = size; }

		public void DrawText(string text, ImageColor color, Font font, ImagePosition position) { }
		public byte[] ToBuffer() { return new byte[size.width * size.height * 4]; }
		public void Dispose() { }
	}
}

// Stand-in of the device runtime (Sce.PlayStation.Core.Graphics): draws nothing; the screen is 960x544.
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace Sce.PlayStation.Core.Graphics
{
	public enum BlendFuncFactor { SrcAlpha, OneMinusSrcAlpha }
	public enum BlendFuncMode { Add }
	public enum DrawMode { Triangles, TriangleFan, LineStrip }
	public enum EnableMode { Blend, DepthTest }
	public enum PixelBufferOption { Renderable }
	public enum PixelFormat { Rgba, Depth16 }
	public enum TextureWrapMode { ClampToEdge, Repeat }
	public enum VertexFormat { Float, Float2, Float3, Float4 }

	public class GraphicsContext
	{
		readonly FrameBuffer screen = new FrameBuffer(960, 544);
		readonly Stopwatch clock = Stopwatch.StartNew();
		TimeSpan last_swap;
		ShaderProgram program;

		public FrameBuffer Screen { get { return screen; } }
		public FrameBuffer GetFrameBuffer() { return screen; }
		public ShaderProgram GetShaderProgram() { return program; }
		public void SetShaderProgram(ShaderProgram program) { this.program = program; }

		public void SwapBuffers()
		{
			TimeSpan wait = last_swap + TimeSpan.FromSeconds(1.0 / 60) - clock.Elapsed;
			if (wait > TimeSpan.Zero)
				Thread.Sleep(wait);
			last_swap = clock.Elapsed;
		}

		public void Clear() { }
		public void DrawArrays(DrawMode mode, int first, int count, int repeat = 1) { }
		public void Enable(EnableMode mode, bool status = true) { }
		public void SetBlendFunc(BlendFuncMode mode, BlendFuncFactor srcFactor, BlendFuncFactor dstFactor) { }
		public void SetClearColor(float r, float g, float b, float a) { }
		public void SetFrameBuffer(FrameBuffer buffer) { }
		public void SetLineWidth(float width) { }
		public void SetTexture(int index, Texture texture) { }
		public void SetVertexBuffer(int index, VertexBuffer buffer) { }
		public void SetViewport(int x, int y, int w, int h) { }
	}

	public class FrameBuffer
	{
		int width, height;

		public FrameBuffer() { }
		internal FrameBuffer(int width, int height) { this.width = width; this.height = height; }

		public int Width { get { return width; } }
		public int Height { get { return height; } }
		public float AspectRatio { get { return (float)width / height; } }

		public void SetColorTarget(Texture2D texture, int level) { width = texture.Width; height = texture.Height; }
		public void SetDepthTarget(DepthBuffer buffer) { }
	}

	public class DepthBuffer
	{
		public DepthBuffer(int width, int height, PixelFormat format) { }
	}

	public abstract class PixelBuffer
	{
		protected int width, height;

		public int Width { get { return width; } }
		public int Height { get { return height; } }
		public void Dispose() { }
	}

	public abstract class Texture : PixelBuffer
	{
		public void SetWrap(TextureWrapMode mode) { }
	}

	/// <summary>A PNG's width and height come from its header (IHDR, bytes 16-23, big-endian); no pixels are decoded.</summary>
	public class Texture2D : Texture
	{
		public Texture2D(string filename, bool mipmap)
		{
			byte[] header = new byte[24];
			using (FileStream fs = File.OpenRead(filename))
				fs.ReadExactly(header, 0, header.Length);
			Read_Size(header);
		}

		public Texture2D(byte[] fileImage, bool mipmap) { Read_Size(fileImage); }

		public Texture2D(int width, int height, bool mipmap, PixelFormat format) { this.width = width; this.height = height; }

		public Texture2D(int width, int height, bool mipmap, PixelFormat format, PixelBufferOption option) : this(width, height, mipmap, format) { }

		public void SetPixels(int level, byte[] pixels) { }

		void Read_Size(byte[] png)
		{
			width = System.Buffers.Binary.BinaryPrimitives.ReadInt32BigEndian(png.AsSpan(16, 4));
			height = System.Buffers.Binary.BinaryPrimitives.ReadInt32BigEndian(png.AsSpan(20, 4));
		}
	}

	public class ShaderProgram
	{
		public ShaderProgram(string filename) { }

		public void SetAttributeBinding(int index, string name) { }
		public void SetUniformBinding(int index, string name) { }
		public void SetUniformValue(int index, float value) { }
		public void SetUniformValue(int index, float[] value) { }
		public void SetUniformValue(int index, ref Matrix4 value) { }
	}

	public class VertexBuffer
	{
		readonly int index_count;

		public VertexBuffer(int vertexCount, params VertexFormat[] formats) : this(vertexCount, 0, formats) { }
		public VertexBuffer(int vertexCount, int indexCount, params VertexFormat[] formats) { index_count = indexCount; }

		public int IndexCount { get { return index_count; } }

		public void SetVertices(Array vertices) { }
		public void SetVertices(Array vertices, int to, int from, int count) { }
		public void SetVertices(int stream, Array vertices) { }
		public void SetVertices(int stream, Array vertices, int to, int from, int count) { }
		public void SetIndices(ushort[] indices) { }
		public void Dispose() { }
	}
}

using System;

namespace Library.Common
{
	/// <summary>
	/// A pair of ints (a position, an index or a count per axis).
	/// </summary>
	[Serializable]
	public struct Point
	{
		public int x;
		public int y;

		public Point(int x, int y) { this.x = x; this.y = y; }

		public static Point One { get { return new Point(1, 1); } }

		public static Point operator *(Point p, int value) { return new Point(p.x * value, p.y * value); }
	}

	/// <summary>
	/// A pair of floats.
	/// </summary>
	[Serializable]
	public struct PointF
	{
		public float x;
		public float y;

		public PointF(float x, float y) { this.x = x; this.y = y; }
	}

	/// <summary>
	/// A width and a height in ints.
	/// </summary>
	[Serializable]
	public struct Size
	{
		public int w;
		public int h;

		public Size(int w, int h) { this.w = w; this.h = h; }
	}

	/// <summary>
	/// A width and a height in floats.
	/// </summary>
	[Serializable]
	public struct SizeF
	{
		public float w;
		public float h;

		public SizeF(float w, float h) { this.w = w; this.h = h; }
	}
}

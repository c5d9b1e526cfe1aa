// Stand-in for Unity's Texture and Texture2D (written fresh from Unity's documented behaviour):
// a size and sampling settings; LoadImage takes the size from PNG or JPEG data. No pixels are
// decoded or drawn.
using System;

namespace UnityEngine
{

	public class Texture : Object
	{
		internal int m_Width, m_Height;
		protected Texture() { }
		public virtual int width { get { return m_Width; } }
		public virtual int height { get { return m_Height; } }
	}

	public sealed class Texture2D : Texture
	{
		Texture2D() { }
		public Texture2D(int width, int height) { m_Width = width; m_Height = height; }

		// Replaces the texture with the image's size; false (and an 8x8 texture) when the data is
		// neither PNG nor JPEG.
		public bool LoadImage(byte[] data)
		{
			if (data != null && TryReadSize(data, out int w, out int h)) { m_Width = w; m_Height = h; return true; }
			m_Width = m_Height = 8;
			return false;
		}

		static bool TryReadSize(byte[] d, out int w, out int h)
		{
			w = h = 0;
			// PNG: signature, then the IHDR chunk with width and height (big-endian).
			if (d.Length >= 24 && d[0] == 0x89 && d[1] == (byte)'P' && d[2] == (byte)'N' && d[3] == (byte)'G')
			{
				w = BigEndian(d, 16, 4); h = BigEndian(d, 20, 4);
				return w > 0 && h > 0;
			}
			// JPEG: walk the segments up to a start-of-frame marker.
			if (d.Length >= 4 && d[0] == 0xFF && d[1] == 0xD8)
			{
				int i = 2;
				while (i + 9 < d.Length)
				{
					if (d[i] != 0xFF) { i++; continue; }
					byte marker = d[i + 1];
					if (marker == 0xFF) { i++; continue; }
					if (marker == 0xD8 || marker == 0x01 || (marker >= 0xD0 && marker <= 0xD7)) { i += 2; continue; }
					int len = BigEndian(d, i + 2, 2);
					if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
					{
						h = BigEndian(d, i + 5, 2); w = BigEndian(d, i + 7, 2);
						return w > 0 && h > 0;
					}
					i += 2 + len;
				}
			}
			return false;
		}
		static int BigEndian(byte[] d, int at, int count)
		{
			int v = 0;
			for (int k = 0; k < count; k++) v = (v << 8) | d[at + k];
			return v;
		}
	}
}

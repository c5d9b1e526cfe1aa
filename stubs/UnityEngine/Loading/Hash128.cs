// Stand-in for Unity's Hash128 (written fresh from Unity's documented behaviour): a 128-bit hash
// (an asset bundle's version) kept as four 32-bit words, written as 32 hexadecimal digits.
using System;
using System.Text;

namespace UnityEngine
{
	[Serializable]
	public struct Hash128 : IEquatable<Hash128>
	{
		uint m_u32_0;
		uint m_u32_1;
		uint m_u32_2;
		uint m_u32_3;

		public Hash128(uint u32_0, uint u32_1, uint u32_2, uint u32_3)
		{
			m_u32_0 = u32_0; m_u32_1 = u32_1; m_u32_2 = u32_2; m_u32_3 = u32_3;
		}

		// False for the all-zero hash.
		public bool isValid { get { return (m_u32_0 | m_u32_1 | m_u32_2 | m_u32_3) != 0; } }

		// The 16 bytes in memory order (each word little-endian), two lower-case hex digits each.
		public override string ToString()
		{
			var sb = new StringBuilder(32);
			foreach (uint w in new[] { m_u32_0, m_u32_1, m_u32_2, m_u32_3 })
				for (int i = 0; i < 4; i++) sb.Append(((w >> (8 * i)) & 0xFF).ToString("x2"));
			return sb.ToString();
		}

		// The inverse of ToString; missing or unreadable digits count as zero.
		public static Hash128 Parse(string hashString)
		{
			var w = new uint[4];
			if (hashString != null)
				for (int b = 0; b < 16 && 2 * b + 1 < hashString.Length; b++)
				{
					int hi = Hex(hashString[2 * b]), lo = Hex(hashString[2 * b + 1]);
					if (hi < 0 || lo < 0) break;
					w[b / 4] |= (uint)((hi << 4) | lo) << (8 * (b % 4));
				}
			return new Hash128(w[0], w[1], w[2], w[3]);
		}
		static int Hex(char c)
		{
			if (c >= '0' && c <= '9') return c - '0';
			if (c >= 'a' && c <= 'f') return c - 'a' + 10;
			if (c >= 'A' && c <= 'F') return c - 'A' + 10;
			return -1;
		}

		public bool Equals(Hash128 other) { return m_u32_0 == other.m_u32_0 && m_u32_1 == other.m_u32_1 && m_u32_2 == other.m_u32_2 && m_u32_3 == other.m_u32_3; }
		public override bool Equals(object obj) { return obj is Hash128 h && Equals(h); }
		public override int GetHashCode() { return (int)(m_u32_0 ^ (m_u32_1 * 31) ^ (m_u32_2 * 961) ^ (m_u32_3 * 29791)); }
		public static bool operator ==(Hash128 a, Hash128 b) { return a.Equals(b); }
		public static bool operator !=(Hash128 a, Hash128 b) { return !a.Equals(b); }
	}
}

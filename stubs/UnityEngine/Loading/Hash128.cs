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

		// The 16 bytes in memory order (each word little-endian), two lower-case hex digits each.
		public override string ToString()
		{
			var sb = new StringBuilder(32);
			foreach (uint w in new[] { m_u32_0, m_u32_1, m_u32_2, m_u32_3 })
				for (int i = 0; i < 4; i++) sb.Append(((w >> (8 * i)) & 0xFF).ToString("x2"));
			return sb.ToString();
		}

		public bool Equals(Hash128 other) { return m_u32_0 == other.m_u32_0 && m_u32_1 == other.m_u32_1 && m_u32_2 == other.m_u32_2 && m_u32_3 == other.m_u32_3; }
		public override bool Equals(object obj) { return obj is Hash128 h && Equals(h); }
		public override int GetHashCode() { return (int)(m_u32_0 ^ (m_u32_1 * 31) ^ (m_u32_2 * 961) ^ (m_u32_3 * 29791)); }
	}
}

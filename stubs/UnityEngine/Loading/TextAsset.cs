// Stand-in for Unity's TextAsset (written fresh from Unity's documented behaviour): the bytes of a
// text or binary file, and its text read as UTF-8.
using System.IO;
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		readonly byte[] m_Bytes;

		internal TextAsset(byte[] bytes) { m_Bytes = bytes ?? new byte[0]; }
		TextAsset() : this(null) { }

		public byte[] bytes { get { return m_Bytes; } }
		// The file read as UTF-8 (a byte-order mark picks UTF-16 instead, and is left out).
		public string text
		{
			get { return UnityJson.Text(m_Bytes); }
		}
		public override string ToString() { return text; }
	}
}

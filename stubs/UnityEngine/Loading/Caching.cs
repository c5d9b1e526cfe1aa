// Stand-in for Unity's Caching (written fresh from Unity's documented behaviour): the disk cache of
// asset bundles that WWW.LoadFromCacheOrDownload fills. It lies in "UnityCache" under
// Application.temporaryCachePath, one file per url and version:
// UnityCache/<SHA-1 of the url>/<version hash>/__data (a version number v is the hash (0,0,0,v)).
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
	public static class Caching
	{
		// The cache needs no start-up here.
		public static bool ready { get { return true; } }

		internal static string Folder { get { return Path.Combine(Application.temporaryCachePath, "UnityCache"); } }
		internal static Hash128 VersionHash(int version) { return new Hash128(0, 0, 0, (uint)version); }

		internal static string EntryPath(string url, Hash128 hash)
		{
			var sb = new StringBuilder();
			using (SHA1 sha = SHA1.Create())
				foreach (byte b in sha.ComputeHash(Encoding.UTF8.GetBytes(url ?? ""))) sb.Append(b.ToString("x2"));
			return Path.Combine(Path.Combine(Path.Combine(Folder, sb.ToString()), hash.ToString()), "__data");
		}

		// CRC-32 (IEEE 802.3, the zip/PNG polynomial, reflected, initial and final value 0xFFFFFFFF) of
		// the bundle file's bytes: the value a crc argument of LoadFromCacheOrDownload is checked
		// against. (Unity checks the CRC of the bundle's content; here it is that of the whole file.)
		internal static uint Crc32(byte[] data)
		{
			uint crc = 0xFFFFFFFF;
			foreach (byte b in data) crc = s_CrcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
			return ~crc;
		}
		static readonly uint[] s_CrcTable = MakeCrcTable();
		static uint[] MakeCrcTable()
		{
			var table = new uint[256];
			for (uint n = 0; n < 256; n++)
			{
				uint c = n;
				for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? (c >> 1) ^ 0xEDB88320u : c >> 1;
				table[n] = c;
			}
			return table;
		}
	}
}

// Stand-in for the game server's ciphers (written fresh from the client's code): the API body cipher, the resource cipher, CRC-32 and bundle hashes.
using System;
using System.Security.Cryptography;
using System.Text;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Paddings;
using Org.BouncyCastle.Crypto.Parameters;

namespace GameServer
{
	public static class Crypto
	{
		// The client's protocol key (VIPNetworkHelper.SecretPass), kept as the client has it.
		public const string SecretPass = "SECRET_PASS_PLACEHOLDER";

		static readonly byte[] s_BodyKey = MakeBodyKey();

		// UTF-8 of the pass, zero-padded to 32 bytes (VIPNetworkHelper.GetSecretKey).
		static byte[] MakeBodyKey()
		{
			var key = new byte[32];
			byte[] pass = Encoding.UTF8.GetBytes(SecretPass);
			Array.Copy(pass, key, Math.Min(pass.Length, key.Length));
			return key;
		}

		// API bodies: AES-256-CBC, PKCS7, IV of 16 zero bytes (both directions).
		static readonly byte[] s_BodyIV = new byte[16];

		public static byte[] EncryptBody(byte[] plain)
		{
			using (Aes aes = Aes.Create()) { aes.Key = s_BodyKey; return aes.EncryptCbc(plain, s_BodyIV); }
		}

		// Throws CryptographicException on a body that is not ours.
		public static byte[] DecryptBody(byte[] cipher)
		{
			using (Aes aes = Aes.Create()) { aes.Key = s_BodyKey; return aes.DecryptCbc(cipher, s_BodyIV); }
		}

		// Resource files (cIOManager.Encrypt): Rijndael with a 256-bit key and a 256-bit block, CBC,
		// PKCS7; key and IV are the UTF-8 bytes of GlobalSetting's CRYPTOGRAPHY_KEY / _IV.
		public static byte[] EncryptResource(byte[] plain, string key, string iv)
		{
			var cipher = new PaddedBufferedBlockCipher(new CbcBlockCipher(new RijndaelEngine(256)), new Pkcs7Padding());
			cipher.Init(true, new ParametersWithIV(new KeyParameter(Encoding.UTF8.GetBytes(key)), Encoding.UTF8.GetBytes(iv)));
			return cipher.DoFinal(plain);
		}

		// CRC-32 (IEEE, reflected, as zip and PNG use): a bundle's CRC and PNG chunks.
		static readonly uint[] s_CrcTable = MakeCrcTable();
		static uint[] MakeCrcTable()
		{
			var table = new uint[256];
			for (uint n = 0; n < 256; n++)
			{
				uint c = n;
				for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
				table[n] = c;
			}
			return table;
		}

		public static uint Crc32(byte[] data)
		{
			uint crc = 0xFFFFFFFF;
			foreach (byte b in data) crc = s_CrcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
			return ~crc;
		}

		// A bundle's Hash128 words: the MD5 of its bytes, four little-endian words (so Unity's
		// 32-digit form of the hash is the MD5 in hex).
		public static uint[] Hash128Words(byte[] data)
		{
			byte[] md5 = MD5.HashData(data);
			return new[] { BitConverter.ToUInt32(md5, 0), BitConverter.ToUInt32(md5, 4), BitConverter.ToUInt32(md5, 8), BitConverter.ToUInt32(md5, 12) };
		}

		// Random keys (randKey, session ids, transfer codes, socket keys).
		public static string RandomHex(int bytes)
		{
			return Convert.ToHexString(RandomNumberGenerator.GetBytes(bytes)).ToLowerInvariant();
		}

		public static string RandomCode(int length)
		{
			const string chars = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789";
			var sb = new StringBuilder(length);
			for (int i = 0; i < length; i++) sb.Append(chars[RandomNumberGenerator.GetInt32(chars.Length)]);
			return sb.ToString();
		}
	}
}

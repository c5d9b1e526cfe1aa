/*
 * Serializes objects with MsgPack's ObjectPacker, optionally encrypts them with Rijndael in CBC
 * mode, and stores them in files whose body can be preceded by a 4-byte length. Write and Read
 * pair up through WriteBytes and ReadBytes, which call Encrypt or Decrypt next to the stream step.
 * The Offline variants repeat that path as static methods, and AnalyzeBytes applies the read path
 * to an array already in memory. Key and IV come from cSystem.GlobalDefine on every call.
 * GetDirectory builds base paths, and GetHash returns a SHA-256 string of packed data.
 */
using UnityEngine;
using System.IO;
using System.Text;
using System.Security.Cryptography;
using Library.DesignPattern;
using Library.Common;

/// <summary>
/// The class for IOManager 
/// </summary>
[AddComponentMenu("Scripts/Manager/IOManager")]
public sealed class cIOManager : cSingleton<cIOManager>
{
    /// <summary>
    /// Selects the base folder that GetDirectory maps to an Application path.
    /// </summary>
    public enum eDirectory
    {
        Data = 0, //!< Dataフォルダのディレクトリ
        Persitent, //!< Persitentフォルダのディレクトリ
        Cache, //!< Cacheフォルダのディレクトリ
        StreamingAssets //!< StreamingAssetsフォルダのディレクトリ
    }

    /// <summary>
    /// AESの利用ビット数のパスワード
    /// </summary>
    /// <remarks>
    /// 128bitだけじゃ、不安だから256bitにしたよ
    /// </remarks>
    private static readonly int AES_BIT = 256;

    /// <summary>
    /// 汎用的なファイル書き込み
    /// </summary>
    /// <typeparam name="T">書き込むデータの型</typeparam>
    /// <param name="filename">ファイルの名前</param>
    /// <param name="is_encrypt">暗号化を行うか</param>
    public void Write<T>(string filename, T data, bool is_encrypt) where T : class
    {
        // シリアライズ
        MsgPack.ObjectPacker op = new MsgPack.ObjectPacker();
        // Write always asks for the length header, so its files must be read back with the header
        // on, as Read does.
        byte[] serialized = op.Pack(data);

        // 書き込みを行う
        WriteBytes(filename, serialized, is_encrypt, true);
    }
    /// <summary>
    /// Static twin of Write that goes through WriteBytesOffline and EncryptOffline, so it needs no
    /// singleton instance.
    /// </summary>
    public static void WriteOffline<T>(string filename, T data, bool is_encrypt) where T : class
    {
        // シリアライズ
        MsgPack.ObjectPacker op = new MsgPack.ObjectPacker();
        byte[] serialized = op.Pack(data);

        // 書き込みを行う
        WriteBytesOffline(filename, serialized, is_encrypt);
    }

    /// <summary>
    /// 汎用的なファイル書き込み
    /// </summary>
    /// <param name="filename">ファイルの名前</param>
    /// <param name="is_encrypt">暗号化を行うか</param>
    public void WriteBytes(string filename, byte[] bytes, bool is_encrypt, bool is_write_header = true)
    {
        // File.Create creates or truncates the file, so a shorter new payload leaves no old bytes
        // behind.
        using (FileStream file_stream = File.Create(filename))
        {
            using (BinaryWriter binary_writer = new BinaryWriter(file_stream))
            {
                byte[] result = bytes;
                
                if (is_encrypt)
                {
                    result = Encrypt(result);
                }

                // The header records the length after encryption, e.g. 40 plain bytes encrypt to
                // 64 and the header holds 64.
                int length = result.Length;

                // BinaryWriter writes the int as 4 little-endian bytes ahead of the body.
                if (is_write_header)
                    binary_writer.Write(length);

                binary_writer.Write(result);
            }
        }
    }
    public static void WriteBytesOffline(string filename, byte[] bytes, bool is_encrypt)
    {
        // File.OpenWrite keeps an existing file's length, so bytes past the new payload can
        // remain. Readers rely on the length header, always written here, to stop at the new end.
        using (FileStream file_stream = File.OpenWrite(filename))
        {
            using (BinaryWriter binary_writer = new BinaryWriter(file_stream))
            {
                byte[] result = bytes;

                if (is_encrypt)
                {
                    result = EncryptOffline(result);
                }

                int length = result.Length;

                binary_writer.Write(length);

                binary_writer.Write(result);
            }
        }
    }

    /// <summary>
    /// 汎用的なファイルロード
    /// </summary>
    /// <typeparam name="T">ロードした時の型</typeparam>
    /// <param name="filename">ファイルの名前</param>
    /// <param name="is_decrypt">復号化を行うか</param>
    public T Read<T>(string filename, bool is_decrypt) where T : class
    {
        // シリアライズ
        MsgPack.ObjectPacker op = new MsgPack.ObjectPacker();

        // Reads the header that Write put there, then unpacks the body, decrypted when asked, as
        // T.
        return op.Unpack<T>(ReadBytes(filename, is_decrypt, true));
    }
    public static T ReadOffline<T>(string filename, bool is_decrypt) where T : class
    {
        // シリアライズ
        MsgPack.ObjectPacker op = new MsgPack.ObjectPacker();

        return op.Unpack<T>(ReadBytesOffline(filename, is_decrypt, true));
    }
    public byte[] ReadBytes(string filename, bool is_decrypt, bool is_read_header = true)
    {
        using (FileStream file_stream = File.OpenRead(filename))
        {
            using (BinaryReader binary_reader = new BinaryReader(file_stream))
            {
                // With a header, the first 4 bytes give the body length; without one, the whole
                // file is taken as the body. ReadBytes returns fewer bytes than asked if the file
                // ends early.
                int length = (is_read_header == true) ? binary_reader.ReadInt32() : (int)file_stream.Length;

                byte[] result = binary_reader.ReadBytes(length);

                if (is_decrypt)
                {
                    // Decryption runs after the length-limited read, matching a header that counts
                    // encrypted bytes.
                    result = Decrypt(result);
                }

                return result;
            }
        }
    }
    public static byte[] ReadBytesOffline(string filename, bool is_decrypt, bool is_read_header = true)
    {
        using (FileStream file_stream = File.OpenRead(filename))
        {
            using (BinaryReader binary_reader = new BinaryReader(file_stream))
            {
                int length = (is_read_header == true) ? binary_reader.ReadInt32() : (int)file_stream.Length;

                byte[] result = binary_reader.ReadBytes(length);

                if (is_decrypt)
                {
                    result = DecryptOffline(result);
                }

                return result;
            }
        }
    }
    /// <summary>
    /// Same read path as ReadBytes, applied to a byte array in memory and using the instance
    /// Decrypt.
    /// </summary>
    public byte[] AnalyzeBytes(byte[] data, bool is_decrypt, bool is_read_header = true)
    {
        using (MemoryStream memory_stream = new MemoryStream(data))
        {
            using (BinaryReader binary_reader = new BinaryReader(memory_stream))
            {
                int length = (is_read_header == true) ? binary_reader.ReadInt32() : (int)memory_stream.Length;

                byte[] result = binary_reader.ReadBytes(length);

                if (is_decrypt)
                {
                    result = Decrypt(result);
                }

                return result;
            }
        }
    }

    /// <summary>
    /// ディレクトリを取得
    /// </summary>
    /// <param name="type">取得したいディレクトリの種類</param>
    /// <returns>ディレクトリ</returns>
    public string GetDirectory(eDirectory type)
    {
        // An enum value outside the four cases leaves this empty, so the result is just "/".
        string directory = string.Empty;

        switch (type)
        {
            case eDirectory.Data:
                directory = Application.dataPath;
                break;
            case eDirectory.Persitent:
                directory = Application.persistentDataPath;
                break;
            case eDirectory.Cache:
                directory = Application.temporaryCachePath;
                break;
            case eDirectory.StreamingAssets:
                // Built as a jar: URL into the assets entry under dataPath, not a plain folder
                // path.
                directory = "jar:file://" + Application.dataPath + "!/assets";
                break;
        }

        // Every result ends with a slash, so callers can append a file name directly.
        directory += "/";

        return directory;
    }

    /// <summary>
    /// ハッシュ値を取得する
    /// </summary>
    /// <param name="data">送信するデータ</param>
    /// <returns>ハッシュ値</returns>
    public string GetHash<T>(T data, out int value)
    {
        // value receives a random number from cSystem.GetRandom between int.MinValue and
        // int.MaxValue; the hash below is computed from the packed data alone.
        value = cSystem.GetRandom(int.MinValue, int.MaxValue);

        // シリアライズ
        MsgPack.ObjectPacker op = new MsgPack.ObjectPacker();
        byte[] serialized = op.Pack(data);

        // The hash covers the MsgPack bytes, so two objects that pack to the same bytes get the
        // same hash.
        return cUtility.GetHashSHA256(serialized);
    }

    /// <summary>
    /// ハッシュ値を取得する
    /// </summary>
    /// <param name="data">送信するデータ</param>
    /// <returns>ハッシュ値</returns>
    public string GetHash<T>(T data)
    {
        int value;
        // The random out value is discarded.
        return GetHash<T>(data, out value);
    }

    /// <summary>
    /// 暗号化
    /// </summary>
    /// <param name="bytes">暗号化を行いたいデータ</param>
    /// <returns>暗号化したデータ</returns>
    public static byte[] Encrypt(byte[] bytes)
    {
        using (RijndaelManaged rijndaelManager = new RijndaelManaged())
        {
            // Block size is set to 256 bits as well as key size, so this is Rijndael with a
            // 32-byte block. The IV must therefore encode to 32 bytes and the key to a length the
            // algorithm accepts.
            rijndaelManager.Padding = PaddingMode.PKCS7;        //!< パディングはPKCS#7
            rijndaelManager.Mode = CipherMode.CBC;              //!< CBCモード
            rijndaelManager.KeySize = AES_BIT;                  //!< 鍵長
            rijndaelManager.BlockSize = AES_BIT;                //!< ブロック長
            
            byte[] keyBytes = null;
            byte[] ivBytes = null;

            // Key and IV are the UTF-8 bytes of configured strings read from GlobalDefine on each
            // call, so Encrypt and Decrypt match only while those settings are unchanged.
            keyBytes = Encoding.UTF8.GetBytes(cSystem.GlobalDefine.GetValue("CRYPTOGRAPHY_KEY"));
            ivBytes = Encoding.UTF8.GetBytes(cSystem.GlobalDefine.GetValue("CRYPTOGRAPHY_IV"));

            using (ICryptoTransform encryptor = rijndaelManager.CreateEncryptor(keyBytes, ivBytes))
            {
                // メモリストリーム その後に　暗号化ストリームを指定する
                using (MemoryStream memoryStream = new MemoryStream())
                {
                    using (CryptoStream cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write))
                    {
                        byte[] buffer = bytes;

                        cryptoStream.Write(buffer, 0, buffer.Length);
                        // FlushFinalBlock writes the padded last block; without it the output
                        // would lack that block. With 32-byte blocks, 40 input bytes give 64, and
                        // an exact multiple such as 64 gains a full padding block to reach 96.
                        cryptoStream.FlushFinalBlock();

                        return memoryStream.ToArray();
                    }
                }
            }
        }
    }
    /// <summary>
    /// Same steps as Encrypt, kept static for the Offline write path.
    /// </summary>
    public static byte[] EncryptOffline(byte[] bytes)
    {
        using (RijndaelManaged rijndaelManager = new RijndaelManaged())
        {
            rijndaelManager.Padding = PaddingMode.PKCS7;        //!< パディングはPKCS#7
            rijndaelManager.Mode = CipherMode.CBC;              //!< CBCモード
            rijndaelManager.KeySize = AES_BIT;                  //!< 鍵長
            rijndaelManager.BlockSize = AES_BIT;                //!< ブロック長

            byte[] keyBytes = null;
            byte[] ivBytes = null;

            keyBytes = Encoding.UTF8.GetBytes(cSystem.GlobalDefine.GetValue("CRYPTOGRAPHY_KEY"));
            ivBytes = Encoding.UTF8.GetBytes(cSystem.GlobalDefine.GetValue("CRYPTOGRAPHY_IV"));

            using (ICryptoTransform encryptor = rijndaelManager.CreateEncryptor(keyBytes, ivBytes))
            {
                // メモリストリーム その後に　暗号化ストリームを指定する
                using (MemoryStream memoryStream = new MemoryStream())
                {
                    using (CryptoStream cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write))
                    {
                        byte[] buffer = bytes;

                        cryptoStream.Write(buffer, 0, buffer.Length);
                        cryptoStream.FlushFinalBlock();

                        return memoryStream.ToArray();
                    }
                }
            }
        }
    }

    /// <summary>
    /// 復号化
    /// </summary>
    /// <param name="bytes">復号化したいデータ</param>
    /// <returns>復号化したデータ</returns>
    public byte[] Decrypt(byte[] bytes)
    {
        using (RijndaelManaged rijndaelManager = new RijndaelManaged())
        {
            rijndaelManager.Padding = PaddingMode.PKCS7;        //!< パディングはPKCS#7
            rijndaelManager.Mode = CipherMode.CBC;              //!< CBCモード
            rijndaelManager.KeySize = AES_BIT;                  //!< 鍵長
            rijndaelManager.BlockSize = AES_BIT;                //!< ブロック長
            
            byte[] keyBytes = Encoding.UTF8.GetBytes(cSystem.GlobalDefine.GetValue("CRYPTOGRAPHY_KEY"));
            byte[] ivBytes = Encoding.UTF8.GetBytes(cSystem.GlobalDefine.GetValue("CRYPTOGRAPHY_IV"));

            using (ICryptoTransform encryptor = rijndaelManager.CreateDecryptor(keyBytes, ivBytes))
            {
                byte[] source = bytes;

                // Plaintext is never longer than the padded ciphertext, so a buffer of the input's
                // length is enough.
                byte[] decrypt = new byte[source.Length];

                using (MemoryStream memoryStream = new MemoryStream(source))
                {
                    // 復号化ストリームの指定
                    //※復号化するときは、CryptoStreamMode.Read を指定
                    using (CryptoStream cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Read))
                    {
                        int total = 0;
                        int read;
                        while ((read = cryptoStream.Read(decrypt, total, decrypt.Length - total)) > 0) total += read;
                        // Read may return fewer bytes per call, so the loop continues until it
                        // gets 0, and the array is then trimmed to the bytes actually produced.
                        // For example, 64 ciphertext bytes holding 40 plain bytes end as a 40-byte
                        // array. A wrong key or bad padding surfaces as an exception from the
                        // read.
                        System.Array.Resize(ref decrypt, total);

                        return decrypt;
                    }
                }
            }
        }
    }
    /// <summary>
    /// Static copy of Decrypt used by ReadBytesOffline.
    /// </summary>
    public static byte[] DecryptOffline(byte[] bytes)
    {
        using (RijndaelManaged rijndaelManager = new RijndaelManaged())
        {
            rijndaelManager.Padding = PaddingMode.PKCS7;        //!< パディングはPKCS#7
            rijndaelManager.Mode = CipherMode.CBC;              //!< CBCモード
            rijndaelManager.KeySize = AES_BIT;                  //!< 鍵長
            rijndaelManager.BlockSize = AES_BIT;                //!< ブロック長

            byte[] keyBytes = null;
            byte[] ivBytes = null;

            keyBytes = Encoding.UTF8.GetBytes(cSystem.GlobalDefine.GetValue("CRYPTOGRAPHY_KEY"));
            ivBytes = Encoding.UTF8.GetBytes(cSystem.GlobalDefine.GetValue("CRYPTOGRAPHY_IV"));

            using (ICryptoTransform encryptor = rijndaelManager.CreateDecryptor(keyBytes, ivBytes))
            {
                byte[] source = bytes;

                byte[] decrypt = new byte[source.Length];

                using (MemoryStream memoryStream = new MemoryStream(source))
                {
                    // 復号化ストリームの指定
                    //※復号化するときは、CryptoStreamMode.Read を指定
                    using (CryptoStream cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Read))
                    {
                        int total = 0;
                        int read;
                        while ((read = cryptoStream.Read(decrypt, total, decrypt.Length - total)) > 0) total += read;
                        System.Array.Resize(ref decrypt, total);

                        return decrypt;
                    }
                }
            }
        }
    }
}

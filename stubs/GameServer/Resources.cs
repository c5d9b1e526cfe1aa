// Stand-in for the game server's resource files (written fresh from the client's loading code): the bundles (zips of Unity-JSON assets and blank PNGs) built in memory at start-up from Data.cs, and manifest.bytes in the client's format.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace GameServer
{
	public sealed class ResourceStore
	{
		// The platform folder the client asks for (cSystem.GetPlatformName).
		public const string Platform = "Android";

		// The sprite the loading screen asks for besides the masters' (cSceneLoading).
		const string LoadingSprite = "adv:object/loadtouch";

		// Bundle entries carry one fixed time, so the same content gives the same bytes (and hash)
		// on every start and the client's cache stays valid.
		static readonly DateTimeOffset s_EntryTime = new DateTimeOffset(2020, 1, 1, 0, 0, 0, TimeSpan.Zero);

		readonly Dictionary<string, byte[]> m_Bundles = new Dictionary<string, byte[]>();
		public byte[] Manifest { get; private set; }
		public IEnumerable<string> BundleNames { get { return m_Bundles.Keys; } }

		// A file under the resource root ("Android/manifest.bytes", "Android/core"); null if none.
		public byte[] Find(string path)
		{
			if (path == Platform + "/manifest.bytes") return Manifest;
			if (path.StartsWith(Platform + "/", StringComparison.Ordinal) && m_Bundles.TryGetValue(path.Substring(Platform.Length + 1), out byte[] bundle)) return bundle;
			return null;
		}

		// The bundles from Data.cs, plus every file under overlayDir/<bundle>/ (a later task's
		// scripts and art; a file there replaces the built-in one of the same path, and a folder
		// names a new bundle). key/iv: GlobalSetting's CRYPTOGRAPHY_KEY and CRYPTOGRAPHY_IV.
		public static ResourceStore Build(string key, string iv, string overlayDir)
		{
			var files = new SortedDictionary<string, SortedDictionary<string, byte[]>>(StringComparer.Ordinal);
			Action<string, string, byte[]> put = (bundle, path, data) =>
			{
				if (!files.TryGetValue(bundle, out var entries)) files[bundle] = entries = new SortedDictionary<string, byte[]>(StringComparer.Ordinal);
				entries[path] = data;
			};
			// A placeholder for a "bundle:path" reference (blank PNG for a sprite, empty prefab).
			Action<string, string, byte[]> placeholder = (reference, ext, data) =>
			{
				int colon = reference.IndexOf(':');
				put(reference.Substring(0, colon), reference.Substring(colon + 1) + ext, data);
			};

			// core: the masters and the pictures they name.
			put("core", "CoreMasterSetting.asset", Json(CoreMaster()));
			put("core", "CharMasterSetting.asset", Json(CharMaster()));
			put("core", "StampMasterSetting.asset", Json(StampMaster()));
			put("core", "ItemMasterSetting.asset", Json(ItemMaster()));
			put("core", "BackgroundMasterSetting.asset", Json(BackgroundMaster()));
			byte[] png = BlankPng();
			foreach (Data.Character c in Data.Characters)
			{
				placeholder(c.HomeIconPath, ".png", png);
				placeholder(c.TalkIconPath, ".png", png);
				placeholder(c.ProfilePrefabPath, ".prefab", Encoding.UTF8.GetBytes("{\"name\":\"" + c.ProfilePrefabPath.Substring(c.ProfilePrefabPath.LastIndexOf('/') + 1) + "\",\"active\":true,\"components\":[{\"type\":\"UnityEngine.RectTransform\"}]}"));
			}
			foreach (Data.Stamp s in Data.Stamps)
			{
				placeholder(s.FilePath, ".png", png);
				placeholder(s.FilePathOfChar, ".png", png);
			}
			foreach (Data.Item i in Data.Items) placeholder(i.IconPath, ".png", png);

			// episode: the episode master.
			put("episode", "EpisodeMasterSetting.asset", Json(EpisodeMaster()));

			// adv: the novel engine's files; for now the loading sprite and the date places.
			put("adv", "README.txt", Encoding.UTF8.GetBytes("Files of the novel engine (scripts, backgrounds, characters), added under the server's resource folder adv/.\n"));
			placeholder(LoadingSprite, ".png", png);
			foreach (Data.Background b in Data.Backgrounds) placeholder(b.ResourcePath, ".png", png);

			// The novel scripts assembled from their listings, and placeholders for what they name (Scripts.cs).
			foreach (Scripts.Entry e in Scripts.Build(overlayDir, png)) put(e.Bundle, e.Path, e.Data);

			if (overlayDir != null && Directory.Exists(overlayDir))
				foreach (string dir in Directory.GetDirectories(overlayDir))
					foreach (string file in Directory.GetFiles(dir, "*", SearchOption.AllDirectories))
						if (!Scripts.IsListing(file)) put(Path.GetFileName(dir), Path.GetRelativePath(dir, file).Replace('\\', '/'), File.ReadAllBytes(file));

			var store = new ResourceStore();
			foreach (var bundle in files) store.m_Bundles[bundle.Key] = Zip(bundle.Value);
			store.Manifest = store.MakeManifest(key, iv);
			return store;
		}

		//=================================
		// manifest.bytes
		//=================================

		// cDatabaseManager.cAssetBundleManifestInfo as MsgPack.ObjectPacker writes it: {Data:
		// [{FileName, Hash {m_u32_0..3}, CRC}], Version, DownloadList, SceneInfo}; encrypted as
		// cIOManager.Encrypt does; then, as cIOManager.WriteBytes lays a file out, the cipher's
		// length (int32, little-endian) before the cipher.
		byte[] MakeManifest(string key, string iv)
		{
			var data = new List<object>();
			foreach (var bundle in m_Bundles)
			{
				uint[] h = Crypto.Hash128Words(bundle.Value);
				data.Add(new Dictionary<string, object>
				{
					["FileName"] = bundle.Key,
					["Hash"] = new Dictionary<string, object> { ["m_u32_0"] = h[0], ["m_u32_1"] = h[1], ["m_u32_2"] = h[2], ["m_u32_3"] = h[3] },
					["CRC"] = Crypto.Crc32(bundle.Value),
				});
			}
			var manifest = new Dictionary<string, object>
			{
				["Data"] = data,
				["Version"] = (ulong)Data.ResourceVersion,
				// Loading downloads every bundle into the cache.
				["DownloadList"] = m_Bundles.Keys.ToList(),
				["SceneInfo"] = new List<object>(),
			};
			byte[] cipher = Crypto.EncryptResource(MsgPack.Pack(manifest), key, iv);
			var file = new byte[4 + cipher.Length];
			BitConverter.TryWriteBytes(new Span<byte>(file, 0, 4), cipher.Length);
			Array.Copy(cipher, 0, file, 4, cipher.Length);
			return file;
		}

		//=================================
		// Bundles
		//=================================

		static byte[] Zip(SortedDictionary<string, byte[]> entries)
		{
			using (var ms = new MemoryStream())
			{
				using (var zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
					foreach (var e in entries)
					{
						ZipArchiveEntry entry = zip.CreateEntry(e.Key, CompressionLevel.Optimal);
						entry.LastWriteTime = s_EntryTime;
						using (Stream s = entry.Open()) s.Write(e.Value, 0, e.Value.Length);
					}
				return ms.ToArray();
			}
		}

		// ".asset": a ScriptableObject's serialized fields as Unity's JsonUtility writes them
		// (private [SerializeField] fields by their names, enums as numbers, colors as {r,g,b,a}).
		static byte[] Json(JsonObject o)
		{
			var options = new JsonSerializerOptions { WriteIndented = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
			return Encoding.UTF8.GetBytes(o.ToJsonString(options));
		}

		static JsonObject Color(float[] c) { return new JsonObject { ["r"] = c[0], ["g"] = c[1], ["b"] = c[2], ["a"] = c[3] }; }

		static JsonObject DataList<T>(IEnumerable<T> items, Func<T, JsonObject> one)
		{
			var array = new JsonArray();
			foreach (T item in items) array.Add(one(item));
			return new JsonObject { ["data"] = array };
		}

		static JsonObject Unlock(int[] c) { return new JsonObject { ["usedLov"] = c[0], ["timeHour"] = c[1] }; }

		static JsonObject CoreMaster()
		{
			return new JsonObject
			{
				["ResourceVersion"] = Data.ResourceVersion,
				["IAPDisabled"] = Data.IAPDisabled,
				["EpisodeDisabled"] = Data.EpisodeDisabled,
				["TwitterDisabled"] = Data.TwitterDisabled,
				["SeraUnlockCondition"] = Unlock(Data.SeraUnlock),
				["OusakaUnlockCondition"] = Unlock(Data.OusakaUnlock),
				["SonozakiUnlockCondition"] = Unlock(Data.SonozakiUnlock),
			};
		}

		static JsonObject CharMaster()
		{
			return DataList(Data.Characters, c => new JsonObject
			{
				["charId"] = c.CharId, ["charMemberId"] = c.MemberId, ["name"] = c.Name,
				["homeIconPath"] = c.HomeIconPath, ["talkIconPath"] = c.TalkIconPath,
				["backColor"] = Color(c.BackColor), ["frontColor"] = Color(c.FrontColor),
				["profilePrefabPath"] = c.ProfilePrefabPath, ["twitter"] = "",
			});
		}

		static JsonObject StampMaster()
		{
			return DataList(Data.Stamps, s => new JsonObject
			{
				["stampId"] = s.StampId, ["name"] = s.Name, ["filePath"] = s.FilePath, ["filePathOfChar"] = s.FilePathOfChar, ["playerDisabled"] = s.PlayerDisabled,
			});
		}

		static JsonObject ItemMaster()
		{
			return DataList(Data.Items, i => new JsonObject
			{
				["itemId"] = i.ItemId, ["name"] = i.Name, ["description"] = i.Description, ["price"] = i.Price,
				["shopStatus"] = i.ShopStatus, ["iconPath"] = i.IconPath, ["orderIndex"] = i.OrderIndex,
			});
		}

		static JsonObject BackgroundMaster()
		{
			return DataList(Data.Backgrounds, b => new JsonObject { ["name"] = b.Name, ["resourcePath"] = b.ResourcePath });
		}

		static JsonObject EpisodeMaster()
		{
			return DataList(Data.Episodes, e => new JsonObject
			{
				["title"] = e.Title, ["scriptPath"] = e.ScriptPath, ["charId"] = e.CharId, ["messageType"] = e.MessageType,
				["openVarName"] = e.OpenVarName, ["openVarValue"] = e.OpenVarValue,
			});
		}

		// A blank 4x4 PNG (white, RGBA): missing art is a blank placeholder.
		static byte[] BlankPng()
		{
			const int size = 4;
			var raw = new byte[size * (1 + size * 4)];
			for (int y = 0; y < size; y++)
				for (int i = 1; i <= size * 4; i++) raw[y * (1 + size * 4) + i] = 0xFF;
			byte[] idat;
			using (var ms = new MemoryStream())
			{
				using (var z = new ZLibStream(ms, CompressionLevel.Optimal, true)) z.Write(raw, 0, raw.Length);
				idat = ms.ToArray();
			}
			var ihdr = new byte[13];
			WriteBigEndian(ihdr, 0, size);
			WriteBigEndian(ihdr, 4, size);
			ihdr[8] = 8;	// bit depth
			ihdr[9] = 6;	// RGBA
			using (var png = new MemoryStream())
			{
				png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A });
				Chunk(png, "IHDR", ihdr);
				Chunk(png, "IDAT", idat);
				Chunk(png, "IEND", new byte[0]);
				return png.ToArray();
			}
		}

		static void Chunk(Stream s, string type, byte[] data)
		{
			var head = new byte[4];
			WriteBigEndian(head, 0, data.Length);
			s.Write(head);
			var body = new byte[4 + data.Length];
			Encoding.ASCII.GetBytes(type, 0, 4, body, 0);
			Array.Copy(data, 0, body, 4, data.Length);
			s.Write(body);
			var crc = new byte[4];
			WriteBigEndian(crc, 0, (int)Crypto.Crc32(body));
			s.Write(crc);
		}

		static void WriteBigEndian(byte[] b, int at, int v)
		{
			b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v;
		}
	}
}

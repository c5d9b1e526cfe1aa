// Stand-in for where Unity finds asset files (written fresh from Unity's documented behaviour): a
// folder on disk (Resources) or the entries of a bundle (a zip), looked up by asset name.
//
// An asset's name is its file name without the last extension ("Settings/GlobalSetting" is the file
// "Settings/GlobalSetting.asset", "prologue.vipscript" is "prologue.vipscript.bytes"). Lookups ignore
// case. Files that are not assets: "*.meta", hidden files, and a sprite sidecar
// "<image file>.sprites.json" (read with its image).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace UnityEngine
{
	internal abstract class AssetSource
	{
		// The asset files a name or path stands for, in a stable order.
		internal abstract List<string> Find(string name);
		// Resources.LoadAll: the files of a folder (and its subfolders), or the file the path names.
		internal abstract List<string> FindAll(string path);
		internal abstract byte[] Read(string file);
		internal abstract bool Exists(string file);
		// Every asset file (bundles only; a folder gives none).
		internal virtual IEnumerable<string> AllFiles() { return new string[0]; }

		internal static string Normalize(string path) { return (path ?? "").Replace('\\', '/').Trim('/'); }

		internal static string AssetName(string fileName)
		{
			fileName = fileName.Substring(fileName.LastIndexOf('/') + 1);
			int dot = fileName.LastIndexOf('.');
			return dot > 0 ? fileName.Substring(0, dot) : fileName;
		}

		internal static bool IsImage(string file)
		{
			string ext = Path.GetExtension(file).ToLowerInvariant();
			return ext == ".png" || ext == ".jpg" || ext == ".jpeg";
		}

		internal static bool IsAssetFile(string file)
		{
			string leaf = file.Substring(file.LastIndexOf('/') + 1);
			if (leaf.Length == 0 || leaf[0] == '.' || leaf.EndsWith(".meta", StringComparison.OrdinalIgnoreCase)) return false;
			const string sidecar = ".sprites.json";
			if (leaf.EndsWith(sidecar, StringComparison.OrdinalIgnoreCase) && IsImage(leaf.Substring(0, leaf.Length - sidecar.Length))) return false;
			return true;
		}

		internal static bool Same(string a, string b) { return string.Equals(a, b, StringComparison.OrdinalIgnoreCase); }
	}

	// Resources: files under a folder; a name is a path from that folder without the extension.
	internal sealed class FolderSource : AssetSource
	{
		readonly string m_Root;
		internal FolderSource(string root) { m_Root = root; }

		// A path the file system refuses finds nothing.
		internal override List<string> Find(string name)
		{
			try { return FindFiles(name); }
			catch (Exception e) when (e is IOException || e is ArgumentException || e is UnauthorizedAccessException || e is NotSupportedException) { return new List<string>(); }
		}

		internal override List<string> FindAll(string path)
		{
			try { return FindAllFiles(path); }
			catch (Exception e) when (e is IOException || e is ArgumentException || e is UnauthorizedAccessException || e is NotSupportedException) { return new List<string>(); }
		}

		List<string> FindFiles(string name)
		{
			var list = new List<string>();
			string path = Normalize(name);
			if (path.Length == 0 || m_Root == null) return list;
			int slash = path.LastIndexOf('/');
			string dir = ResolveDir(slash < 0 ? "" : path.Substring(0, slash));
			if (dir == null) return list;
			string leaf = path.Substring(slash + 1);
			foreach (string f in Directory.GetFiles(Path.Combine(m_Root, dir)).OrderBy(f => f, StringComparer.Ordinal))
			{
				string rel = Join(dir, Path.GetFileName(f));
				if (IsAssetFile(rel) && Same(AssetName(rel), leaf)) list.Add(rel);
			}
			return list;
		}

		List<string> FindAllFiles(string path)
		{
			List<string> list = FindFiles(path);
			if (m_Root == null) return list;
			string dir = ResolveDir(Normalize(path));
			if (dir != null)
				foreach (string f in Directory.GetFiles(Path.Combine(m_Root, dir), "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
				{
					string rel = Join(dir, f.Substring(Path.Combine(m_Root, dir).Length).Replace('\\', '/').TrimStart('/'));
					if (IsAssetFile(rel) && !list.Contains(rel)) list.Add(rel);
				}
			return list;
		}

		internal override byte[] Read(string file) { return File.ReadAllBytes(Path.Combine(m_Root, file)); }
		internal override bool Exists(string file) { return m_Root != null && File.Exists(Path.Combine(m_Root, file)); }

		static string Join(string dir, string leaf) { return dir.Length == 0 ? leaf : dir + "/" + leaf; }

		// The folder's path as it is spelled on disk, matching each part without regard to case.
		string ResolveDir(string dir)
		{
			if (m_Root == null || !Directory.Exists(m_Root)) return null;
			string done = "";
			foreach (string part in dir.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
			{
				string full = Path.Combine(m_Root, done);
				string match = Directory.Exists(Path.Combine(full, part)) ? part
					: Directory.GetDirectories(full).Select(Path.GetFileName).FirstOrDefault(d => Same(d, part));
				if (match == null) return null;
				done = Join(done, match);
			}
			return done;
		}
	}

	// AssetBundle: the entries of a zip, read into memory when the bundle is opened. A name is the
	// entry's path or bare file name, with or without the extension.
	internal sealed class ZipSource : AssetSource
	{
		readonly Dictionary<string, byte[]> m_Entries = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);
		readonly List<string> m_Files = new List<string>();

		ZipSource() { }

		// Throws InvalidDataException when the data is not a zip.
		internal static ZipSource Open(byte[] data)
		{
			var src = new ZipSource();
			using (var zip = new ZipArchive(new MemoryStream(data, false), ZipArchiveMode.Read))
				foreach (ZipArchiveEntry e in zip.Entries)
				{
					string path = Normalize(e.FullName);
					if (path.Length == 0 || e.FullName.EndsWith("/") || src.m_Entries.ContainsKey(path)) continue;
					using (Stream s = e.Open())
					using (var ms = new MemoryStream())
					{
						s.CopyTo(ms);
						src.m_Entries[path] = ms.ToArray();
					}
					if (IsAssetFile(path)) src.m_Files.Add(path);
				}
			return src;
		}

		internal override IEnumerable<string> AllFiles() { return m_Files; }

		internal override List<string> Find(string name)
		{
			string n = Normalize(name);
			var list = new List<string>();
			if (n.Length == 0) return list;
			foreach (string f in m_Files)
			{
				string leaf = f.Substring(f.LastIndexOf('/') + 1);
				int dot = f.LastIndexOf('.');
				string noExt = dot > f.LastIndexOf('/') + 1 ? f.Substring(0, dot) : f;
				if (Same(f, n) || Same(noExt, n) || Same(leaf, n) || Same(AssetName(f), n)) list.Add(f);
			}
			return list;
		}

		internal override List<string> FindAll(string path)
		{
			string n = Normalize(path);
			if (n.Length == 0) return new List<string>(m_Files);
			List<string> list = Find(n);
			foreach (string f in m_Files)
				if (f.StartsWith(n + "/", StringComparison.OrdinalIgnoreCase) && !list.Contains(f)) list.Add(f);
			return list;
		}

		internal override byte[] Read(string file) { return m_Entries[file]; }
		internal override bool Exists(string file) { return m_Entries.ContainsKey(file); }
	}
}

// Stand-in for Unity's AssetBundle (written fresh from Unity's documented
// behaviour): a bundle is a zip whose entries are asset files in the formats AssetLoader.cs
// describes (entry paths may have folders). An asset is found by its entry path or bare file name,
// with or without the extension, ignoring case; a sprite of a sprite sheet also by its own name.
// As in Unity, a bundle cannot be loaded while another with the same files (here: the same name)
// is loaded, until that one is unloaded.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public class AssetBundle : Object
	{
		static readonly Dictionary<string, AssetBundle> s_Loaded = new Dictionary<string, AssetBundle>();

		AssetLoader m_Loader;
		string m_Key;
		bool m_Unloaded;

		AssetBundle() { }

		// Opens the data as a bundle; null, with the error, when it is not one or the same bundle
		// is loaded already. The name is the bundle file's name.
		internal static AssetBundle Open(ZipSource source, string name, out string error)
		{
			string key = name.ToLowerInvariant();
			lock (s_Loaded)
			{
				if (s_Loaded.TryGetValue(key, out AssetBundle other) && !other.m_Unloaded)
				{
					error = "The AssetBundle '" + name + "' can't be loaded because another AssetBundle with the same files is already loaded.";
					return null;
				}
				var bundle = new AssetBundle { m_Loader = new AssetLoader(source, true), m_Key = key };
				bundle.name = name ?? "";
				s_Loaded[key] = bundle;
				error = null;
				return bundle;
			}
		}

		internal static ZipSource Read(byte[] data, string what, out string error)
		{
			error = null;
			try { return ZipSource.Open(data); }
			catch (Exception e) when (e is InvalidDataException || e is IOException || e is ArgumentException || e is NotSupportedException)
			{
				error = "The AssetBundle '" + what + "' could not be loaded because it is not a valid AssetBundle.";
				return null;
			}
		}

		bool Usable(string name)
		{
			if (name == null) throw new NullReferenceException("The input asset name cannot be null.");
			if (name.Length == 0) throw new ArgumentException("The input asset name cannot be empty.");
			return Usable();
		}
		bool Usable()
		{
			if (!m_Unloaded) return true;
			Debug.LogError("The AssetBundle '" + name + "' has been unloaded.");
			return false;
		}


		public Object LoadAsset(string name, Type type)
		{
			if (type == null) throw new NullReferenceException("The input type cannot be null.");
			return Usable(name) ? m_Loader.Load(name, type) : null;
		}

		// The asset and its sub-assets of the type (an image gives its Texture2D and sprites).
		public Object[] LoadAssetWithSubAssets(string name, Type type)
		{
			if (type == null) throw new NullReferenceException("The input type cannot be null.");
			return Usable(name) ? m_Loader.LoadWithSubAssets(name, type) : new Object[0];
		}

		// Frees the bundle (it then compares equal to null); with true, the assets loaded from it
		// are destroyed as well.
		public void Unload(bool unloadAllLoadedObjects)
		{
			if (m_Unloaded) return;
			m_Unloaded = true;
			lock (s_Loaded)
				if (s_Loaded.TryGetValue(m_Key, out AssetBundle b) && ReferenceEquals(b, this)) s_Loaded.Remove(m_Key);
			if (unloadAllLoadedObjects)
				foreach (Object o in m_Loader.LoadedObjects()) DestroyImmediate(o, true);
			base.DestroyNow();
		}

		internal override void DestroyNow() { Unload(false); }

		// A fresh engine (Engine.Reset) starts with no bundle loaded, as a new player run does.
		internal static void UnloadAll()
		{
			AssetBundle[] loaded;
			lock (s_Loaded) loaded = s_Loaded.Values.ToArray();
			foreach (AssetBundle b in loaded) b.Unload(false);
		}
	}
}

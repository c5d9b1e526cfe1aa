// Stand-in for Unity's Resources (written fresh from Unity's documented behaviour): loads assets by
// path from the Resources folder, in the file formats AssetLoader.cs describes; a missing asset, or
// one of another type, gives null. Paths ignore case; a second load gives the same object.
//
// Where the Resources folder is, the first that applies:
// 1. Resources.Root, when the host sets it;
// 2. the environment variable UNITY_RESOURCES_DIR;
// 3. the folder "Resources" beside UnityEngine.dll (the game's data is copied there by the build);
// 4. "src/Resources" in the current directory or the nearest parent that has one.
using System;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Resources
	{
		// The Resources folder; null picks it as the list above says.
		public static string Root { get; set; }

		static readonly object s_Lock = new object();
		static string s_LoaderRoot;
		static AssetLoader s_Loader;
		static string s_DefaultFor;
		static string s_Default;

		internal static AssetLoader Loader
		{
			get
			{
				lock (s_Lock)
				{
					string root = Root ?? DefaultRoot();
					if (s_Loader == null || s_LoaderRoot != root)
					{
						s_LoaderRoot = root;
						s_Loader = new AssetLoader(new FolderSource(root), false);
					}
					return s_Loader;
				}
			}
		}

		static string DefaultRoot()
		{
			string env = Environment.GetEnvironmentVariable("UNITY_RESOURCES_DIR");
			if (!string.IsNullOrEmpty(env)) return Path.GetFullPath(env);
			string key = Directory.GetCurrentDirectory();
			if (s_Default != null && s_DefaultFor == key) return s_Default;
			string found = null;
			string location = typeof(Resources).Assembly.Location;
			if (!string.IsNullOrEmpty(location))
			{
				string beside = Path.Combine(Path.GetDirectoryName(location), "Resources");
				if (Directory.Exists(beside)) found = beside;
			}
			for (DirectoryInfo d = new DirectoryInfo(key); found == null && d != null; d = d.Parent)
			{
				string src = Path.Combine(d.FullName, "src", "Resources");
				if (Directory.Exists(src)) found = src;
			}
			s_DefaultFor = key;
			return s_Default = found;
		}

		public static T Load<T>(string path) where T : Object { return Loader.Load(path, typeof(T)) as T; }
		public static Object Load(string path) { return Loader.Load(path, typeof(Object)); }

		// Every asset of the type in the folder (and its subfolders), or in the file the path names
		// (an image gives its sprites).
		public static T[] LoadAll<T>(string path) where T : Object { return Loader.LoadAll(path, typeof(T)).Cast<T>().ToArray(); }
		public static Object[] LoadAll(string path) { return Loader.LoadAll(path, typeof(Object)); }
	}
}

/*
 * Opens a web view popup for a fixed page, building the URL from the asset bundle base URL and a
 * per-page relative path.
 */
using UnityEngine;
using Library.DesignPattern;


public class CommonWebView
{
	public enum Type
	{
		UserHelp,
		License,
	}

	private const string DefaultDomain = "http://web.example/app_file/";

	private class TypeData
	{
		public string title;
		public string path;
	}

	/// <summary>
	/// Indexed by casting Type to int, so entries must stay in the same order as the enum.
	/// </summary>
	private static readonly TypeData[] Data = new TypeData[] {
		new TypeData() { title = "ヘルプ",			path = "help/index.html" },
		new TypeData() { title = "ライセンス表記",	path = "license.html" },
	};

	public static void Open(cWebViewPopup popup, Type type)
	{
		TypeData data = Data[(int)type];
		string domain = cSystem.AssetBundleMgr.BaseURL;
		// An empty or null base URL falls back to DefaultDomain.
		if (string.IsNullOrEmpty(domain)) {
			domain = DefaultDomain;
		}
		System.Uri uri = new System.Uri(Utils.PathCombineSlash(domain, data.path));
		popup.Open(uri, data.title);
	}
}

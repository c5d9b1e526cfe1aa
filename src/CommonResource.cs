/*
 * Holds the shared resource paths and two material references, and loads them in two stages:
 * LoadOnInit preloads the click sound effect and LoadOnLoading registers the material pools.
 * PlayClick only works after LoadOnInit, and MaterialRef.Get only after that reference's Load.
 */
using UnityEngine;
using System.IO;


public static class CommonResource
{
	public static void LoadOnInit()
	{
		cSystem.SystemSEMgr.Load(Audio.ClickSePath);
	}

	public static void LoadOnLoading()
	{
		Material.Transparent.Load();
		Material.Solid.Load();
	}

	public static void PlayClick()
	{
		cSystem.SystemSEMgr.Play(Audio.ClickSePath);
	}

	public static class PrefabResourcePath
	{
		public const string GoogleAnalytics = "Prefab/PluginsCopy/GAv4";
		
		/// <summary>
		/// Indexed by an effect number; entry 0 is null, so that index has no prefab to load.
		/// </summary>
		public static readonly string[] AdventureEffect = new string[] {
			null,	// Normal
			"Prefab/Vip/AdvEffect/Heart",
			"Prefab/Vip/AdvEffect/Shine",
			"Prefab/Vip/AdvEffect/Angry",
			"Prefab/Vip/AdvEffect/Laugh",
			"Prefab/Vip/AdvEffect/Sad",
		};
	}

	public static class Audio
	{
		public const string TitleBgmPath = "Prefab/Audio/BGM/bgm_title";
		public const string ClickSePath = "Prefab/Audio/SE/se_click";
	}
	
	public class MaterialRef
	{
		private string path;
		private string name;
		
		public MaterialRef(string path)
		{
			this.path = path;
			this.name = System.IO.Path.GetFileName(path);
		}

		/// <summary>
		/// Registers the full resource path with the object pool, which has to happen before Get
		/// can find the material.
		/// </summary>
		public void Load()
		{
			cSystem.ObjPoolMgr.SetObjectPool(path, false);
		}

		/// <summary>
		/// Looks the material up by file name only, for example "Solid" for Solid's path, under the
		/// fixed "NoneAssetBundle" key.
		/// </summary>
		public UnityEngine.Material Get()
		{
			return cSystem.ObjPoolMgr.GetMaterial("NoneAssetBundle", name);
		}
	}

	public static class Material
	{
		public static readonly MaterialRef Transparent = new MaterialRef("Material/2D/Simple/2D_Simple_Transparent");
		public static readonly MaterialRef Solid = new MaterialRef("Material/2D/Single/Solid");
	}
}

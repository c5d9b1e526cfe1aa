/*
 * Implements iADVResourceLoader for prefabs, images, audio and scripts. Each request name is
 * parsed into a ResourcePath. Internal resources are loaded at once from Resources, so their
 * callbacks run before the call returns. Everything else is requested from the asset bundle
 * manager through a pooled LoadReceiver child object, which holds a typed Loader until the manager
 * notifies it. Every bundle requested is recorded and released when this component is destroyed,
 * unless its name matches KeepAssetBundles.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Library.Common;
using UnityEngine;

/// <summary>
/// VIP 独自の ADV のリソースロードを行うクラス。
/// ゲーム独自の画像や音声の読み込みなどを扱うため、汎用的なものではない。
/// </summary>
[DisallowMultipleComponent]
public class cADVGameResourceLoader : cMonoBehaviourEx, iADVResourceLoader
{
	private const string LoadReceiverParentName	= "LoadReceivers";
	/// <summary>
	/// The pattern is not anchored, so any bundle name containing Android, iOS or core is kept
	/// loaded after destruction.
	/// </summary>
	private const string KeepAssetBundles		= "(Android|iOS|core)";


	private Transform				loadReceiverParent;
	private HashSet<string> usedAssetBundles	= new HashSet<string>();


	protected override void	Awake()
	{
		base.Awake();
		// The receiver parent is looked up by name and created only if absent, so loader instances
		// can share one parent.
		var go = GameObject.Find(LoadReceiverParentName);
		if (go == null)
		{
			go = new GameObject();
			go.name = LoadReceiverParentName;
		}
		this.loadReceiverParent = go.transform;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		
		// Where is lazy, so the filter is applied as the foreach walks the set.
		var unloads = this.usedAssetBundles.Where((n) =>
		{
			return !Regex.IsMatch(n, KeepAssetBundles);
		});
		foreach (var unload in unloads)
		{
			cSystem.AssetBundleMgr.Release(unload, true);
		}
	}



	public void LoadPrefab(string name, Action<GameObject> callback)
	{
		var info = ResourcePath.Create(name);
		if (info.IsInternal())
		{
			var prefab = Resources.Load<GameObject>(name);
			PrefabLoader.Load(prefab, callback, info);
		}
		else
		{
			this.LoadFromAssetBundle<GameObject>(info, new PrefabLoader(info, callback));
		}
	}

	public void LoadImage(string name, Action<Sprite> callback)
	{
		var info = ResourcePath.Create(name);
		// A multi-sprite path loads every sprite in the asset and hands on only the one named by
		// spriteName.
		if (info.IsMultiSprite())
		{
			if (info.IsInternal())
			{
				var sprites = Resources.LoadAll<Sprite>(name);
				MultiImageLoader.Load(sprites, callback, info);
			}
			else
			{
				this.LoadFromAssetBundle<Sprite[]>(info, new MultiImageLoader(info, callback));
			}
		}
		else
		{
			if (info.IsInternal())
			{
				var sprite = Resources.Load<Sprite>(name);
				ImageLoader.Load(sprite, callback, info);
			}
			else
			{
				this.LoadFromAssetBundle<Sprite>(info, new ImageLoader(info, callback));
			}
		}
	}

	public void LoadAudio(string name, Action<string> callback)
	{
		var info = ResourcePath.Create(name);
		if (info.IsInternal())
		{
			// Internal audio is not loaded here. Its name is passed straight to the callback for
			// the audio manager to play.
			callback(info.name);
		}
		else
		{
			// Audio already registered from a bundle skips a second bundle request.
			if (cSystem.AudioMgr.IsRegister(info.name))
			{
				callback(info.name);
			}
			else
			{
				this.LoadFromAssetBundle<GameObject>(info, new AudioLoader(info, callback));
			}
		}
	}

	public void LoadScript(string name, Action<byte[]> callback)
	{
		var info = ResourcePath.Create(name);
		if (info.IsInternal())
		{
			var textAsset = Resources.Load<TextAsset>(name);
			ScriptLoader.Load(textAsset, callback, info);
		}
		else
		{
			this.LoadFromAssetBundle<TextAsset>(info, new ScriptLoader(info, callback));
		}
	}



	/// <summary>
	/// Reuses the first child receiver whose loader is null, meaning idle. Otherwise a new child is
	/// added, so the pool grows to the largest number of loads in flight at once.
	/// </summary>
	private LoadReceiver GetReceiver()
	{
		var childCount = this.loadReceiverParent.childCount;
		for (var i = 0; i < childCount; ++i)
		{
			var rec = this.loadReceiverParent.GetChild(i).GetComponent<LoadReceiver>();
			if (rec != null && rec.loader == null)
			{
				return rec;
			}
		}

		var newGO = new GameObject();
		newGO.AddComponent<LoadReceiver>();
		newGO.SafeSetParent(this.loadReceiverParent);
		return newGO.GetComponent<LoadReceiver>();
	}

	private void LoadFromAssetBundle<T>(ResourcePath info, Loader loader)
	{
		var receiver = this.GetReceiver();
		// The loader is attached before the request so that it is present when the manager
		// notifies the receiver.
		receiver.loader = loader;

		var bundleInfo = cSystem.DatabaseMgr.GetAssetBundleInfo(info.bundleName);
		var config = cAssetBundleManager.tagRequestConfig.Create(bundleInfo.Hash, bundleInfo.CRC);
		cSystem.AssetBundleMgr.RequestLoad<T>(receiver, info.bundleName, info.name, config);

		// Recorded for release in OnDestroy. The set keeps each bundle name once, however many
		// loads used it.
		this.usedAssetBundles.Add(info.bundleName);
	}



	private abstract class LoaderBase<T> : Loader
	{
		protected ResourcePath	path;
		protected Action<T>		callback;
		
		public LoaderBase(ResourcePath path, Action<T> callback)
		{
			this.path		= path;
			this.callback	= callback;
		}
		public string GetName()
		{
			return this.path.ToString();
		}


		/// <summary>
		/// Takes the raw object from the manager. Subclasses cast with as, so a value of the wrong
		/// type becomes null and follows the failure path.
		/// </summary>
		public abstract void Load(object value);
	}

	private class PrefabLoader : LoaderBase<GameObject>
	{
		public PrefabLoader(ResourcePath path, Action<GameObject> callback) : base(path, callback)
		{
		}
		public override void Load(object value)
		{
			Load(value as GameObject, this.callback, this.path);
		}
		public static void Load(GameObject prefab, Action<GameObject> callback, ResourcePath path)
		{
			if (prefab != null)
			{
				callback(prefab);
			}
			else
			{
				Log.Warn("ファイルパスが不正です: " + path.ToString());
				callback(null);
			}
		}
	}

	private class ImageLoader : LoaderBase<Sprite>
	{
		public ImageLoader(ResourcePath path, Action<Sprite> callback) : base(path, callback)
		{
		}
		public override void Load(object value)
		{
			Load(value as Sprite, this.callback, this.path);
		}
		public static void Load(Sprite sprite, Action<Sprite> callback, ResourcePath path)
		{
			if (sprite != null)
			{
				callback(sprite);
			}
			else
			{
				Log.Warn("ファイルパスが不正です: " + path.ToString());
				callback(null);
			}
		}
	}

	private class MultiImageLoader : LoaderBase<Sprite>
	{
		public MultiImageLoader(ResourcePath path, Action<Sprite> callback) : base(path, callback)
		{
		}
		public override void Load(object value)
		{
			Load(value as Sprite[], this.callback, this.path);
		}
		public static void Load(Sprite[] sprites, Action<Sprite> callback, ResourcePath path)
		{
			if (sprites != null)
			{
				// Array.Find returns the first sprite with that name, or null.
				var sprite = Array.Find(sprites, (s) => { return s.name == path.spriteName; });
				if (sprite != null)
				{
					callback(sprite);
				}
				else
				{
					Log.Warn("スプライト名が不正です: " + path.ToString());
					callback(null);
				}
			}
			else
			{
				Log.Warn("ファイルパスが不正です: " + path.ToString());
				callback(null);
			}
		}
	}

	private class AudioLoader : LoaderBase<string>
	{
		public AudioLoader(ResourcePath path, Action<string> callback) : base(path, callback)
		{
		}
		public override void Load(object value)
		{
			Load(value as GameObject, this.callback, this.path);
		}
		public static void Load(GameObject go, Action<string> callback, ResourcePath path)
		{
			if (go != null)
			{
				// Audio bundles hold a GameObject with an AudioSource. It is registered directly,
				// and its name is what callers then play.
				var source = go.GetComponent<AudioSource>();
				if (source != null)
				{
					cSystem.AudioMgr.RegisterDirect(source);
					callback(source.name);
				}
				else
				{
					Log.Warn("AudioSource が存在しません: " + path.ToString());
					callback(null);
				}
			}
			else
			{
				Log.Warn("ファイルパスが不正です: " + path.ToString());
				callback(null);
			}
		}
	}

	private class ScriptLoader : LoaderBase<byte[]>
	{
		public ScriptLoader(ResourcePath path, Action<byte[]> callback) : base(path, callback)
		{
		}
		public override void Load(object value)
		{
			Load(value as TextAsset, this.callback, this.path);
		}
		public static void Load(TextAsset textAsset, Action<byte[]> callback, ResourcePath path)
		{
			if (textAsset != null)
			{
				callback(textAsset.bytes);
			}
			else
			{
				Log.Warn("ファイルパスが不正です: " + path.ToString());
				callback(null);
			}
		}
	}

	private class LoadReceiver : cMonoBehaviourEx
	{
		public Loader loader;

		
		/// <summary>
		/// Handles the asset bundle manager's messages. A loaded asset goes to the loader as the
		/// first argument, and a connection error goes to it as null.
		/// </summary>
		public override bool Notify(cMonoBehaviourEx subject)
		{
			if (this.loader == null)
			{
				Log.Error("loader is null");
				return base.Notify(subject);
			}


			Utils.EachSubject<cAssetBundleManager>(subject, (data) =>
			{
				switch (data.Command)
				{
					case cnxDefine.eSendType.GetAssetBundle:
					{
						this.loader.Load(data.Argument[0]);
						break;
					}
					case cnxDefine.eSendType.ConnectError:
					{
						Log.Warn(this.loader.GetName() + " load failed");
						this.loader.Load(null);
						break;
					}
					default:
					{
						break;
					}
				}
			});
			// Clearing the loader returns this receiver to the pool used by GetReceiver.
			this.loader = null;
			return base.Notify(subject);
		}
	}

	private interface Loader
	{
		void	Load(object value);
		string	GetName();
	}
}

using System;
using System.Collections.Generic;
using UnityEngine;
using Library.Common;
using Library.DesignPattern;

/// <summary>
/// アセットバンドル管理: downloads bundles through cConnectionManager (WWW.LoadFromCacheOrDownload
/// with the manifest's hash and CRC), keeps the loaded ones with a reference count, and hands the
/// requested asset to the requester as GetAssetBundle, or ConnectError / ConnectTimeOut with the
/// asset name as the second argument. Requests are answered one at a time, in request order.
/// </summary>
[AddComponentMenu("Scripts/Manager/AssetBundleManager")]
public class cAssetBundleManager : cSingleton<cAssetBundleManager>
{
	/// <summary>
	/// Where a request goes in the queue: the interrupting modes go before the requests that have
	/// not started yet, the others at the end.
	/// </summary>
	public enum eInterruptMode
	{
		None = 0,
		CONTINUE = None,
		Through = None,
		Simple = 1,
		INTERRUPT = Simple,
		Transit = Simple,
		NextConnect = Simple,
	}

	/// <summary>
	/// How a bundle is requested.
	/// </summary>
	public class tagRequestConfig
	{
		public Hash128 Hash;
		public uint CRC;
		public eInterruptMode Interrupt = eInterruptMode.None;
		/// Hands over every sub-asset (UnityEngine.Object[]) instead of the asset.
		public bool IsRetrieveAllSubAsset;
		/// Seconds before a download times out; -1 for no limit.
		public float TimeOutDelta = cConnectionItem.TIME_OUT_NONE;

		public static tagRequestConfig Create(Hash128 hash, uint crc)
		{
			return new tagRequestConfig { Hash = hash, CRC = crc };
		}
	}

	class cRequest
	{
		public cMonoBehaviourEx Observer;
		public string BundleName;
		public string AssetName;
		public string SubAssetName;
		public Type AssetType;
		public tagRequestConfig Config;
		/// The connection downloading the bundle.
		public cConnectionItem Item;
		/// Only fetches the bundle into the cache.
		public bool DownloadOnly { get { return AssetType == null; } }
	}

	class cBundle
	{
		public AssetBundle Bundle;
		public int ReferenceCount;
	}

	List<cRequest> m_Requests = new List<cRequest>();
	Dictionary<string, cBundle> m_Bundles = new Dictionary<string, cBundle>();
	cRequest m_Downloading;
	cRequest m_LastFailed;

	/// Address of the resource server; the bundles are at BaseURL/platform/name.
	public string BaseURL { get; set; }

	/// Requests not answered yet.
	public int RequestCount { get { return m_Requests.Count; } }

	/// <summary>
	/// Downloads the bundle into the cache without keeping it loaded.
	/// </summary>
	public void RequestLoad(string bundleName, tagRequestConfig config)
	{
		AddRequest(new cRequest { BundleName = bundleName, Config = config });
	}

	public void RequestLoad<T>(cMonoBehaviourEx observer, string bundleName, string assetName, tagRequestConfig config)
	{
		RequestLoad(observer, bundleName, assetName, typeof(T), config);
	}

	/// <summary>
	/// Hands over the sub-asset of that name (a sprite of a sprite sheet).
	/// </summary>
	public void RequestLoad<T>(cMonoBehaviourEx observer, string bundleName, string assetName, string subAssetName, tagRequestConfig config)
	{
		AddRequest(new cRequest { Observer = observer, BundleName = bundleName, AssetName = assetName, SubAssetName = subAssetName, AssetType = typeof(T), Config = config });
	}

	public void RequestLoad(cMonoBehaviourEx observer, string bundleName, string assetName, Type type, tagRequestConfig config)
	{
		AddRequest(new cRequest { Observer = observer, BundleName = bundleName, AssetName = assetName, AssetType = type ?? typeof(UnityEngine.Object), Config = config });
	}

	/// <summary>
	/// Requests handed out for the bundle that have not been released; 0 when it is not loaded.
	/// </summary>
	public int GetReferenceCount(string bundleName)
	{
		cBundle bundle;
		return m_Bundles.TryGetValue(bundleName, out bundle) ? bundle.ReferenceCount : 0;
	}

	/// <summary>
	/// Gives back one reference; the bundle is unloaded at zero, or at once when forced.
	/// </summary>
	public void Release(string bundleName, bool force)
	{
		cBundle bundle;
		if (string.IsNullOrEmpty(bundleName) || !m_Bundles.TryGetValue(bundleName, out bundle)) return;
		bundle.ReferenceCount--;
		if (!force && 0 < bundle.ReferenceCount) return;
		bundle.Bundle.Unload(false);
		m_Bundles.Remove(bundleName);
	}

	/// <summary>
	/// Unloads every bundle and forgets the requests.
	/// </summary>
	public void DisposeAll()
	{
		foreach (var bundle in m_Bundles.Values) bundle.Bundle.Unload(false);
		m_Bundles.Clear();
		m_Requests.Clear();
		m_Downloading = null;
		m_LastFailed = null;
	}

	/// <summary>
	/// Sends the request that failed last again, before the others.
	/// </summary>
	public void RetryLastConnect()
	{
		if (m_LastFailed == null) return;
		m_LastFailed.Item = null;
		m_Requests.Insert(0, m_LastFailed);
		m_LastFailed = null;
	}

	void AddRequest(cRequest request)
	{
		if (request.Config == null) request.Config = new tagRequestConfig();
		if (request.Config.Interrupt == eInterruptMode.None)
		{
			m_Requests.Add(request);
			return;
		}
		int index = m_Requests.IndexOf(m_Downloading) + 1;
		m_Requests.Insert(index, request);
	}

	protected override void Update()
	{
		base.Update();

		// Answers the requests whose bundle is loaded, in order, until one needs a download.
		while (m_Downloading == null && m_Requests.Count > 0)
		{
			cRequest request = m_Requests[0];
			if (m_Bundles.ContainsKey(request.BundleName) && !request.DownloadOnly)
			{
				m_Requests.RemoveAt(0);
				Deliver(request);
				continue;
			}
			m_Downloading = request;
			cSystem.ConnectMgr.ReserveRequest(this, request.Config.Interrupt != eInterruptMode.None, request.Config.TimeOutDelta);
		}
	}

	public override bool Notify(cMonoBehaviourEx subject)
	{
		var item = subject as cConnectionItem;
		cRequest request = m_Downloading;
		if (item != null && request != null && (request.Item == null || request.Item == item))
		{
			item.EachSubject<cConnectionItem>(data =>
			{
				switch (data.Command)
				{
				case cnxDefine.eSendType.ConnectBegin:
					request.Item = item;
					string url = Utils.PathCombineSlash(BaseURL, cSystem.GetPlatformName(), request.BundleName);
					item.CreateLoadFromCacheOrDownload(url, request.Config.Hash, request.Config.CRC);
					break;
				case cnxDefine.eSendType.ConnectFinished:
					Downloaded(request, data[0] as WWW);
					break;
				case cnxDefine.eSendType.ConnectError:
				case cnxDefine.eSendType.ConnectTimeOut:
					Failed(request, data.Command, data[0] as string ?? "time out");
					break;
				}
			});
		}
		return base.Notify(subject);
	}

	void Downloaded(cRequest request, WWW www)
	{
		AssetBundle bundle = www != null ? www.assetBundle : null;
		if (bundle == null)
		{
			Failed(request, cnxDefine.eSendType.ConnectError, www != null && !string.IsNullOrEmpty(www.error) ? www.error : "not an asset bundle");
			return;
		}
		m_Downloading = null;
		m_Requests.Remove(request);
		if (request.DownloadOnly)
		{
			bundle.Unload(false);
			return;
		}
		m_Bundles[request.BundleName] = new cBundle { Bundle = bundle };
		Deliver(request);
	}

	void Failed(cRequest request, cnxDefine.eSendType command, string error)
	{
		Log.Warn("[ASSETBUNDLE] " + request.BundleName + " : " + error);
		m_Downloading = null;
		m_Requests.Remove(request);
		m_LastFailed = request;
		// A download of its own has no requester: the scene shows the error and can retry.
		cMonoBehaviourEx target = request.Observer ? request.Observer : cSystem.SceneCtrl.Scene;
		Send(target, command, error, request.AssetName ?? request.BundleName);
	}

	void Deliver(cRequest request)
	{
		cBundle bundle = m_Bundles[request.BundleName];
		bundle.ReferenceCount++;
		AssetBundle assetBundle = bundle.Bundle;
		if (request.Config.IsRetrieveAllSubAsset)
		{
			Send(request.Observer, cnxDefine.eSendType.GetAssetBundle, assetBundle.LoadAssetWithSubAssets(request.AssetName, request.AssetType));
			return;
		}
		if (request.AssetType.IsArray)
		{
			// An array type asks for the asset's sub-assets of the element type, as one array.
			Type element = request.AssetType.GetElementType();
			UnityEngine.Object[] subs = assetBundle.LoadAssetWithSubAssets(request.AssetName, element);
			Array array = Array.CreateInstance(element, subs.Length);
			Array.Copy(subs, array, subs.Length);
			Send(request.Observer, cnxDefine.eSendType.GetAssetBundle, new object[] { array });
			return;
		}
		UnityEngine.Object asset = null;
		if (string.IsNullOrEmpty(request.SubAssetName))
		{
			asset = assetBundle.LoadAsset(request.AssetName, request.AssetType);
		}
		else
		{
			foreach (var sub in assetBundle.LoadAssetWithSubAssets(request.AssetName, request.AssetType))
				if (sub.name == request.SubAssetName) { asset = sub; break; }
		}
		Send(request.Observer, cnxDefine.eSendType.GetAssetBundle, asset);
	}

	void Send(cMonoBehaviourEx target, cnxDefine.eSendType command, params object[] args)
	{
		ClearObserver();
		AttachObserver(target);
		m_pSubjectData.Add(command, args);
		SendSubject();
		ClearObserver();
	}
}

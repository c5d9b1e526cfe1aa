/*
 * Loads a list of sprites from an asset bundle one request at a time and hands them to the sibling
 * cTweenAnime as its frames. Initialize records the Graphic's alpha in FinishedAlpha and hides the
 * graphic while it has no image. LoadObject sends the request for the first sprite name, and each
 * GetAssetBundle notification appends its result to m_LoadedSprite and requests the next name
 * until the list length matches m_GraphicInfo. The loaded sprites then go to the tween,
 * IsLoadFinished is set, and the next LoadObject pass restores the stored alpha.
 */
using Library.Common;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 指定アニメーションの生成と設定
/// </summary>
[RequireComponent(typeof(cTweenAnime))]
[RequireComponent(typeof(Image))]
[AddComponentMenu("Unsetting/cGraphicAnimeAutoBind")]
public sealed class cGraphicAnimeAutoBind : cAutoBind
{
	#region プロパティ
	/// <summary>
	/// アセット名
	/// </summary>
	public string AssetName
	{
		get { return m_AssetName; }
		set { m_AssetName = value; }
	}

	/// <summary>
	/// 初期化直後、透過させた状態にするか
	/// </summary>
	public bool ForceAwakeAlphaOff
	{
		private get { return m_ForceAwakeAlphaOFF; }
		set { m_ForceAwakeAlphaOFF = value; }
	}

	/// <summary>
	/// ロードを強制中断させるか(他のＵＩからアクセスされた場合、ＯＮになります)
	/// </summary>
	public bool InterruptLoad
	{
		set { m_InterruptLoad = value; }
	}

	/// <summary>
	/// ロード済みフラグ
	/// </summary>
	public bool IsLoad { get; set; }

	/// <summary>
	/// fadeを考慮した元の値
	/// </summary>
	public float FinishedAlpha { private get; set; }

	/// <summary>
	/// スプライト名
	/// </summary>
	public string[] SpriteNames
	{
		// Builds a new array on every read; with no graphic info it returns an empty array.
		get
		{
			List<string> name = new List<string>();

			if (m_GraphicInfo != null)
			{
				foreach (var info in m_GraphicInfo)
				{
					name.Add(info.SpriteName);
				}
			}

			return name.ToArray();
		}
		set
		{
			// A null array leaves the current entries untouched; any other array replaces all of
			// them, dropping Image references held by the old entries.
			if (value == null)
				return;

			m_GraphicInfo = new cGraphicInfo[value.Length];

			for (int i = 0; i < value.Length; i++)
			{
				m_GraphicInfo[i]            = new cGraphicInfo();
				m_GraphicInfo[i].SpriteName = value[i];
			}
		}
	}
	#endregion

	#region クラス(公開)
	/// <summary>
	/// cGraphicAnimeAutoBind cGraphicInfo情報
	/// </summary>
	[System.Serializable]
	public sealed class cGraphicInfo
	{
		/// <summary>
		/// Image
		/// </summary>
		public Image SpriteData { get; set; }

		/// <summary>
		/// スプライト名
		/// </summary>
		public string SpriteName
		{
			get { return m_SpriteName; }
			set { m_SpriteName = value; }
		}

		[SerializeField] private string m_SpriteName;
	}
	#endregion

	#region 変数
	[SerializeField] private bool m_SyncNativeSize;		            //! 画像情報にサイズを同期させるか
	[SerializeField] private cGraphicInfo[] m_GraphicInfo;			//! 画像情報
	[SerializeField] private bool m_ForceAwakeAlphaOFF;				//! アタッチ直後から透過させるか
	[SerializeField] private bool m_InterruptLoad;					//! ロードを強制的に中断させるか
	#endregion

	#region 変数(非公開)
	/// <summary>
	/// Filled in reply order, so its count is always the index of the next sprite name to request.
	/// </summary>
	private List<Sprite> m_LoadedSprite = new List<Sprite>();//! ロード済みスプライト
	#endregion

	#region 関数
	/// <summary>
	/// 初期化
	/// </summary>
	protected override void Start()
	{
		base.Start();
		Initialize();
	}

	/// <summary>
	/// 初期化
	/// </summary>
	public void Initialize()
	{
		// 初期化済みならブレイク
		if (IsLoad)
			return;
		else
			IsLoad = true;

		//! 画像の取得
		var graphic  = GetComponent<Graphic>();
		// The RequireComponent(Image) attribute means a Graphic is normally present here.
		var color    = graphic.color;
		// Stored before any change so that Restore and LoadObject can bring back the designer's
		// alpha; for example 0.8 is hidden as 0 during loading and returns to 0.8 afterwards.
		FinishedAlpha   = color.a;

		// スプライト非存在時でも透過しておく(初期化直後限定)
		if ((graphic is Image && (graphic as Image).sprite == null) ||
			(graphic is RawImage && (graphic as RawImage).texture == null) || m_ForceAwakeAlphaOFF)
		{
			// Only alpha is cleared; the colour channels keep their values.
			color.a = 0.0f;
		}

		graphic.color = color;
	}
	#endregion

	#region 関数(公開)
	/// <summary>
	/// 画像描画
	/// </summary>
	public void Restore()
	{
		// Puts back only the alpha saved by Initialize; sprites and tween data are not touched.
		var graphic     = GetComponent<Graphic>();
		var color       = graphic.color;
		color.a         = FinishedAlpha;
		graphic.color   = color;
	}

	/// <summary>
	/// バインド
	/// </summary>
	protected override bool LoadObject()
	{
		// A true result from the base means the bind is already done, so nothing below runs.
		if (base.LoadObject())
			return true;

		// While the base reports a wait, no request is sent and the bind stays unfinished.
		if (IsWaitLoad)
			return false;

		// Guarded so the first request is issued once; the requests for later names are sent from
		// Notify.
		if (!m_RequestObject)
		{
			//! ロード済みスプライトのクリア
			m_LoadedSprite.Clear();

            //! アセットバンドルの検索
            var assetBundleInfo = cSystem.DatabaseMgr.GetAssetBundleInfo(m_AssetBundleName);
            // The first request needs a known bundle and at least one sprite name. Otherwise only
            // a warning is logged, and because m_RequestObject is still set below, later passes
            // send nothing.
            if (assetBundleInfo != null && m_GraphicInfo != null && m_GraphicInfo.Length > 0)
            {
                var config          = cAssetBundleManager.tagRequestConfig.Create(assetBundleInfo.Hash, assetBundleInfo.CRC);
                config.Interrupt    = (m_InterruptLoad ? cAssetBundleManager.eInterruptMode.INTERRUPT : cAssetBundleManager.eInterruptMode.CONTINUE);

                // Requests only the first name; the chain for the rest continues in Notify.
                cSystem.AssetBundleMgr.RequestLoad<Sprite>(this, m_AssetBundleName, m_AssetName, m_GraphicInfo[0].SpriteName, config);
            }
			else
			{
				Log.Warn("[WARNING] cGraphicAnimeAutoBind => " + m_AssetBundleName + "の" + m_AssetName + "が読み込めません。(" + cUtility.GetHierarchyName(this) + ")");
			}

			m_RequestObject = true;
		}

		if (IsLoadFinished)
		{
			// shaderを取得し直す
			var material	= GetComponent<Graphic>().material;

			if (material != null)
			{
				// Looks the shader up again by its own name and assigns the result back to the
				// material.
				material.shader = Shader.Find(material.shader.name);
			}

			var graphic     = GetComponent<Graphic>();
			var color       = graphic.color;
			// Brings the alpha back to FinishedAlpha so the animated graphic becomes visible once
			// loading is finished.
			color.a         = FinishedAlpha;
			graphic.color   = color;

			return true;
		}

		return false;
	}

    /// <summary>
    /// Static化
    /// </summary>
    public static cGraphicAnimeAutoBind Create(Component cmp, string asset_bundle_name, string asset_name, string[] sprite_name)
    {
        return cmp == null ? null : Create(cmp.gameObject, asset_bundle_name, asset_name, sprite_name);
    }

    /// <summary>
    /// Static化
    /// </summary>
    public static cGraphicAnimeAutoBind Create(GameObject go, string asset_bundle_name, string asset_name, string[] sprite_name)
    {
        if (go == null)
        {
            return null;
        }

        var anim_bind = go.GetComponent<cGraphicAnimeAutoBind>();
        if (anim_bind != null)
        {
            // FinishedAlpha is only recorded by Initialize, so Restore is called only on a binder
            // that has been initialized.
            if (anim_bind.IsLoad) anim_bind.Restore();
            GameObject.Destroy(anim_bind);
        }

        // With no bundle name the graphic is made fully transparent and no binder is attached, so
        // null is returned.
        if (string.IsNullOrEmpty(asset_bundle_name))
        {
            var graphic	= go.GetComponent<Graphic>();
            var color   = graphic.color;
            color.a     = 0.0f;
            graphic.color = color;

            anim_bind = null;
        }
        else
        {
            anim_bind                       = go.AddComponent<cGraphicAnimeAutoBind>();
            anim_bind.AssetBundleName       = asset_bundle_name;
            anim_bind.AssetName             = asset_name;
            anim_bind.SpriteNames            = sprite_name;
            // Binders made through Create always use interrupt mode and have AutoSync turned off.
            anim_bind.InterruptLoad         = true;
            anim_bind.AutoSync				= false;

            //! 初期化
            anim_bind.Initialize();
        }

        return anim_bind;
    }
    #endregion

    #region 関数(プロトコル)
    /// <summary>
    /// 通知を受け取る
    /// </summary>
    public override bool Notify(cMonoBehaviourEx subject)
    {
        // Uses Unity's overloaded equality, which is true when this component has already been
        // destroyed.
        if (this == null)
            return false;

        if (subject && subject.SubjectData != null)
        {
            if (subject is cAssetBundleManager)
            {
                // Each entry is handled in turn, so one notification holding several
                // GetAssetBundle entries advances the sprite list several steps.
                for (int i = 0; i < subject.SubjectData.Count(); ++i)
                {
                    switch (subject.SubjectData[i].Command)
                    {
                        case cnxDefine.eSendType.GetAssetBundle:
                            var cTween  = m_pInfo.GetScript<cTweenAnime>();

                            //! Spriteの設定
                            if (subject.SubjectData[i].Argument != null  && subject.SubjectData[i].Argument.Length > 0 &&
                                subject.SubjectData[i].Argument[0] is Sprite)
                            {
                                // A reply that is not a sprite adds an empty placeholder, so the
                                // count still moves on to the next name.
                                m_LoadedSprite.Add(subject.SubjectData[i].Argument[0] as Sprite);
                            }
                            else
                            {
                                Log.Warn("[WARNING] " + m_AssetBundleName + "の" + m_AssetName + "がSprite情報を保持していません。");
                                m_LoadedSprite.Add(null);
                            }

                            //! 読みきっていないなら、もう一度ロード
                            if (m_LoadedSprite.Count != m_GraphicInfo.Length)
                            {
                                //! アセットバンドルの検索
                                var assetBundleInfo = cSystem.DatabaseMgr.GetAssetBundleInfo(m_AssetBundleName);
                                // When the bundle lookup returns null here, nothing more is
                                // requested and IsLoadFinished is not set.
                                if (assetBundleInfo != null)
                                {
                                    var config          = cAssetBundleManager.tagRequestConfig.Create(assetBundleInfo.Hash, assetBundleInfo.CRC);
                                    config.Interrupt    = (m_InterruptLoad ? cAssetBundleManager.eInterruptMode.INTERRUPT : cAssetBundleManager.eInterruptMode.CONTINUE);

                                    cSystem.AssetBundleMgr.RequestLoad<Sprite>(this, m_AssetBundleName, m_AssetName, m_GraphicInfo[m_LoadedSprite.Count].SpriteName, config);
                                }
                            }
                            else
                            {
                                // Null placeholders are filtered out, so the tween receives only
                                // the sprites that actually arrived, possibly fewer than the names
                                // or none.
                                cTween.SetSpriteData(m_LoadedSprite.FindAll(s => s != null).ToArray());

                                // The next LoadObject pass sees this flag, re-resolves the shader
                                // and restores the alpha.
                                IsLoadFinished = true;
                                if (m_OnLoadFinished != null)
                                    m_OnLoadFinished();

                                if (m_OnLoadFinishedEditor != null)
                                    m_OnLoadFinishedEditor.Invoke();
                            }
                            break;

                        // Connection errors and time-outs fall through without setting
                        // IsLoadFinished.
                        case cnxDefine.eSendType.ConnectError:
                            // 通信エラー時
                            break;

                        case cnxDefine.eSendType.ConnectTimeOut:
                            // 通信タイムアウト時
                            break;
                    }
                }
            }
        }

        // The base Notify runs after every notification, whether or not it came from the asset
        // bundle manager.
        return base.Notify(subject);
    }
    #endregion
}

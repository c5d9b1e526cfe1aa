/*
 * Loads one image from an asset bundle into the Image or RawImage on the same GameObject: a Sprite
 * for an Image, picked by SpriteName when one is set, or a Texture for a RawImage. Initialize
 * first puts the shared transparent placeholder on the graphic. LoadObject then sends one request,
 * whose kind GetLoadObjectType chooses. Notify assigns the returned asset, re-resolves the
 * material's shader, sets IsLoadFinished and fires the finish callbacks. Create replaces an
 * existing binder on the object or, with an empty bundle name, leaves just the placeholder image.
 */
using Library.Common;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 画像の生成と設定を行う
/// </summary>
[AddComponentMenu("Scripts/Behaviour/Common/Binder/GraphicAutoBind")]
[RequireComponent(typeof(Graphic))]
public class cGraphicAutoBind : cAutoBind
{
	#region 列挙型
	private enum eLoadType
	{
		Error,
		Sprite,
		Texture
	}
	#endregion

	#region 変数
	[SerializeField]  private string m_SpriteName               = string.Empty; //! スプライトの名前
	[SerializeField] private bool m_SyncNativeSize;		                        //! 画像情報にサイズを同期させるか
	[SerializeField] private bool m_ForceAwakeAlphaOFF;						    //! アタッチ直後から透過させるか
	[SerializeField] private bool m_InterruptLoad;								//! ロードを強制的に中断させるか
	#endregion

	#region 変数(非公開)
	private bool m_LoadMultiSprite;												//! 複数スプライトから設定を行うかどうか
	private Graphic m_Data;														//! 画像情報
	#endregion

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
    /// スプライトの名前
    /// </summary>
	public string SpriteName
	{
		get { return m_SpriteName; }
		set
        {
            m_SpriteName        = value;
            m_LoadMultiSprite   = !string.IsNullOrEmpty(value);
        }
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
	/// 画像情報
	/// </summary>
	private Graphic Data
	{
		get
		{
			// Unity's overloaded null check treats a destroyed Graphic as null, so it is fetched
			// again.
			if (null != m_Data)
				return m_Data;

			m_Data = GetComponent<Graphic>();

			return m_Data;
		}
	}
	#endregion

	#region 関数
	/// <summary>
	/// 初期化
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
	}

	/// <summary>
	/// 初期化
	/// </summary>
	protected override void Start()
	{
		base.Start();
		Initialize();
	}

	/// <summary>
	/// 可用時
	/// </summary>
	protected void OnEnable()
	{
		// 初期化されていないならば
		if (!IsLoad)
		{
			// OnEnable runs before Start on first activation, so initialization normally happens
			// here; Start then calls base.Start a second time, while Initialize returns at once
			// because IsLoad is set.
			base.Start();
			Initialize();
		}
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
		
		// The placeholder replaces whatever image the component had, so the previous picture is
		// not shown while the load is pending.
		var graphic = Data;
		
		// スプライト非存在時でも透過しておく(初期化直後限定)
		if (graphic is Image)
		{
			(graphic as Image).sprite = cSystem.TransparencyImage.Sprite;
		}
		else if (graphic is RawImage)
		{
			(graphic as RawImage).texture = cSystem.TransparencyImage.Texture;
		}
		else
		{
			// An unknown Graphic type keeps its image; IsLoad is still set, so this is not
			// retried.
			Log.Warn("[WARNING] cGraphicAutoBind => 不明なGraphic情報です (" + graphic + ")");
		}

		m_LoadMultiSprite = !string.IsNullOrEmpty(m_SpriteName);
	}
	#endregion

	#region 関数(公開)
	/// <summary>
	/// 画像描画
	/// </summary>
	public void Restore()
	{
	}

	/// <summary>
	/// バインド
	/// </summary>
	protected override bool LoadObject()
	{
		if (base.LoadObject())
			return true;

		if (IsWaitLoad)
			return false;

		// Chosen from which component m_pInfo finds; an Image takes precedence over a RawImage.
		var load_type	= GetLoadObjectType();

		if (!m_RequestObject)
		{
			//! アセットバンドルの検索
            var assetBundleInfo = cSystem.DatabaseMgr.GetAssetBundleInfo(m_AssetBundleName);
            if (assetBundleInfo != null)
            {
                var config          = cAssetBundleManager.tagRequestConfig.Create(assetBundleInfo.Hash, assetBundleInfo.CRC);
                config.Interrupt    = (m_InterruptLoad ? cAssetBundleManager.eInterruptMode.INTERRUPT : cAssetBundleManager.eInterruptMode.CONTINUE);
                
                // 読み込みタイプ別
                switch (load_type)
				{
					case eLoadType.Sprite:
						// For Images the request also carries SpriteName, which Create leaves at
						// its default unless a name is given.
						cSystem.AssetBundleMgr.RequestLoad<Sprite>(this, m_AssetBundleName, m_AssetName, SpriteName, config);
						break;

					case eLoadType.Texture:
						// RawImage requests carry no sprite name.
						cSystem.AssetBundleMgr.RequestLoad<Texture>(this, m_AssetBundleName, m_AssetName, config);
						break;

					default:
						// 対象が存在しない場合
						Log.Error("[ERROR] cGraphicAutoBind => 読み込めるタイプが存在しません。 (" + m_AssetBundleName + " / " + m_AssetName + ")");
						// Returning true ends the bind as done without any request, without
						// setting IsLoadFinished and without calling the finish callbacks.
						return true;
				}
			}
			else
			{
				// With an unknown bundle only a warning is logged; m_RequestObject is still set
				// below, so no request is ever sent and IsLoadFinished stays false.
				Log.Warn("[WARNING] cGraphicAutoBind => " + m_AssetBundleName + "の" + m_AssetName + "が読み込めません。(" + cUtility.GetHierarchyName(this) + ")");
			}

			m_RequestObject = true;
		}

		if (IsLoadFinished)
		{
			return true;
		}

		return false;
	}

	//************************************************************************//
	/// <summary>
	/// Static化
	/// </summary>
	public static cGraphicAutoBind Create(Component cmp, cnxDefine.cAssetBundleInfo info)
	{
		return info == null ? null : Create(cmp, info.AssetBundle, info.Asset, null);
	}
	
	/// <summary>
	/// Static化
	/// </summary>
	public static cGraphicAutoBind Create(GameObject cmp, cnxDefine.cAssetBundleInfo info)
	{
		return info == null ? null : Create(cmp, info.AssetBundle, info.Asset, null);
	}

	/// <summary>
	/// Static化
	/// </summary>
	public static cGraphicAutoBind Create(Component cmp, string asset_bundle_name, string asset_name, string sprite_name = null)
	{
		return cmp == null ? null : Create(cmp.gameObject, asset_bundle_name, asset_name, sprite_name);
	}

	/// <summary>
	/// Static化
	/// </summary>
	public static cGraphicAutoBind Create(GameObject go, string asset_bundle_name, string asset_name, string sprite_name = null)
	{
		if (go == null)
		{
			return null;
		}

		var anim_bind = go.GetComponent<cGraphicAutoBind>();
		if (anim_bind != null)
		{
			anim_bind.Restore();
			GameObject.Destroy(anim_bind);
		}

		// With no bundle name the transparent placeholder goes onto the graphic and null is
		// returned.
		if (string.IsNullOrEmpty(asset_bundle_name))
		{
			var graphic	= go.GetComponent<Graphic>();

			if (graphic is Image)
			{
				(graphic as Image).sprite = cSystem.TransparencyImage.Sprite;
			}
			else if (graphic is RawImage)
			{
				(graphic as RawImage).texture = cSystem.TransparencyImage.Texture;
			}
			else
			{
				Log.Warn("[WARNING] cGraphicAutoBind => 不明なGraphic情報です (" + graphic + ")");
			}

			anim_bind = null;
		}
		else
		{
            anim_bind = go.AddComponent<cGraphicAutoBind>();
            anim_bind.AssetBundleName = asset_bundle_name;
			anim_bind.AssetName	= asset_name;
			// Only a non-null name is applied, so passing null keeps the empty default.
			if (sprite_name != null) anim_bind.SpriteName = sprite_name;
			anim_bind.InterruptLoad = true;
			anim_bind.AutoSync = false;
		}

		return anim_bind;
	}
	#endregion

	#region 関数 (ロードオブジェクトのタイプを取得)
	private eLoadType GetLoadObjectType()
	{
		// Looked up through m_pInfo rather than Data; Image is tested first, so an object holding
		// both counts as a Sprite load.
		var img_data	= m_pInfo.GetScript<Image>();

		if (img_data != null)
		{
			return eLoadType.Sprite;
		}

		var raw_data	= m_pInfo.GetScript<RawImage>();
		
		if (raw_data != null)
		{
			return eLoadType.Texture;
		}

		return eLoadType.Error;
	}
	#endregion

	#region 関数(プロトコル)
	/// <summary>
	/// 通知を受け取る
	/// </summary>
	public override bool Notify(cMonoBehaviourEx subject)
	{
		if (this == null)
			return false;
		
		if (subject && subject.SubjectData != null)
		{
			if (subject is cAssetBundleManager)
			{
				for (int i = 0; i < subject.SubjectData.Count(); ++i)
				{
					switch (subject.SubjectData[i].Command)
					{
						case cnxDefine.eSendType.GetAssetBundle:
                            
                            // Without a Graphic the asset is dropped, but the load is still marked
                            // finished and both callbacks still fire.
                            if (Data)
							{
								var load_type = GetLoadObjectType();

								switch (load_type)
								{
									case eLoadType.Sprite:
										var comp = Data as Image;

										//! Spriteの設定
										if (comp != null &&
											subject.SubjectData[i].Argument != null  && subject.SubjectData[i].Argument.Length > 0 &&
											subject.SubjectData[i].Argument[0] is Sprite)
										{
											comp.sprite = subject.SubjectData[i].Argument[0] as Sprite;
										}
										else
										{
											// On a mismatch the transparent placeholder set in
											// Initialize stays on the Image.
											Log.Warn("[WARNING] ImageにSpriteを設定できませんでした。(" + AssetBundleName + " : " + AssetName + " : " + SpriteName + ")");
										}
										break;

									case eLoadType.Texture:
										var raw_comp = Data as RawImage;

										//! Textureの設定
										if (raw_comp != null &&
											subject.SubjectData[i].Argument != null && subject.SubjectData[i].Argument.Length > 0 &&
											subject.SubjectData[i].Argument[0] is Texture)
										{
											raw_comp.texture = subject.SubjectData[i].Argument[0] as Texture;
										}
										else
										{
											Log.Warn("[WARNING] RawImageにTextureを設定できませんでした。(" + AssetBundleName + " : " + AssetName + ")");
										}
										break;
								}

								var material = Data.material;
								if (Data.material != null && Data.material.shader != null)
								{
									// Replaces the material's shader with the one Shader.Find
									// returns for the same name.
									Data.material.shader = Shader.Find(Data.material.shader.name);
								}
							}

							// Set for every GetAssetBundle entry, whether or not the asset could
							// be assigned.
							IsLoadFinished = true;

							if (m_OnLoadFinished != null)
								m_OnLoadFinished();

							if (m_OnLoadFinishedEditor != null)
								m_OnLoadFinishedEditor.Invoke();

                            break;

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

		return base.Notify(subject);
    }
	#endregion
}

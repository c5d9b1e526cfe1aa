/*
 * Assigns a RuntimeAnimatorController taken from the object pool manager to the Animator on the
 * same GameObject, looked up by bundle name and asset name. The static Create overloads replace
 * any binder already on the target and store the names. The first Update then calls SetAnimator
 * exactly once. On success it fires the inspector event, then the code callback, and destroys this
 * component. On failure it fires the error callback and stays attached but inert, because
 * m_LoadEnd is set either way.
 */
using UnityEngine;
using UnityEngine.Events;
using Library.Common;
using System;

/// <summary>
/// アニメーターの設定を行う
/// </summary>
[AddComponentMenu("Scripts/Behaviour/Common/Binder/AnimatorPoolAutoBind")]
[RequireComponent(typeof(Animator))]
public sealed class cAnimatorPoolAutoBind : cMonoBehaviourEx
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
	/// <summary>
	/// Inspector-assigned event; on a successful bind it runs before m_OnLoadFinished.
	/// </summary>
	[SerializeField] private UnityEvent m_OnLoadFinishedEditor;

	private Action m_OnLoadFinished;
    private Action m_OnLoadError;

    [SerializeField] private string m_AssetBundleName    	= string.Empty; //! １つのバンドル名に含まれるアセット情報
    [SerializeField] private string m_AssetName          	= string.Empty; //! アセット名

	/// <summary>
	/// Set after the first Update attempt whatever the outcome, so the bind is tried only once and
	/// a failed lookup is not retried.
	/// </summary>
	private bool m_LoadEnd;
	private Animator m_Animator;
	#endregion

	#region プロパティ
	/// <summary>
	/// 初期情報
	/// </summary>
	public bool IsInit { get; set; }

	/// <summary>
	/// バンドル名
	/// </summary>
	public string AssetBundleName
    {
        get { return m_AssetBundleName; }
        set { m_AssetBundleName = value; }
    }

    /// <summary>
    /// アセット名
    /// </summary>
    public string AssetName
    {
        get { return m_AssetName; }
        set { m_AssetName = value; }
    }

    /// <summary>
    /// ロード完了時に呼ばれる
    /// </summary>
    public Action OnLoadFinished
    {
        set { m_OnLoadFinished = value; }
    }

    /// <summary>
    /// ロードに失敗したときに呼ばれる
    /// </summary>
    public Action OnLoadError
    {
        set { m_OnLoadError = value; }
    }

	/// <summary>
	/// アニメーター
	/// </summary>
	public Animator pAnimator
	{
		get
		{
			// Fetched lazily and cached; the RequireComponent attribute means an Animator is
			// normally present on this object.
			if (m_Animator == null)
			{
				m_Animator = GetComponent<Animator>();
			}

			return m_Animator;
		}
	}
	#endregion

	#region 関数
	/// <summary>
	/// 初期化
	/// </summary>
	protected override void Start()
	{
		base.Start();
	}
	
	/// <summary>
	/// 更新
	/// </summary>
    protected override void Update()
    {
        if (m_LoadEnd)
            return;

		var ret			= SetAnimator();

		if (ret)
		{
			if (m_OnLoadFinishedEditor != null)
			{
				m_OnLoadFinishedEditor.Invoke();
			}

			if (m_OnLoadFinished != null)
			{
				m_OnLoadFinished();
			}

			// Destroys only this binder, not the GameObject; the assigned controller stays on the
			// Animator.
			GameObject.Destroy(this);
		}
		else
		{
			if (m_OnLoadError != null)
				m_OnLoadError();
		}

		m_LoadEnd	= true;
	}
	#endregion

	#region 関数(公開)
	/// <summary>
	/// 設定
	/// </summary>
	public bool SetAnimator()
	{
		if (this.pAnimator == null)
		{
			return false;
		}

		// The pool result is assigned even when it is null, which clears any controller the
		// Animator had; the return value then reports false.
		this.pAnimator.runtimeAnimatorController	= cSystem.ObjPoolMgr.GetObjectPoolData<RuntimeAnimatorController>(m_AssetBundleName, m_AssetName);

		return this.pAnimator.runtimeAnimatorController != null;
	}


	/// <summary>
	/// Static化
	/// </summary>
	public static cAnimatorPoolAutoBind Create(Component cmp, cnxDefine.cAssetBundleInfo info)
    {
        // A null info yields null without touching the target or any existing binder.
        return info == null ? null : Create(cmp, info.AssetBundle, info.Asset);
    }

    /// <summary>
    /// Static化
    /// </summary>
    public static cAnimatorPoolAutoBind Create(GameObject cmp, cnxDefine.cAssetBundleInfo info)
    {
        return info == null ? null : Create(cmp, info.AssetBundle, info.Asset);
    }

    /// <summary>
    /// Static化
    /// </summary>
    public static cAnimatorPoolAutoBind Create(Component cmp, string asset_bundle_name, string asset_name)
    {
        return cmp == null ? null : Create(cmp.gameObject, asset_bundle_name, asset_name);
    }

    /// <summary>
    /// Static化
    /// </summary>
    public static cAnimatorPoolAutoBind Create(GameObject go, string asset_bundle_name, string asset_name)
    {
        if (go == null)
        {
            return null;
        }

        // Keeps at most one binder per object: an existing one is destroyed before the new one is
        // added.
        var anim_bind = go.GetComponent<cAnimatorPoolAutoBind>();
        if (anim_bind != null)
        {
            GameObject.Destroy(anim_bind);
        }

        // A null or empty bundle name only removes the old binder and returns null, leaving the
        // Animator's current controller unchanged.
        if (string.IsNullOrEmpty(asset_bundle_name))
        {
            anim_bind = null;
        }
        else
        {
            // The names are stored right after AddComponent, before the new component's first
            // Update, which is when the controller is looked up.
            anim_bind			            = go.AddComponent<cAnimatorPoolAutoBind>();
            anim_bind.AssetBundleName       = asset_bundle_name;
            anim_bind.AssetName             = asset_name;
        }

        return anim_bind;
    }
	#endregion
}

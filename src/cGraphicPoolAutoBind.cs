/*
 * Binds a pooled sprite or texture, found by bundle, asset and sprite name, to the Image or
 * RawImage on its object. Initialize records the graphic's alpha and can hide an empty graphic.
 * The first Update asks cSystem.ObjPoolMgr once. On success it restores the recorded alpha and
 * raises the finish events; on failure it raises the error callback and may pass the names on to
 * cGraphicAutoBind.Create. The static Create methods replace any binder already on the object.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

[AddComponentMenu("Scripts/Behaviour/Common/Binder/GraphicPoolAutoBind")]
[RequireComponent(typeof(Graphic))]
public sealed class cGraphicPoolAutoBind : cMonoBehaviourEx
{
    [SerializeField] private UnityEngine.Events.UnityEvent m_OnLoadFinishedEditor;
    [SerializeField] private string	m_AssetBundleName = string.Empty;
    [SerializeField] private string	m_AssetName = string.Empty;
    [SerializeField] private string	m_SpriteName = string.Empty;
    /// <summary>
    /// When true, Initialize makes the graphic transparent while it has no sprite or texture, until
    /// Restore.
    /// </summary>
    [SerializeField] private bool	m_ForceAwakeAlphaOFF = true;
    /// <summary>
    /// When true, a failed pool load hands the same names to cGraphicAutoBind.Create.
    /// </summary>
    [SerializeField] private bool	m_FailureAutoBind = true;

    private System.Action		m_OnLoadFinished;
    private System.Action		m_OnLoadError;
    /// <summary>
    /// Set after the first Update, so the pool load is tried once and a failed load is not retried.
    /// </summary>
    private bool				m_LoadEnd = false;
    private Graphic				m_Graphic = null;
    
	//--------------------------------------------------
	//　アクセサ
	//--------------------------------------------------
	public	bool	IsInit { get; set; }
	/// <summary>
	/// Alpha recorded by Initialize and put back by Restore; 0 until Initialize runs.
	/// </summary>
	public	float	FinishedAlpha { private get; set; }
	public string AssetBundleName	{ get { return this.m_AssetBundleName; } set { this.m_AssetBundleName = value; } }
	public string AssetName			{ get { return this.m_AssetName; } set { this.m_AssetName = value; } }
	public string SpriteName		{ get { return this.m_SpriteName; } set { this.m_SpriteName = value; } }
	public bool	  ForceAwakeAlphaOff{ private get { return this.m_ForceAwakeAlphaOFF; } set { this.m_ForceAwakeAlphaOFF = value; } }

	public System.Action OnLoadFinished { set { this.m_OnLoadFinished = value; } }
	public System.Action OnLoadError	{ set { this.m_OnLoadError = value; } }

	public Graphic pGraphic
	{
		get
		{
			if( this.m_Graphic == null ) this.m_Graphic = base.GetComponent<Graphic>();
			return this.m_Graphic;
		}
	}
	//--------------------------------------------------
	/// MonoBehaviour
	//--------------------------------------------------
	protected override void Start()
	{
		base.Start();

		this.Initialize();
	}
	
	protected override void Update()
	{
		if( this.m_LoadEnd ) return;
		bool IsLoadEnd = this.Load();
		if( IsLoadEnd )
		{
			if( this.m_OnLoadFinishedEditor != null )
			{
				this.m_OnLoadFinishedEditor.Invoke();
			}
			if( this.m_OnLoadFinished != null )
			{
				this.m_OnLoadFinished.Invoke();
			}
		}
		else
		{
            if (this.m_OnLoadError != null)
            {
                this.m_OnLoadError.Invoke();
            }
            if (this.m_FailureAutoBind)
            {
                cGraphicAutoBind.Create(this, this.AssetBundleName, this.AssetName, this.SpriteName);
            }
		}
		this.m_LoadEnd = true;
    }

    //--------------------------------------------------
    /// メソッド
    //--------------------------------------------------
    public void Initialize()
    {
		// Guarded so that the call from Create and the later one from Start take effect only once.
		if( this.IsInit ) return;

		this.IsInit		= true;
		// Recorded before Transmission, which may set alpha to 0. In the other order, Restore
		// would bring back 0.
		this.FinishedAlpha	= this.pGraphic.color.a;
        if (this.m_ForceAwakeAlphaOFF)
        {
            this.Transmission();
        }
    }

    public bool Load()
    {
        bool bResult = false;
        switch (this.GetLoadObjectType())
        {
            case eLoadType.Sprite: bResult = this.SetImage(); break;
            case eLoadType.Texture: bResult = this.SetRawImage(); break;
		}
		// Alpha is restored only on success; on failure the graphic stays as Initialize left it.
		if( bResult ) this.Restore();

		return bResult;
    }

	public void Transmission()
	{
		Color color = this.pGraphic.color;
		// Only an Image without a sprite or a RawImage without a texture is hidden. Other Graphic
		// types, and filled ones, keep their alpha.
		if( (this.pGraphic as Image) != null && (this.pGraphic as Image).sprite == null ||
			(this.pGraphic as RawImage) != null && (this.pGraphic as RawImage).texture == null )
		{
			color.a		= 0.0f;
		}
		this.pGraphic.color		= color;
	}

	public void Restore()
	{
		Color color = this.pGraphic.color;
		color.a		= this.FinishedAlpha;
		this.pGraphic.color		= color;
	}

    public bool SetImage()
    {
        Image image = this.m_pInfo.GetScript<Image>();
        if (image == null) return false;

		image.sprite	= cSystem.ObjPoolMgr.GetSprite(this.m_AssetBundleName, this.m_AssetName, this.m_SpriteName);
		return image.sprite != null;
	}

	public bool SetRawImage()
	{
		RawImage image = this.m_pInfo.GetScript<RawImage>();
		if( image == null ) return false;

		image.texture	= cSystem.ObjPoolMgr.GetObjectPoolData<Texture>(this.m_AssetBundleName, this.m_AssetName);
		return image.texture != null;
	}

	//--------------------------------------------------
	//　プライベート
	//--------------------------------------------------
	private eLoadType GetLoadObjectType()
	{
		// With neither Image nor RawImage the type is Error, and Load returns false.
		Image				image	= this.m_pInfo.GetScript<Image>();
		if( image != null ) return eLoadType.Sprite;

		RawImage			raw		= this.m_pInfo.GetScript<RawImage>();
		if( raw != null ) return eLoadType.Texture;

		return eLoadType.Error;
	}
    //--------------------------------------------------
    /// static
    //--------------------------------------------------
    public static cGraphicPoolAutoBind Create(Component cmp, Library.Common.cnxDefine.cAssetBundleInfo info)
    {
        return info == null ? null : Create(cmp, info.AssetBundle, info.Asset);
    }

    public static cGraphicPoolAutoBind Create(GameObject cmp, Library.Common.cnxDefine.cAssetBundleInfo info)
    {
        return info == null ? null : Create(cmp, info.AssetBundle, info.Asset);
    }

    public static cGraphicPoolAutoBind Create(Component cmp, string asset_bundle_name, string asset_name, string sprite_name = null)
    {
        return (cmp == null) ? null : Create(cmp.gameObject, asset_bundle_name, asset_name, sprite_name);
    }

    public static cGraphicPoolAutoBind Create(GameObject go, string asset_bundle_name, string asset_name, string sprite_name = null)
    {
        if (go == null) return null;

        cGraphicPoolAutoBind com = go.GetComponent<cGraphicPoolAutoBind>();
        if (com != null)
        {
            // The old binder's alpha is put back first, so the new Initialize records the real
            // alpha. Example: a graphic at 0.8 hidden to 0 by the old binder is restored to 0.8,
            // and 0.8 is recorded again.
            if (com.IsInit) com.Restore();
            // Destroy takes effect at the end of the frame, so the old binder can still be used
            // just below.
            GameObject.Destroy(com);
        }

        if (string.IsNullOrEmpty(asset_bundle_name))
        {
            // With no bundle name no binder is left. The old one's Transmission hides the graphic
            // again if it still has no sprite or texture.
            if (com != null) com.Transmission();
            com = null;
        }
        else
        {
            com = go.AddComponent<cGraphicPoolAutoBind>();
            com.AssetBundleName = asset_bundle_name;
            com.AssetName = asset_name;
            // An empty sprite name keeps the field's empty default.
            if (!string.IsNullOrEmpty(sprite_name)) com.SpriteName = sprite_name;

            // 初期値に戻す
            com.Initialize();
        }

        return com;
    }

    //--------------------------------------------------
    /// enum
    //--------------------------------------------------
    private enum eLoadType { Error, Sprite, Texture };

}

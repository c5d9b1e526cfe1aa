/*
 * Assigns a pooled Material, named by bundle and asset, as the sharedMaterial of the
 * ParticleSystemRenderer on its object. The first Update looks it up once in cSystem.ObjPoolMgr.
 * On success it raises the finish events and removes itself; on failure it raises the error
 * callback and stays idle. Create replaces any binder already on the object.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(ParticleSystemRenderer))]
[AddComponentMenu("Scripts/Behaviour/Common/Binder/ShaderMaterialPoolAutoBind")]
public sealed class cShaderMaterialPoolAutoBind : cMonoBehaviourEx
{
    [SerializeField] private UnityEngine.Events.UnityEvent m_OnLoadFinishedEditor;
    [SerializeField] private string m_AssetBundleName = string.Empty;
    [SerializeField] private string m_AssetName = string.Empty;
    
    /// <summary>
    /// Must be assigned before the first Update, when the single load attempt runs; a later
    /// assignment is never called.
    /// </summary>
    private System.Action m_OnLoadFinished;
    private System.Action m_OnLoadError;
    /// <summary>
    /// Marks the single attempt as done; after a failure the component stays attached but does
    /// nothing more.
    /// </summary>
    private bool m_LoadEnd = false;
    private ParticleSystemRenderer m_Particle = null;
    
    //--------------------------------------------------
    /// アクセサ
    //--------------------------------------------------
    public bool IsInit { get; set; }
    public string AssetBundleName { get { return this.m_AssetBundleName; } set { this.m_AssetBundleName = value; } }
    public string AssetName { get { return this.m_AssetName; } set { this.m_AssetName = value; } }

    public System.Action OnLoadFinished { set { this.m_OnLoadFinished = value; } }
    public System.Action OnLoadError { set { this.m_OnLoadError = value; } }
    //--------------------------------------------------
    /// アクセサ
    //--------------------------------------------------
    public ParticleSystemRenderer pParticle
    {
        get
        {
            // Cached on first use; null when the object has no ParticleSystemRenderer, in which
            // case the load fails.
            if (this.m_Particle == null) this.m_Particle = base.GetComponent<ParticleSystemRenderer>();
            return this.m_Particle;
        }
    }

    //--------------------------------------------------
    /// MonoBehaviour
    //--------------------------------------------------
    protected override void Start()
    {
        base.Start();
    }

    protected override void Update()
    {
        if (this.m_LoadEnd) return;
        bool IsLoadEnd = this.SetShaderMaterial();
        if (IsLoadEnd)
        {
            if (this.m_OnLoadFinishedEditor != null)
            {
                this.m_OnLoadFinishedEditor.Invoke();
            }
            if (this.m_OnLoadFinished != null)
            {
                this.m_OnLoadFinished.Invoke();
            }
            // Removes itself after success; the removal takes effect at the end of the frame.
            GameObject.Destroy(this);
        }
        else if (this.m_OnLoadError != null)
        {
            this.m_OnLoadError.Invoke();
        }
        this.m_LoadEnd = true;
    }
    //--------------------------------------------------
    /// メソッド
    //--------------------------------------------------
    public bool SetShaderMaterial()
    {
        if (this.pParticle == null) return false;
        // Assigned even when the pool returns null, which clears the renderer's previous shared
        // material.
        this.pParticle.sharedMaterial = cSystem.ObjPoolMgr.GetObjectPoolData<Material>(this.m_AssetBundleName, this.m_AssetName);
        return this.pParticle.sharedMaterial != null;
    }

    //--------------------------------------------------
    //　static
    //--------------------------------------------------
    public static cShaderMaterialPoolAutoBind Create(Component cmp, Library.Common.cnxDefine.cAssetBundleInfo info)
    {
        return info == null ? null : Create(cmp, info.AssetBundle, info.Asset);
    }

    public static cShaderMaterialPoolAutoBind Create(GameObject cmp, Library.Common.cnxDefine.cAssetBundleInfo info)
    {
        return info == null ? null : Create(cmp, info.AssetBundle, info.Asset);
    }

    public static cShaderMaterialPoolAutoBind Create(Component cmp, string asset_bundle_name, string asset_name)
    {
        return (cmp == null) ? null : Create(cmp.gameObject, asset_bundle_name, asset_name);
    }

    public static cShaderMaterialPoolAutoBind Create(GameObject go, string asset_bundle_name, string asset_name)
    {
        if (go == null) return null;

        cShaderMaterialPoolAutoBind com = go.GetComponent<cShaderMaterialPoolAutoBind>();
        // An existing binder is destroyed even when the new bundle name is empty.
        if (com != null) GameObject.Destroy(com);

        // With an empty or null bundle name no binder is added and null is returned.
        if (string.IsNullOrEmpty(asset_bundle_name))
        {
            com = null;
        }
        else
        {
            com = go.AddComponent<cShaderMaterialPoolAutoBind>();
            com.AssetBundleName = asset_bundle_name;
            com.AssetName = asset_name;
        }

        return com;
    }

    //--------------------------------------------------
    /// enum
    //--------------------------------------------------
    private enum eLoadType { Error, Sprite, Texture };

}

/*
 * Loads a prefab from an asset bundle, instantiates it through the prefab factory as a child of
 * this object and re-resolves the shaders of its materials. LoadObject sends the request once and
 * then waits for IsLoadFinished. Notify handles the GetAssetBundle reply and fires the finish
 * callbacks. A bundle missing from the database ends the bind at once with nothing created and no
 * callbacks. On destroy, when the manager's reference count for the bundle is exactly one, the
 * main textures of the child renderers' shared materials are destroyed before the base teardown.
 */
using Library.Common;
using UnityEngine;

/// <summary>
/// モデルの生成と設定
/// </summary>
[AddComponentMenu("Scripts/Behaviour/Common/Binder/ModelAutoBind")]
public class cModelAutoBind : cAutoBind
{
    #region 変数
	[SerializeField] private bool m_InterruptLoad;			//! ロードを強制的に中断させるか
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
    /// ロードを強制中断させるか(他のＵＩからアクセスされた場合、ＯＮになります)
    /// </summary>
    public bool InterruptLoad
    {
        set { m_InterruptLoad = value; }
	}
    #endregion

	#region 関数
	/// <summary>
	/// バインド
	/// </summary>
	protected override bool LoadObject()
	{
		if (base.LoadObject())
			return true;

		// The request is sent once; later passes only check IsLoadFinished.
		if (!m_RequestObject)
		{
			//! アセットバンドルの検索
            var assetBundleInfo = cSystem.DatabaseMgr.GetAssetBundleInfo(m_AssetBundleName);
            if (assetBundleInfo != null)
            {
                var config          = cAssetBundleManager.tagRequestConfig.Create(assetBundleInfo.Hash, assetBundleInfo.CRC);
                config.Interrupt    = (m_InterruptLoad ? cAssetBundleManager.eInterruptMode.INTERRUPT : cAssetBundleManager.eInterruptMode.CONTINUE);

                cSystem.AssetBundleMgr.RequestLoad<GameObject>(this, m_AssetBundleName, m_AssetName, config);
            }
			else
			{
				Log.Warn("指定されたAssetBundleが「manifest.bytes」に記述されていません。\n読み込みに失敗したAssetBundle: " + m_AssetBundleName);
				// Marking the bind finished stops it waiting, but the finish callbacks are not
				// called on this path.
				IsLoadFinished = true;
			}

			m_RequestObject = true;
		}

		if (IsLoadFinished)
		{
			return true;
		}

		return false;
	}
	#endregion

	#region 関数(オーバーライド)
	/// <summary>
	/// モデルの破棄時
	/// </summary>
    protected override void OnDestroy()
    {
        // The textures are destroyed only at a count of exactly one; at any other count they are
        // left alone.
        if (cSystem.AssetBundleMgr.GetReferenceCount(m_AssetBundleName) == 1)
        {
            // Passing true includes renderers on inactive children.
            var renderers = GetComponentsInChildren<Renderer>(true);
            if (renderers != null)
            {
                foreach (var ren in renderers)
                {
                    if (ren == null || ren.sharedMaterials == null)
                        continue;

                    foreach(var mat in ren.sharedMaterials)
                    {
                        if (mat == null || mat.mainTexture == null)
                            continue;
                        
                        // The second argument lets Unity destroy the texture even when it is an
                        // asset, which affects every material that shares it.
                        GameObject.DestroyImmediate(mat.mainTexture, true);
                    }
                }
            }
        }

        base.OnDestroy();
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
                    switch(subject.SubjectData[i].Command)
                    {
                        case cnxDefine.eSendType.GetAssetBundle:
                            {
                                // インスタンス化
                                if (subject.SubjectData[i].Argument[0] != null)
                                {
                                    // A non-GameObject asset becomes null through the cast;
                                    // whether the factory returns an object decides between the
                                    // success and warning branches.
                                    var obj = cSystem.PrefabFty.Create(subject.SubjectData[i].Argument[0] as GameObject);

                                    if (obj != null)
                                    {
                                        obj.SafeSetParent(this);

                                        // shaderを取得し直す
                                        var rens = obj.GetComponentsInChildren<Renderer>(true);
                                        foreach (var ren in rens)
                                        {
                                            // Renderer.materials gives this renderer its own
                                            // material instances, so the shader swap here does not
                                            // touch the shared materials that OnDestroy walks.
                                            if (ren && ren.materials != null)
                                            {
                                                foreach (var mat in ren.materials)
                                                {
                                                    if (mat && mat.shader)
                                                    {
                                                        mat.shader = Shader.Find(mat.shader.name);
                                                    }
                                                }
                                            }
                                        }

                                        // Set only after the instance exists and its shaders have
                                        // been re-resolved.
                                        IsLoadFinished = true;

                                        if (m_OnLoadFinished != null)
                                            m_OnLoadFinished();

                                        if (m_OnLoadFinishedEditor != null)
                                            m_OnLoadFinishedEditor.Invoke();
                                    }
                                    else
                                    {
                                        Log.Warn("[WARNING] ModelAutoBind => モデル情報が異なっています。(" + subject.SubjectData[i].Argument[0].GetType() + ")");
                                    }
                                }
                                break;
                            }
                    }
                }
            }
        }

        return base.Notify(subject);
    }
    #endregion
}

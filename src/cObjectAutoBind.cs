/*
 * Loads one asset of a caller-chosen Type from an asset bundle and keeps the returned object in
 * LoadData without instantiating or assigning it anywhere. LoadObject sends a single request
 * carrying the interrupt mode and a time-out. Notify marks the load finished on each
 * GetAssetBundle entry and passes this binder to OnLoadFinishedObject. A bundle absent from the
 * database also finishes at once and invokes that callback, leaving LoadData unset.
 */
using Library.Common;
using UnityEngine;
using System;

/// <summary>
/// オブジェクトの生成と設定
/// </summary>
[AddComponentMenu("Scripts/Behaviour/Common/Binder/ObjectAutoBind")]
public class cObjectAutoBind : cAutoBind
{
	public object[] m_Argument;

    #region 定数
    /// <summary>
    /// Applied in place of any time_out of zero or less.
    /// </summary>
    public const float LOAD_TIME_OUT = -1.0f;
    #endregion

    #region プロパティ
    /// <summary>
    /// オブジェクトタイプ
    /// </summary>
    public Type Type { protected get; set; }

    /// <summary>
    /// ロードが終了したときに呼び出される
    /// </summary>
    public Action<cObjectAutoBind> OnLoadFinishedObject { protected get; set; }

    /// <summary>
    /// アセット名
    /// </summary>
    public string AssetName
	{
		get { return m_AssetName; }
		set { m_AssetName = value; }
	}

    /// <summary>
    /// ロードのタイムアウト時間
    /// </summary>
    public float time_out { protected get; set; }

	/// <summary>
	/// モデルの情報
	/// </summary>
	public object LoadData { get; protected set; }

	/// <summary>
	/// 中断モード
	/// </summary>
	public bool InterruptLoad { get; set; }

	/// <summary>
	/// 引数
	/// </summary>
	public object[] Argument
	{
		get { return m_Argument; }
		set { m_Argument = value; }
	}
	#endregion

	#region 関数(オーバーライド)
	/// <summary>
	/// ロード
	/// </summary>
	protected override bool LoadObject()
	{
		if (base.LoadObject())
			return true;
		
		if (!m_RequestObject)
		{
			// Example: an unset time_out of 0 becomes -1.0, while 2.5 stays 2.5; either is passed
			// on as TimeOutDelta.
			if (time_out <= 0.0f)
			{
				time_out = LOAD_TIME_OUT;
			}

			//! アセットバンドルの検索
            var assetBundleInfo = cSystem.DatabaseMgr.GetAssetBundleInfo(m_AssetBundleName);
            if (assetBundleInfo != null)
            {
                var config          = cAssetBundleManager.tagRequestConfig.Create(assetBundleInfo.Hash, assetBundleInfo.CRC);
                config.Interrupt    = (InterruptLoad ? cAssetBundleManager.eInterruptMode.INTERRUPT : cAssetBundleManager.eInterruptMode.CONTINUE);
                config.TimeOutDelta = time_out;

                // Uses the non-generic request, so the asset type comes from the Type property set
                // by the caller.
                cSystem.AssetBundleMgr.RequestLoad(this, m_AssetBundleName, m_AssetName, Type, config);
            }
			else
			{
				Log.Warn("指定されたAssetBundleが「manifest.bytes」に記述されていません。\n読み込みに失敗したAssetBundle: " + m_AssetBundleName);
				// Finishing here lets the caller's callback run even though nothing was loaded.
				IsLoadFinished = true;

				if(OnLoadFinishedObject != null)
				{
					OnLoadFinishedObject.Invoke(this);
				}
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
                                // Both branches mark the load finished and call the callback; only
                                // a non-null asset updates LoadData, so a null reply keeps its
                                // previous value.
                                if (subject.SubjectData[i].Argument[0] != null)
                                {
									IsLoadFinished	= true;
									LoadData		= subject.SubjectData[i].Argument[0];

									if (OnLoadFinishedObject != null)
									{
										OnLoadFinishedObject(this);
									}
								}
								else
								{
									IsLoadFinished	= true;
									if (OnLoadFinishedObject != null) OnLoadFinishedObject(this);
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

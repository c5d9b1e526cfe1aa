/*
 * Plays a sound effect through the shared audio manager, by name, from a sound data asset, or
 * after fetching it from an asset bundle. When the name is not yet registered, Play asks the asset
 * bundle manager to load the GameObject named m_SoundName from m_AssetBundleName. Notify then
 * receives the loaded object, registers its AudioSource and plays it with the same settings as the
 * direct path. Notify also destroys this GameObject when the audio manager reports ReleaseSound
 * and IsFinishedDestroy is set.
 */
using System;
using UnityEngine;
using Library.Common;

/// <summary>
/// サウンドの再生を行います.
/// </summary>
[DisallowMultipleComponent]
[AddComponentMenu("Scripts/Behaviour/Common/PlaySound")]
public sealed class cPlaySound : cUiSound
{

	#region public -

	/// <summary>
	/// ループ再生を行うかどうか.
	/// </summary>
	public Boolean IsLoop
	{
		get{return m_Loop;}
		set{
			m_Loop = value;
			// Changing the loop flag also updates the sound currently tracked by m_SoundId.
			cSystem.AudioMgr.SetLoop(m_SoundId, m_Loop);
		}
	}

	/// <summary>
	/// ループ再生をしていなくてもループするかを登録する.
	/// </summary>
	/// <value><c>true</c> if is register loop; otherwise, <c>false</c>.</value>
	public Boolean IsRegisterLoop
	{
		// Stores the flag for the next Play without touching the current sound.
		set{m_Loop = value;}
	}

	/// <summary>
	/// 再生終了時にGameObjectをDestoryするか.
	/// </summary>
	/// <value><c>true</c> if is finished destroy; otherwise, <c>false</c>.</value>
	public Boolean IsFinishedDestroy
	{
		private get;
		set;
	}
	#endregion

	#region -

	/// <summary>
	/// ループ再生.
	/// </summary>
	[SerializeField]
	Boolean m_Loop;
	#endregion

	#region ームソース

	/// <summary>
	/// サウンドを開始します.
	/// </summary>
	public override void Play()
	{

		//
		// 登録されていない場合、通信を行って取得する.
		//
		if(m_UseData || !m_UseData && cSystem.AudioMgr.IsRegister(m_SoundName))
		{
			// UIでの登録のため、削除登録をしない.
			if(!m_UseData)
			{
				// This branch runs when sound data is used or the name is already registered with
				// the audio manager.
				m_SoundId = cSystem.AudioMgr.Play(this, m_SoundName, m_Delay);
			}
			// サウンドデータから再生する.
			else
			{
				m_SoundId = cSystem.AudioMgr.Play(this, cSystem.PrefabFty.Create<AudioSource>(m_SoundData), m_Delay);
			}

			// 設定をトレース.
			cSystem.AudioMgr.SetPitch(m_SoundId, m_Pitch);
			cSystem.AudioMgr.SetLoop(m_SoundId, m_Loop);
			cSystem.AudioMgr.SetVolume(m_SoundId, m_Volume);

			// エンドオブ.
			CallPlayEvent();
		}
		// ボイスを動的に取得.
		else
		{
			// AssetBundleの情報を取得.
			cDatabaseManager.cAssetBundleDataInfo info = cSystem.DatabaseMgr.GetAssetBundleInfo(m_AssetBundleName);

			// If the database manager knows no such bundle, nothing is played and no error is
			// raised.
			if(info != null)
			{
				// request config作成.
				cAssetBundleManager.tagRequestConfig config = cAssetBundleManager.tagRequestConfig.Create(info.Hash, info.CRC);
				config.Interrupt = cAssetBundleManager.eInterruptMode.NextConnect;

				// ロード開始.
				cSystem.AssetBundleMgr.RequestLoad<UnityEngine.GameObject>(this, m_AssetBundleName, m_SoundName, config);
			}
		}
	}

	/// <summary>
	/// 通知の受信窓口.
	/// </summary>
	/// <param name="subject">Subject.</param>
	public override Boolean Notify(cMonoBehaviourEx subject)
	{
		// 登録されている
		if(subject && subject.SubjectData != null)
		{
			
			// Results arrive as a list of commands. Only GetAssetBundle is acted on, and its first
			// argument must be a GameObject carrying an AudioSource.
			if(subject is cAssetBundleManager)
			{

				for(Int32 i = 0 ; i < subject.SubjectData.Count() ; i++)
				{
					// コマンドの評価.
					switch(subject.SubjectData[i].Command)
					{
						case cnxDefine.eSendType.GetAssetBundle: // ゲット.

							// target type は gameObjectのみ.
							var argObj_ = subject.SubjectData[i].Argument[0];
																	
							if(argObj_ != null && argObj_ is GameObject)
							{
								var go = argObj_ as GameObject;
								
								// AudioSourceオブジェクトであれば
								if(go.GetComponent<AudioSource> () != null)
								{
									AudioSource source = go.GetComponent<AudioSource> ();
									
									// BGMは対象外とする.
									if (!source.name.StartsWith("bgm"))
									{
										// Sources whose name starts with "bgm" are neither
										// registered nor played. Any other source is registered
										// first, then played exactly as in Play.
										cSystem.AudioMgr.RegisterDirect (source);
										
										
										// UIでの登録のため、削除登録をしない.
										if(!m_UseData)
										{
											m_SoundId = cSystem.AudioMgr.Play(this, m_SoundName, m_Delay);
										}
										// サウンドデータから再生する.
										else
										{
											m_SoundId = cSystem.AudioMgr.Play(this, cSystem.PrefabFty.Create<AudioSource>(m_SoundData), m_Delay);
										}
										
										// 設定をトレース.
										cSystem.AudioMgr.SetPitch(m_SoundId, m_Pitch);
										cSystem.AudioMgr.SetLoop(m_SoundId, m_Loop);
										cSystem.AudioMgr.SetVolume(m_SoundId, m_Volume);
										
										// エンドオブ.
										CallPlayEvent ();
									}
								}
							}
						break;
						
						case cnxDefine.eSendType.ConnectFinished: // 接続終了.
						break;
						
						case cnxDefine.eSendType.ConnectError: // 接続でエラー.
						break;
						
						case cnxDefine.eSendType.ConnectTimeOut: // 接続がタイムアウトした.
						break;
						
						case cnxDefine.eSendType.ServerError: // サーバーで起因するエラー.
						break;
					}
				}
			}
			else if(subject is cAudioManager)
			{
				for(Int32 i = 0 ; i < subject.SubjectData.Count() ; i++)
				{
					cnxDefine.eSendType command_ = subject.SubjectData[i].Command;

					if(command_ == cnxDefine.eSendType.ReleaseSound)
					{
						// No sound id is checked: any ReleaseSound command from an audio manager
						// destroys this GameObject when IsFinishedDestroy is set.
						if(IsFinishedDestroy)
						{
							// 終了後自分自身を削除する.
							Destroy(this.gameObject);
						}
					}
				}
			}
		}


		
		// Base handling runs for every notice, whether or not it was handled above.
		return base.Notify(subject);
	}
	#endregion
}

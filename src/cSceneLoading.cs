/*
 * Runs the startup load as a chain of steps. The order is version check, account restore or
 * registration, login, resource manifest, asset bundle download, master data and sprite load,
 * resend of unsent API calls and receipts, game data fetch, store product fetch, then finish. Each
 * network step sets notifyBody to its own handler before posting, and Notify forwards every
 * callback to whichever handler is current. NextAction moves the chain forward. The download and
 * load coroutines poll until their requests are done. requestCount holds the outstanding loads,
 * counted up by the request methods and down by the completion handler. progressValue drives the
 * bar width. The final section has ProgressBlockLast (4) steps, one per Next call in the API
 * resend, receipt resend, game data and product steps.
 */
using UnityEngine;
using UnityEngine.Events;
using Library.Common;
using Library.DesignPattern.cSubjectData;
using System


.Collections;

using System.Linq;
using System.Collections.Generic;
using static VIP;

/// <summary>
/// ロードシーン.
/// ゲームにとって、重要な基本情報の取得を行います.
/// </summary>
public class cSceneLoading : VIPSceneBase
{
	/// <summary>最初のほうの工程の総量.</summary>
	/// <remarks>
	/// 通信とかリソースロードとか.
	/// </remarks>
	const int ProgressBlockFirst = 20;

	/// <summary>ダウンロードの総量.</summary>
	const int ProgressBlockDownload = 10;

	/// <summary>ロードの総量.</summary>
	const int ProgressBlockLoad = 5;

	/// <summary>最後の工程の総量.</summary>
	const int ProgressBlockLast = 4;

	[Header("Loading")]
	/// <summary>ロードバー.</summary>
	public RectTransform progressBar;

	/// <summary>ロードの状態を知る.</summary>
	ProgressValue progressValue;

	/// <summary>
	/// コールバックに合わせたメソッドを実行する.
	/// 通信が終わったタイミングで呼ばれる.
	/// </summary>
	UnityAction<cMonoBehaviourEx> notifyBody;

	/// <summary>
	/// AssetBundleとsharedAssetBundleを何度もリクエストに入れるとまずいので控えておく.
	/// </summary>
	HashSet<string> loadedSprites = new HashSet<string>();
	
	/// <summary>
	/// 最新の状態に更新するために、マニフェストリストを保持する.
	/// </summary>
	cDatabaseManager.cAssetBundleManifestInfo downloadedResourceManifest;

	/// <summary>資源をロード中の数.</summary>
	int requestCount;

	protected override void ReadyToStart()
	{
		// ロードバーはアンカーで調整している
		this.progressBar.anchorMax = new Vector2(0.0f, 1.0f);

		// 最初のほうの工程を更新する
		this.progressValue = new ProgressValue(ProgressBlockFirst);
		// anchorMax.x tracks the reported proportion. For example, 0.5 puts the bar's right anchor
		// at the middle of its parent.
		this.progressValue.onValueChanged.AddListener((proportion) =>
		{
			this.progressBar.anchorMax = new Vector2(proportion, 1.0f);
		});

		this.TransitionFSM("TRANSITION");
	}

	/// <summary>
	/// プロローグでロードを始める時用
	/// </summary>
	public void StartLoading()
	{
		// 一応捨てておく 
		cSystem.AssetBundleMgr.DisposeAll();
		// Bundles, pooled objects and audio are released first, so a reload from the prologue
		// starts from empty caches.
		cSystem.ObjPoolMgr.ReleaseAll();
		cSystem.AudioMgr.DisposeAll();

		// 開始
		CheckVersion();
	}

	/// <summary>
	/// バージョンのチェック
	/// </summary>
	void CheckVersion()
	{
		// 通信なので結果を受け取るにはコールバック
		this.notifyBody = CheckVersionNotify;

		// ロード進捗
		this.progressValue.Next();

		var checkVersion = new VIPNetworkAPI.CheckVersion();
		checkVersion.platform = VIPNetworkHelper.GetPlatform();

		cSystem.VIPServerMgr.Post(this, checkVersion, cVIPServerConnectManager.AutoIndicator.None);
	}
	
	/// <summary>
	/// バージョンのチェックの結果
	/// </summary>
	/// <param name="subject">結果の受け取りに必要</param>
	void CheckVersionNotify(cMonoBehaviourEx subject)
	{
		Debug.Log (subject.ToString ());
		// Only the first command is logged, and only when subject data exists.
		if (subject != null && subject.SubjectData != null && subject.SubjectData.Count() > 0) {
			Debug.Log (subject.SubjectData[0].Command);
		}

		// Only results for checkVersion are handled here. The chain continues to Register only
		// through the callback given to HandleResVersionUp, so a required update stops loading.
		VIPNetworkHelper.EachConnectFinishSubject(subject, "checkVersion", (responses, withError) =>
		{
			// アップデート必須の場合はアプリ更新を促す
			this.HandleResVersionUp(responses, true, () => {
				NextAction(Register);
			});
		});
	}
	
	/// <summary>
	/// 登録
	/// </summary>
	void Register()
	{
		// 通信なので結果を受け取るにはコールバック
		notifyBody = RegisterNotify;

		// ロード進捗
		this.progressValue.Next();

		// ここで復元処理を行っておく
		if(!cSystem.PrefMgr.AccountData.HasAccount())
		{
			// Restores a kept account first; the second check decides whether a new member must be
			// created.
			AccountKeeper.RestoreAccount();
		}

		// 引き継げなかった場合は初回
		if(!cSystem.PrefMgr.AccountData.HasAccount())
		{
			// アカウントがないので作成して保存
			var createMember = new VIPNetworkAPI.CreateMember();
			// RegisterNotify handles the reply. The else branch posts nothing and goes straight to
			// Login.
			cSystem.VIPServerMgr.Post(this, createMember, cVIPServerConnectManager.AutoIndicator.None);
		}
		else
		{
			// 既に引き継ぎ等でアカウントがある場合はそのまま次へ
			NextAction(Login);
		}
	}
	
	/// <summary>
	/// 登録の結果
	/// </summary>
	/// <param name="subject">結果の受け取りに必要</param>
	void RegisterNotify(cMonoBehaviourEx subject)
	{
		VIPNetworkHelper.EachConnectFinishSubject(subject, "createMember", (responses, withError) =>
		{
			var createMember = VIPNetworkHelper.GetAPI<VIPNetworkAPI.ResCreateMember>(responses);
			if(createMember != null)
			{
				// preferenceのアカウントに保存
				Utils.SaveAccountTransaction((saveData, accountData) =>
				{
					// Member id, key and the RegisteredMember first step are saved in one
					// transaction before the login step reads them.
					accountData.MemberId = createMember.memberId;
					accountData.MemberRandKey = createMember.randKey;
					saveData.FirstStep = cVIPPrologue.eFirstStep.RegisteredMember;
				});
				NextAction(Login);
			}
			else if(!withError)
			{
				// A missing response without a transport error is treated as illegal. With an
				// error, nothing happens here.
				OnIllegalError("resCreateMember not found.");
			}
		});
	}
	
	/// <summary>
	/// ログイン
	/// </summary>
	void Login()
	{
		// 通信なので結果を受け取るにはコールバック
		notifyBody = LoginNotify;
		
		// ロード進捗
		this.progressValue.Next();

		var accountData = cSystem.PrefMgr.AccountData;
		
		// ログイン情報
		var loginInfo = new VIPNetworkAPI.Login();
		loginInfo.memberId = accountData.MemberId;
		loginInfo.randKey = accountData.MemberRandKey;
		loginInfo.platform = VIPNetworkHelper.GetPlatform();
		// The device token and model are sent with the member credentials on every login.
		loginInfo.deviceToken = cSystem.NotificationMgr.GetDeviceToken();
		loginInfo.device = Utils.GetDeviceModelName();

		// Post
		cSystem.VIPServerMgr.Post(this, loginInfo, cVIPServerConnectManager.AutoIndicator.None);
	}

	/// <summary>
	/// ログインの結果
	/// </summary>
	/// <param name="subject">結果の受け取りに必要</param>
	void LoginNotify(cMonoBehaviourEx subject)
	{
		VIPNetworkHelper.EachConnectFinishSubject(subject, "login", (responses, withError) =>
		{
			var login = VIPNetworkHelper.GetAPI<VIPNetworkAPI.ResLogin>(responses);
			if(login != null)
			{
				// ログインが完了したらアカウントを更に保存
				AccountKeeper.KeepAccount();

				// 次への橋渡し
				NextAction(ResouceManifestDownload);
			}
			else if(!withError)
			{
				OnIllegalError("resLogin not found.");
			}
		});
	}

	/// <summary>
	/// リソース情報ダウンロード
	/// </summary>
	void ResouceManifestDownload()
	{
		// 通信なので結果を受け取るにはコールバック
		notifyBody = ResouceManifestDownloadNotify;

		// ロード進捗
		this.progressValue.Next();

		// リソース情報を最新に
		cSystem.VIPServerMgr.GetResourceManifest(this, cVIPServerConnectManager.AutoIndicator.None);
	}
	
	/// <summary>
	/// リソース情報ダウンロードの結果
	/// </summary>
	/// <param name="subject">結果の受け取りに必要</param>
	void ResouceManifestDownloadNotify(cMonoBehaviourEx subject)
	{
		subject.EachSubject<cVIPServerConnectManager>((data) =>
		{
			if(data.Command == cnxDefine.eSendType.ConnectFinished)
			{
				// data[2] carries the connect type. Other connection results reaching this handler
				// are ignored.
				var connectType = (cVIPServerConnectManager.eConnectType)(int)data[2];
				if(connectType == cVIPServerConnectManager.eConnectType.ResourceManifest)
				{
					this.downloadedResourceManifest = data[0] as cDatabaseManager.cAssetBundleManifestInfo;
					if(this.downloadedResourceManifest == null)
					{
						// A null or wrongly typed manifest stops the chain here, so the download
						// never runs without one.
						OnIllegalError("failed manifest download.");
						return;
					}
					NextAction(ResouceDownload);
				}
			}
		});
	}
	
	/// <summary>
	/// リソースファイルのダウンロード開始
	/// </summary>
	void ResouceDownload()
	{
		// 通信なので結果を受け取るにはコールバック
		notifyBody = ResourceDownloadNotify;

		// ダウンロードはコルーチン
		StartCoroutine(ResouceDownloadProcess());
	}
	
	/// <summary>
	/// リソースファイルのダウンロードの結果
	/// </summary>
	/// <param name="subject">結果の受け取りに必要</param>
	void ResourceDownloadNotify(cMonoBehaviourEx subject)
	{
	}

	/// <summary>
	/// リソースファイルのダウンロードのコルーチン
	/// ここは 通信→保存の順に行う必要があります.
	/// </summary>
	IEnumerator ResouceDownloadProcess()
	{
		// ダウンロードするリソースファイルをリクエスト
		var dlList = this.downloadedResourceManifest.DownloadList;
		// A missing download list is treated as empty, and the loop then requests nothing.
		if(dlList == null) dlList = new string[0];
		this.requestCount = 0;
		foreach(var filename in dlList)
		{
			var data = FindManifest(this.downloadedResourceManifest, filename);
			// Each file is requested with the hash and CRC from its matching manifest entry.
			var config = cAssetBundleManager.tagRequestConfig.Create(data.Hash, data.CRC);
			cSystem.AssetBundleMgr.RequestLoad(filename, config);
			this.requestCount++;
		}
		this.progressValue.StartSection(this.requestCount, ProgressBlockDownload);

		var valuePerRequest = 1.0f / this.requestCount;
		while(cSystem.AssetBundleMgr.RequestCount != 0)
		{
			var completeCount = this.requestCount - cSystem.AssetBundleMgr.RequestCount;
			// Adds the current file's partial progress to the finished count. For example, with 4
			// requests, 1 still pending and the current transfer at 0.5, p = 0.25 × (3 + 0.5) =
			// 0.875.
			var p = valuePerRequest * ((float)completeCount + cSystem.ConnectMgr.CurrentProgress);
			this.progressValue.SetProportionOfSectionWhenProgressive(p);
			yield return null;
		}
		
		this.progressValue.FinishSection();
		
		// マニフェスト情報を保存
		var manifestPath = GetResourceManifestPath();
		// The manifest is written to the cache only after the wait loop ends, which keeps the
		// required download-then-save order.
		cSystem.IOMgr.Write<cDatabaseManager.cAssetBundleManifestInfo>(manifestPath, this.downloadedResourceManifest, true);

		// データベースにダウンロードした情報を差し込み
		cSystem.DatabaseMgr.SetAssetBundleInfo(this.downloadedResourceManifest);
		
		// The database now holds the new bundle info, which GetAssetBundleConfig reads in the load
		// step.
		NextAction(ResourceLoad);
	}

	/// <summary>
	/// リソースファイルのロード開始
	/// </summary>
	void ResourceLoad()
	{
		// 通信なので結果を受け取るにはコールバック
		notifyBody = ResourceLoadNotify;
		
		// ロードはコルーチン
		StartCoroutine(ResourceLoadProcess());
	}

	/// <summary>
	/// リソースファイルのロードのコルーチン
	/// </summary>
	IEnumerator ResourceLoadProcess()
	{
		// AbBundle
		this.requestCount = 0;
		// Clearing the set lets a new load pass request every sprite again.
		this.loadedSprites.Clear();
		
		// 読み込み中のテイのリソース
		CommonResource.LoadOnLoading();

		// core
		var config = GetAssetBundleConfig("core");
		// Each add raises requestCount. Once the master handlers run, they add sprite requests and
		// then count themselves down.
		this.ResourceLoadAdd<cCoreMasterSetting>("CoreMasterSetting", config);
		this.ResourceLoadAdd<cCharMasterSetting>("CharMasterSetting", config);
		this.ResourceLoadAdd<cStampMasterSetting>("StampMasterSetting", config);
		this.ResourceLoadAdd<cItemMasterSetting>("ItemMasterSetting", config);
		this.ResourceLoadAdd<cBackgroundMasterSetting>("BackgroundMasterSetting", config);

		// episode
		config = GetAssetBundleConfig("episode");
		this.ResourceLoadAdd<cEpisodeMasterSetting>("EpisodeMasterSetting", config);
		
		// Spriteはマスタデータからgetした上での動的ロードも
		ResourceLoadSprite("adv:object/loadtouch");

		// The section starts with the 7 requests known at this moment. The sprites found in the
		// masters are added later through RestepSection.
		this.progressValue.StartSection(this.requestCount, ProgressBlockLoad);
		// Sprite requests can raise requestCount while this waits. For example, from 7, a
		// character master with 10 new icon paths gives 17, and its own finish brings it to 16.
		// The loop ends only at zero.
		while(this.requestCount > 0)
		{
			yield return null;
		}
		this.progressValue.FinishSection();
		
		NextAction(ResendUncompleteAPIs);
	}

	/// <summary>
	/// リソースファイルのロードの結果
	/// </summary>
	/// <param name="subject">結果の受け取りに必要</param>
	void ResourceLoadNotify(cMonoBehaviourEx subject)
	{
		subject.EachSubject<cAssetBundleManager>((data) =>
		{
			var sendType = data.Command;
			// Only GetAssetBundle results are handled. Each block below fires only when data[0] is
			// that master's type.
			if(sendType != cnxDefine.eSendType.GetAssetBundle) return;
			
			// core
			Utils.TryNotNull(data[0] as cCoreMasterSetting, (master) =>
			{
				cSystem.VIPGameMgr.SetCoreMaster(master);
				ResourceLoadFinishOne();
			});
			
			Utils.TryNotNull(data[0] as cCharMasterSetting, (master) =>
			{
				cSystem.VIPGameMgr.SetCharacterMaster(master);
				// Sprite requests are added before this master counts itself finished, so
				// requestCount cannot reach zero while its icons are still pending.
				ResourceLoadAddLoadSprites<cCharMasterSetting.CharMaster>(master.Data, n => n.HomeIconPath);
				ResourceLoadAddLoadSprites<cCharMasterSetting.CharMaster>(master.Data, n => n.TalkIconPath);
				ResourceLoadFinishOne();
			});
			
			Utils.TryNotNull(data[0] as cStampMasterSetting, (master) =>
			{
				cSystem.VIPGameMgr.SetStampMaster(master);
				ResourceLoadAddLoadSprites<cStampMasterSetting.StampMaster>(master.Data, n => n.FilePath);
				ResourceLoadAddLoadSprites<cStampMasterSetting.StampMaster>(master.Data, n => n.FilePathOfChar);
				ResourceLoadFinishOne();
			});
			
			Utils.TryNotNull(data[0] as cItemMasterSetting, (master) =>
			{
				cSystem.VIPGameMgr.SetItemMaster(master);
				ResourceLoadAddLoadSprites<cItemMasterSetting.ItemMaster>(master.Data, n => n.IconPath);
				ResourceLoadFinishOne();
			});
			
			Utils.TryNotNull(data[0] as cBackgroundMasterSetting, (master) =>
			{
				cSystem.VIPGameMgr.SetBackgroundMaster(master);
				ResourceLoadFinishOne();
			});

			// episode
			Utils.TryNotNull(data[0] as cEpisodeMasterSetting, (master) =>
			{
				cSystem.VIPGameMgr.SetEpisodeMaster(master);
				ResourceLoadFinishOne();
			});
		});
	}

	/// <summary>
	/// ダウンロードした情報からアセットバンドルのローディングに必要な情報を生成
	/// </summary>
	/// <returns>AssetBundleManager（cAssetBundleManager）のRequestLoadに使用する引数</returns>
	/// <param name="bundleName">アセットバンドルの名称（core or episode or sound）</param>
	AssetBundleLoadConfig GetAssetBundleConfig(string bundleName)
	{
		// Hash and CRC come from the bundle info stored after the download step.
		var data = cSystem.DatabaseMgr.GetAssetBundleInfo(bundleName);
		var config = cAssetBundleManager.tagRequestConfig.Create(data.Hash, data.CRC);
		return new AssetBundleLoadConfig(){ bundleName = bundleName, config = config };
	}
	
	/// <summary>
	/// AssetBundleにリクエストを入れる
	/// </summary>
	/// <typeparam name="T">引き受けるデータ型</typeparam>
	/// <param name="filename">ファイル名</param>
	void ResourceLoadAdd<T>(string filename, AssetBundleLoadConfig config)
	{
		// Counts up before requesting; ResourceLoadFinishOne counts down when the loaded master is
		// handled.
		++this.requestCount;
		cSystem.AssetBundleMgr.RequestLoad<T>(this, config.bundleName, filename, config.config);
	}

	/// <summary>
	/// ロード完了時に行う
	/// </summary>
	void ResourceLoadFinishOne()
	{
		// Each completion advances the bar one step and reduces the outstanding count that
		// ResourceLoadProcess waits on.
		this.progressValue.Next();
		--this.requestCount;
	}

	/// <summary>
	/// Spriteを個別に読み込む.
	/// ShardAssetBundle専用で使用する
	/// </summary>
	/// <typeparam name="T">引き受けるデータ型</typeparam>
	/// <param name="items">対象アイテム群</param>
	/// <param name="getPath">取り出し方法</param>
	void ResourceLoadAddLoadSprites<T>(List<T> items, System.Func<T, string> getPath)
	{
		// Counts only paths newly requested, since repeats return false.
		var count = 0;
		foreach(var itemIt in items)
		{
			if(ResourceLoadSprite(getPath(itemIt)))
			{
				++count;
			}
		}
		// Extends the open section by the new requests. For example, 5 remaining steps plus 3 new
		// sprites makes 8.
		if(count > 0) this.progressValue.RestepSection(this.progressValue.remainSectionCount + count);
	}
	
	/// <summary>
	/// Spriteを個別に読み込む.
	/// ShardAssetBundle専用で使用する
	/// </summary>
	/// <returns>事前に同じファイルが読み込まれていたらfalse</returns>
	/// <param name="sourcePath">ファイル名</param>
	bool ResourceLoadSprite(string sourcePath)
	{
		// A path already requested in this pass is skipped, so shared icons are loaded once.
		if(this.loadedSprites.Contains(sourcePath))
		{
			return false;
		}

		++this.requestCount;
		this.loadedSprites.Add(sourcePath);

		var resource = ResourcePath.Create(sourcePath);
		// The pool's load callback counts the sprite as finished, which lets the load loop end.
		cSystem.ObjPoolMgr.SetObjectPool(resource.bundleName, resource.name, typeof(Sprite), false,
			(n) => this.ResourceLoadFinishOne(),
			null,
			null,
			null,
			null
		);
		return true;
	}
	
	#region エラー時のリトライ
	/// <summary>
	/// エラー処理時に送れなかった情報を再送する
	/// </summary>
	void ResendUncompleteAPIs()
	{
		// リトライの結果
		notifyBody = ResendUncompleteAPIsNotify;

		// 再送用のプログレス
		this.progressValue.StartSection(ProgressBlockLast);

		// ロード進捗
		this.progressValue.Next();

		// 再送に失敗していたらここで送る
		if(cSystem.PrefMgr.SaveData.HasUncompleteAPI())
		{
			// All stored unsent calls are posted together in one request.
			cSystem.VIPServerMgr.Post(this, cSystem.PrefMgr.SaveData.GetUncompleteAPIs().ToArray(), cVIPServerConnectManager.AutoIndicator.None);
		}
		else
		{
			NextAction(ResendUncompleteReceipt);
		}
	}
	
	/// <summary>
	/// 送れなかった情報を再送した結果
	/// </summary>
	/// <param name="subject">結果の受け取りに必要</param>
	void ResendUncompleteAPIsNotify(cMonoBehaviourEx subject)
	{
		VIPNetworkHelper.EachConnectFinishSubject(subject, (responses) =>
		{
			// After the resend finishes, the stored calls are cleared in a system transaction.
			Utils.SaveSystemTransaction(data =>
			{
				// リトライに成功したのでクリア
				data.ClearUncompleteAPIs();
			});
			NextAction(ResendUncompleteReceipt);
		});
	}
	
	/// <summary>
	/// storeIAPを叩けなかった分の再実行
	/// </summary>
	void ResendUncompleteReceipt()
	{
		// リトライの結果
		notifyBody = ResendUncompleteReceiptNotify;

		// ロード進捗
		this.progressValue.Next();

		// No request is posted here; the receipt check runs directly.
		OnCompleteResIAP();
	}

	/// <summary>
	/// 送れなかったIAPを再送した結果
	/// </summary>
	protected override void OnCompleteResIAP()
	{
		// While a stored receipt exists, it is sent, and the chain goes on to GameDataLoad only
		// when none remains.
		if(cSystem.PrefMgr.ReceiptData.HasReceipt())
		{ 
			SendReceipt();
		}
		else
		{
			NextAction(GameDataLoad);
		}
	}
	
	/// <summary>
	/// 送れなかったIAPを再送した結果
	/// </summary>
	/// <param name="subject">結果の受け取りに必要</param>
	void ResendUncompleteReceiptNotify(cMonoBehaviourEx subject)
	{
	}

	#endregion

#region ゲームデータ取得
	/// <summary>
	/// ゲームデータ取得
	/// </summary>
	void GameDataLoad()
	{
		// 通信なので結果を受け取るにはコールバック
		notifyBody = GameDataLoadNotify;
		
		// ロード進捗
		this.progressValue.Next();
		
		// ゲームデータ情報
		var getGameData = new VIPNetworkAPI.GetGameData();
		// Game data, game master and LOV master go out as one post.
		getGameData.requests = VIPNetworkAPI.Key.All;

		// ゲームデータマスタ
		var getGameMaster = new VIPNetworkAPI.GetGameMaster();

		// LOVマスタ
		var getLOVMaster = new VIPNetworkAPI.GetLOVMaster();
		getLOVMaster.platform = VIPNetworkHelper.GetPlatform();
		
		// Post
		cSystem.VIPServerMgr.Post(this, VIPNetworkHelper.APIs(getGameData, getGameMaster, getLOVMaster), cVIPServerConnectManager.AutoIndicator.None);
	}

	/// <summary>
	/// ゲームデータ取得の結果
	/// </summary>
	/// <param name="subject">結果の受け取りに必要</param>
	void GameDataLoadNotify(cMonoBehaviourEx subject)
	{
		VIPNetworkHelper.EachConnectFinishSubject(subject, "getGameData", (responses, withError) =>
		{
			var getGameData = VIPNetworkHelper.GetAPI<VIPNetworkAPI.ResGetGameData>(responses);
			var getGameMaster = VIPNetworkHelper.GetAPI<VIPNetworkAPI.ResGetGameMaster>(responses);
			var getLOVMaster = VIPNetworkHelper.GetAPI<VIPNetworkAPI.ResGetLOVMaster>(responses);

			// All three responses are required before anything is stored.
			if(getGameData != null && getGameMaster != null && getLOVMaster != null)
			{
				// ゲームデータマスタ保存
				cSystem.VIPGameMgr.SetGameMaster(getGameMaster);
				
				// LOVのサーバから来た分を保存
				cSystem.VIPGameMgr.SetLOVMasterOfServer(getLOVMaster.items);
				
				NextAction(GetIAPProduct);
			}
			else if(!withError)
			{
				// A missing response without a transport error is illegal; with an error, nothing
				// happens here.
				OnIllegalError("resGetGameData and resGetLOVMaster not found.");
			}
			
		});
	}
	
	/// <summary>
	/// アイテム課金プロダクト情報の取得
	/// </summary>
	void GetIAPProduct()
	{
		// 通信なので結果を受け取るにはコールバック
		notifyBody = GetIAPProductNotify;
		
		// ロード進捗
		this.progressValue.Next();

		// プロダクト一覧
		var productIds = cSystem.VIPGameMgr.GetAllIAPProductData().Select(n => n.productId).ToArray();
		
		// Post
		cSystem.PurchaseMgr.RequestProductData(this, productIds);
	}
	
	/// <summary>
	/// アイテム課金プロダクト情報の取得の結果
	/// </summary>
	/// <param name="subject">結果の受け取りに必要</param>
	void GetIAPProductNotify(cMonoBehaviourEx subject)
	{
		// Product success, request failure and unsupported billing all lead to Finish, so store
		// problems only log a warning and do not stop loading.
		subject.EachSubject<cPurchaseManager>((data) =>
		{
			switch(data.Command)
			{
				case cnxDefine.eSendType.ProductListReceived:
					var products = data[0] as List<cPurchaseManager.ProductInfo>;
					cSystem.VIPGameMgr.SetLOVMasterOfPlatform(products);
					NextAction(Finish);
					break;
				case cnxDefine.eSendType.ProductListRequestFailed:
					Log.Warn("Product list request failed.");
					NextAction(Finish);
					break;
				case cnxDefine.eSendType.BillingNotSupported:
					Log.Warn("Billing not supported.");
					NextAction(Finish);
					break;
				// Other purchase commands do not advance the chain.
				default:
					break;
			}
		});
	}
#endregion
	
	/// <summary>
	/// ロード処理終了
	/// </summary>
	void Finish()
	{
		// ロードバーを埋める
		this.progressValue.Finish();

		cPreferenceMigration.OnResourceLoaded();

		this.TransitionFSM("TO_NEXT");
	}

	/// <summary>
	/// プロローグまたはホームシーンへ.
	/// 再ロード中は跨がない.
	/// </summary>
	public void OnChangeToNextScene()
	{
		// Any FirstStep value below 255 goes to the prologue; others load Home.
		if((int)cSystem.PrefMgr.SaveData.FirstStep < 255)
		{
			cScenePrologue.GotoThisScene();
		}
		else
		{
			cSystem.VIPSystemMgr.ApplyLoadToScene("Home");
		}
	}
	
	/// <summary>
	/// 通信のコールバックをハンドルします.
	/// </summary>
	/// <param name="subject">subject.</param>
	public override bool Notify(cMonoBehaviourEx subject)
	{
		// Forwards every callback to the current step's handler, then to the base class.
		if(this.notifyBody != null) this.notifyBody(subject);

		return base.Notify(subject);
	}

	protected override cScene.ErrorHandle FilterErrorHandle(cScene.ErrorHandle errorHandle)
	{
		// Every error in this scene is set to return to the title.
		errorHandle.ToTitle();
		return errorHandle;
	}

	string GetResourceManifestPath()
	{
		// The manifest is cached in the cache directory under a fixed name.
		return Utils.PathCombineSlash(cSystem.IOMgr.GetDirectory(cIOManager.eDirectory.Cache), "manifest.bytes");
	}

	string GetResourcePath(string filename)
	{
		return Utils.PathCombineSlash(cSystem.IOMgr.GetDirectory(cIOManager.eDirectory.Cache), filename);
	}

	cDatabaseManager.cAssetBundleDataInfo FindManifest(cDatabaseManager.cAssetBundleManifestInfo info, string filename)
	{
		return info.Data.FirstOrDefault((elem) =>
		{
			// Backslashes are turned into slashes before comparing. With no match, the result is
			// null.
			return elem.FileName.Replace("\\", "/").Equals(filename);
		});
	}

	/// <summary>
	/// Pairs a bundle name with the hash and CRC config used for its load requests.
	/// </summary>
	struct AssetBundleLoadConfig
	{
		public string bundleName;
		public cAssetBundleManager.tagRequestConfig config;
	}
}

/*
 * Runs the client's network path end to end: API posts through VIPServerMgr, bundle loads through
 * AssetBundleMgr, and the Loading scene's start-up chain. Most tests start a ServerHost and open
 * Shop or Caution so System exists. They post with an observer from SceneData.Receiver and wait in
 * real time until its notices hold the reply. One test uses the local Listener instead, to produce
 * an undecodable body and a stalled request. A notice's first argument is either the list of API
 * replies or an Error.
 */
using System.Collections.Generic;
using System.Linq;
using Library.Common;
using UnityEngine;
using VIPNetworkAPI;
using Xunit;

// The client's API calls, asset bundles and the Loading scene against the game
// server stand-in.
public class NetworkTests : GameHost
{
	// The reply of that API among the notices; the first poster also gets getDomain's reply, and
	// calls posted in one frame may be answered in any order.
	static T Response<T>(SceneData.Receiver r) where T : class, APIObject
	{
		// Takes each notice whose first argument is an API list, picks the reply of type T from it
		// and keeps the latest. Lists without such a reply are skipped; if no notice has one, the
		// result is null.
		return r.Notices.Select(n => n[0] as List<APIObject>).Where(l => l != null).Select(l => l.GetAPI<T>()).LastOrDefault(a => a != null);
	}

	/// <summary>
	/// Allows 3000 frames with real time, so round trips on a slow machine still finish; otherwise
	/// the test fails.
	/// </summary>
	static void Wait(System.Func<bool> condition) { Assert.True(Until(condition, 3000, true)); }

	/// <summary>
	/// The first post also fetches the domain. createMember's member id and random key then log in,
	/// which stores the session id that later calls carry.
	/// </summary>
	[Fact]
	public void PostGetsTheDomainFirstThenRunsTheQueuedCallsWithTheSession()
	{
		using (new ServerHost())
		{
			Open<cSceneShop>("Shop");
			var r = SceneData.Receiver.Make();
			cSystem.VIPServerMgr.Post(r, new CheckVersion { platform = "android" }, cVIPServerConnectManager.AutoIndicator.None);
			cSystem.VIPServerMgr.Post(r, new CreateMember(), cVIPServerConnectManager.AutoIndicator.None);
			// Both replies are awaited together, since calls posted in one frame may come back in
			// either order.
			Wait(() => Response<ResCheckVersion>(r) != null && Response<ResCreateMember>(r) != null);
			Assert.Equal(10000, Response<ResCheckVersion>(r).requiredAppVersion);
			var member = Response<ResCreateMember>(r);

			cSystem.VIPServerMgr.Post(r, new Login { memberId = member.memberId, randKey = member.randKey, platform = "android" }, cVIPServerConnectManager.AutoIndicator.None);
			Wait(() => Response<ResLogin>(r) != null);
			Assert.True(cSystem.VIPServerMgr.HasSessionId());

			var getGameData = new GetGameData();
			getGameData.requests.Add("lov");
			// APIs bundles two calls into one request; the last notice holds one reply for each
			// call.
			cSystem.VIPServerMgr.Post(r, VIPNetworkHelper.APIs(getGameData, new GetGameMaster()), cVIPServerConnectManager.AutoIndicator.None);
			Wait(() => Response<ResGetGameData>(r) != null);
			var multi = (List<APIObject>)r.Notices.Last()[0];
			Assert.Equal(100, multi.GetAPI<ResGetGameData>().lov.free);
			Assert.NotNull(multi.GetAPI<ResGetGameMaster>());

			// A server error reaches the observer, and its code picks the way back (to title here).
			int before = r.Notices.Count;
			// A wrong random key makes the server refuse the login with error 120.
			cSystem.VIPServerMgr.Post(r, new Login { memberId = member.memberId, randKey = "wrong" }, cVIPServerConnectManager.AutoIndicator.None);
			Wait(() => r.Notices.Count > before);
			Assert.Equal(cnxDefine.eSendType.ServerError, r.Notices.Last().Command);
			var error = (Error)r.Notices.Last()[0];
			Assert.Equal(120, error.error);
			Assert.True(new cScene.ErrorHandle(r, error).useTransition);
		}
	}

	[Fact]
	public void AnUnreadableReplyIsBadBytesAndAStalledOneTimesOut()
	{
		using (var listener = new Listener { Hang = 40000 })
		{
			Open<cSceneShop>("Shop");
			var r = SceneData.Receiver.Make();
			// The listener answers getDomain with bytes that are not the body cipher.
			cNetworkMasterSetting.Instance.Items[0].url = listener.Url;
			cSystem.VIPServerMgr.Post(r, new CheckVersion(), cVIPServerConnectManager.AutoIndicator.None);
			Wait(() => r.Notices.Count >= 1);
			Assert.Equal(cnxDefine.eSendType.ServerError, r.Notices[0].Command);
			// An undecodable body is reported as a server error carrying the client's BadBytes
			// code, not as a connection error.
			Assert.Equal(ErrorCode.BadBytes, ((Error)r.Notices[0][0]).error);

			// The error holds the queue, so it is cleared and the network unpaused before the next
			// call. Zero retries make a single timeout final.
			cSystem.VIPServerMgr.ClearRequest();
			cSystem.ConnectMgr.PauseNetwork = false;
			cSystem.ConnectMgr.AutoRetryCount = 0;
			// Under hang/ the listener sleeps 40000 ms without answering, so the client's own
			// timeout fires first.
			cNetworkMasterSetting.Instance.Items[0].url = listener.Url + "hang/";
			cSystem.VIPServerMgr.Post(r, new CheckVersion(), cVIPServerConnectManager.AutoIndicator.None);
			// A large frame budget with real time leaves room for that timeout to run out.
			Assert.True(Until(() => r.Notices.Count >= 2, 100000, true));
			Assert.Equal(cnxDefine.eSendType.ConnectTimeOut, r.Notices[1].Command);
		}
	}

	/// <summary>
	/// checkVersion runs first. The manifest reply then gives each bundle's hash and CRC, which the
	/// load requests quote.
	/// </summary>
	[Fact]
	public void BundlesListedInTheManifestHandTheirAssetsToTheRequester()
	{
		using (new ServerHost())
		{
			Open<cSceneShop>("Shop");
			var r = SceneData.Receiver.Make();
			cSystem.VIPServerMgr.Post(r, new CheckVersion(), cVIPServerConnectManager.AutoIndicator.None);
			Wait(() => Response<ResCheckVersion>(r) != null);
			cSystem.VIPServerMgr.GetResourceManifest(r, cVIPServerConnectManager.AutoIndicator.None);
			Wait(() => r.Notices.Last()[0] is cDatabaseManager.cAssetBundleManifestInfo);
			cSystem.DatabaseMgr.SetAssetBundleInfo((cDatabaseManager.cAssetBundleManifestInfo)r.Notices.Last()[0]);
			// Clearing the notices lets the load replies be read from index 0.
			r.Notices.Clear();
			var core = cSystem.DatabaseMgr.GetAssetBundleInfo("core");

			var config = cAssetBundleManager.tagRequestConfig.Create(core.Hash, core.CRC);
			cSystem.AssetBundleMgr.RequestLoad<cCoreMasterSetting>(r, "core", "CoreMasterSetting", config);
			cSystem.AssetBundleMgr.RequestLoad<cCharMasterSetting>(r, "core", "CharMasterSetting", config);
			Wait(() => r.Notices.Count >= 2);
			Assert.Equal(1, ((cCoreMasterSetting)r.Notices[0][0]).ResourceVersion);
			Assert.Equal(5, ((cCharMasterSetting)r.Notices[1][0]).Data.Count);
			// Each load holds one reference on core, and each Release drops one: 2, then 1, then
			// 0.
			Assert.Equal(2, cSystem.AssetBundleMgr.GetReferenceCount("core"));
			cSystem.AssetBundleMgr.Release("core", false);
			Assert.Equal(1, cSystem.AssetBundleMgr.GetReferenceCount("core"));
			cSystem.AssetBundleMgr.Release("core", false);
			Assert.Equal(0, cSystem.AssetBundleMgr.GetReferenceCount("core"));

			// A later manifest's record of a bundle replaces the one kept before.
			var none = new cDatabaseManager.cAssetBundleManifestInfo.cSceneInfo[0];
			// This manifest holds only a core record with a different hash and a CRC one higher.
			cSystem.DatabaseMgr.SetAssetBundleInfo(new cDatabaseManager.cAssetBundleManifestInfo(
				new[] { new cDatabaseManager.cAssetBundleDataInfo(new Hash128(5, 6, 7, 8), core.CRC + 1, "core") }, 2, new string[0], none));
			Assert.Equal(core.CRC + 1, cSystem.DatabaseMgr.GetAssetBundleInfo("core").CRC);

			// A bundle the server does not hold fails with the asset's name for the retry count.
			cSystem.ConnectMgr.AutoRetryCount = 0;
			cSystem.AssetBundleMgr.RequestLoad<TextAsset>(r, "missing", "thing", config);
			Wait(() => r.Notices.Count >= 3);
			Assert.Equal(cnxDefine.eSendType.ConnectError, r.Notices[2].Command);
			// The error notice's second argument names the asset, and the failed request leaves
			// the queue empty.
			Assert.Equal("thing", r.Notices[2][1]);
			Assert.Equal(0, cSystem.AssetBundleMgr.RequestCount);
		}
	}

	[Fact]
	public void LoadingRunsTheWholeChainAndARestartedServerLogsTheMemberInAgain()
	{
		// The state file lies in this test's run folder, so it is removed with the folder and the
		// second server reads what the first one saved.
		string state = System.IO.Path.Combine(RunDirectory, "server-state.json");
		int memberId, port;
		using (var server = new ServerHost("--state", state))
		{
			port = server.Port;
			Open<cSceneCaution>("Caution");
			// TO_NEXT marks the end of the chain. By then the bar is full, five characters and 100
			// free LOV are loaded, and the member is registered.
			var loading = SceneData.StartLoading();
			var fsm = loading.GetComponent<PlayMakerFSM>();
			Assert.True(Until(() => fsm.SentEvents.Contains("TO_NEXT"), 3000, true));
			Assert.Equal(1f, loading.progressBar.anchorMax.x, 3);
			Assert.Equal(5, cSystem.VIPGameMgr.GetAllCharacterData().Count);
			Assert.Equal(100, cSystem.VIPGameMgr.lovCount.freeCount);
			Assert.Equal(cVIPPrologue.eFirstStep.RegisteredMember, cSystem.PrefMgr.SaveData.FirstStep);
			memberId = cSystem.PrefMgr.AccountData.MemberId;
			Assert.True(memberId > 0);
			// Both changes are posted directly, so the second run can show they were kept: 42 free
			// LOV and the new name.
			SceneData.Call(new DebugSetFreeLOV { freeLov = 42 }, new UpdateProfile { name = "湊" });
		}

		// The server starts again on its state file: the saved member logs in with what it had.
		using (new ServerHost("--state", state, "--port", port.ToString()))
		{
			// The client keeps its account data between the runs, so Loading logs in with the same
			// member id.
			var loading = SceneData.StartLoading();
			var fsm = loading.GetComponent<PlayMakerFSM>();
			Assert.True(Until(() => fsm.SentEvents.Contains("TO_NEXT"), 3000, true));
			Assert.Equal(memberId, cSystem.PrefMgr.AccountData.MemberId);
			Assert.Equal(42, cSystem.VIPGameMgr.lovCount.freeCount);
			Assert.Equal("湊", cSystem.VIPGameMgr.playerProfile.name);
		}
	}

	[Fact]
	public void ANewerRequiredAppVersionStopsLoadingAtTheStoreDialog()
	{
		// The required version is set above the client's own, so Loading stops at a popup offering
		// the store.
		using (new ServerHost("--required-app-version", "20000"))
		{
			Open<cSceneCaution>("Caution");
			var loading = SceneData.StartLoading();
			Assert.True(Until(() => SceneData.OpenPopups().Count > 0, 3000, true));
			var popup = SceneData.OpenPopups().Single();
			Assert.Equal(Localize.S("popup_required_versionup_body"), SceneData.Text(popup, "m_Message"));
			Assert.Equal(Localize.S("button_store"), SceneData.Text(popup, "m_RightButton"));
			// Thirty more frames show that Loading neither moves on nor logs in behind the dialog.
			Frames(30);
			Assert.DoesNotContain("TO_NEXT", loading.GetComponent<PlayMakerFSM>().SentEvents);
			Assert.False(cSystem.VIPServerMgr.HasSessionId());
		}

		// A version name of two parts counts as x.y.0, so 1.1 is 10100, not below 10000.
		string shown = Application.version;
		// The shown version is restored in finally, so later tests see it unchanged even if the
		// assertion fails.
		try
		{
			Application.version = "1.1";
			Assert.Equal(10100, VIPNetworkHelper.GetAppVersionValue(100, 3));
		}
		finally { Application.version = shown; }
	}
}

using System.Collections.Generic;
using System.Linq;
using Library.Common;
using VIPNetworkAPI;
using Xunit;

// The HTTP queue (cConnectionManager and cConnectionItem) as the game joins it, through
// cVIPServerConnectManager, against a local HTTP listener that answers in the body cipher. (The
// timeout is met in NetworkTests.)
public class HttpQueueTests : GameHost
{
	public HttpQueueTests() { Open<cSceneShop>("Shop"); }

	static void Post(SceneData.Receiver r, APIObject api) { cSystem.VIPServerMgr.Post(r, api, cVIPServerConnectManager.AutoIndicator.None); }

	// The calls whose replies reached the observer, in order.
	static IEnumerable<string> Answered(SceneData.Receiver r)
	{
		return r.Notices.Where(n => n.Command == cnxDefine.eSendType.ConnectFinished).Select(n => ((List<APIObject>)n[cVIPServerConnectManager.NotifyArg_Finish_Request])[0].GetName());
	}

	[Fact]
	public void CallsRunOneAtATimeInOrderRetriesStayHiddenAndAnErrorHoldsTheQueueUntilRetried()
	{
		using (var server = new Listener())
		{
			// getDomain names the listener's "fail" folder as the API domain; other calls get an empty reply.
			server.Body = path => VIPNetworkHelper.Encode(!path.EndsWith("/getDomain") ? new Dictionary<string, object>()
				: new Dictionary<string, object> { ["resGetDomain"] = new Dictionary<string, object> { ["domain"] = server.Url + "fail/", ["resourceDomain"] = server.Url } });
			cNetworkMasterSetting.Instance.Items[0].url = server.Url + "fail/";
			server.Failures = 2;
			var r = SceneData.Receiver.Make();
			Post(r, new CheckVersion());
			Post(r, new CreateMember());
			Post(r, new GetNews());
			Assert.True(Until(() => r.Notices.Count == 4, 3000, true));
			// Two failures, then the third try (AutoRetryCount 2) of getDomain succeeds without an
			// error notice; the calls it held follow one at a time, in the order their threads
			// reserve them.
			Assert.Equal("getDomain", Answered(r).First());
			Assert.Equal(new[] { "checkVersion", "createMember", "getNews" }, Answered(r).Skip(1).OrderBy(n => n));
			Assert.Equal(1, server.MostAtOnce);
			Assert.Equal(6, server.Count);

			// A call that fails past its retries is reported and the game holds the queue; its retry
			// goes first.
			server.Failures = 10;
			Post(r, new GetNews());
			Assert.True(Until(() => r.Notices.Count == 5, 3000, true));
			Assert.Equal(cnxDefine.eSendType.ConnectError, r.Notices[4].Command);
			Post(r, new CheckVersion());
			// Reserved from its thread, it waits behind the failed call.
			Assert.True(Until(() => cSystem.ConnectMgr.RequestCount == 1, 30, true));
			Frames(30);
			Assert.Equal(5, r.Notices.Count);
			server.Failures = 0;
			cSystem.VIPServerMgr.RetryLastConnect();
			Assert.True(Until(() => r.Notices.Count == 7, 3000, true));
			Assert.Equal(new[] { "getNews", "checkVersion" }, Answered(r).Skip(4));
			Assert.Equal(0, cSystem.ConnectMgr.RequestCount);
		}
	}
}

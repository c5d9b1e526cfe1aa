using System.Collections.Generic;
using Library.Common;
using UnityEngine;
using Xunit;

// Job 8: the HTTP queue (cConnectionManager and cConnectionItem) against a local HTTP listener.
public class HttpQueueTests : GameHost
{
	// Stands for a caller of the queue: adds its request on ConnectBegin and records the notices.
	public class Requester : cMonoBehaviourEx
	{
		public string Url;
		public readonly List<string> Notices = new List<string>();
		public override bool Notify(cMonoBehaviourEx subject)
		{
			subject.EachSubject<cConnectionItem>(data =>
			{
				if (data.Command == cnxDefine.eSendType.ConnectBegin) ((cConnectionItem)subject).CreateWWW(Url);
				else Notices.Add(data.Command + (data[0] is WWW www ? ":" + www.text : data[0] is string e ? ":" + e : ""));
			});
			return base.Notify(subject);
		}
	}

	Requester Request(string url, float timeout = -1)
	{
		var r = new GameObject("requester").AddComponent<Requester>();
		r.Url = url;
		cSystem.ConnectMgr.ReserveRequest(r, false, timeout);
		return r;
	}

	public HttpQueueTests() { Open<cSceneShop>("Shop"); }

	[Fact]
	public void RequestsRunOneAtATimeInOrderAndRetriesStayHidden()
	{
		using (var server = new Listener())
		{
			server.Failures = 2;
			var first = Request(server.Url + "ok");
			var flaky = Request(server.Url + "fail");
			var last = Request(server.Url + "ok");
			Assert.True(Until(() => last.Notices.Count > 0, 3000, true));
			Assert.Equal(1, server.MostAtOnce);
			Assert.Equal(new[] { "ConnectFinished:/ok" }, first.Notices);
			// Two failures, then the third try (AutoRetryCount 2) succeeds without an error notice.
			Assert.Equal(new[] { "ConnectFinished:/fail" }, flaky.Notices);
			Assert.Equal(5, server.Count);

			server.Failures = 10;
			var broken = Request(server.Url + "fail");
			Assert.True(Until(() => broken.Notices.Count > 0, 3000, true));
			Assert.Equal("ConnectError:500 Internal Server Error", broken.Notices[0]);
		}
	}

	[Fact]
	public void ATimeoutIsReportedAndAPauseHoldsTheQueue()
	{
		using (var server = new Listener())
		{
			cSystem.ConnectMgr.AutoRetryCount = 0;
			var slow = Request(server.Url + "hang", 0.2f);
			Assert.True(Until(() => slow.Notices.Count > 0, 3000, true));
			Assert.Equal(new[] { "ConnectTimeOut" }, slow.Notices);

			cSystem.ConnectMgr.PauseNetwork = true;
			var held = Request(server.Url + "ok");
			Frames(30);
			Assert.Empty(held.Notices);
			Assert.Equal(1, cSystem.ConnectMgr.RequestCount);
			cSystem.ConnectMgr.PauseNetwork = false;
			Assert.True(Until(() => held.Notices.Count > 0, 3000, true));
			Assert.Equal(0, cSystem.ConnectMgr.RequestCount);
		}
	}
}

/*
 * Loads news into a scroll list, in pages of 10, when the popup opens and when More is pressed.
 * Each request's offset is the number of entries already shown. Notify then appends only items
 * whose newsId is not already in newsIds.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class cNewsPopup : cMonoBehaviourEx, cPopupCustom.IOnOpenPopup {

	public ScrollRect newsEntryPane;
	public Button moreButton;
	public cText noNews;

	private List<int> newsIds = new List<int>();

	public void OnOpenPopup() {
		// Only an open with nothing loaded sends a request; both panes stay hidden until the
		// response decides which one to show.
		if(newsIds.Count == 0) {
			newsEntryPane.SafeSetActivate(false);
			noNews.SafeSetActivate(false);

			StartListRequest();
		}
	}

	public void OnMore() {
		CommonResource.PlayClick();
		StartListRequest();
	}

	private void StartListRequest() {
		var req = new VIPNetworkAPI.GetNews();
		req.limit = 10;
		req.offset = newsIds.Count;
		req.platform = VIPNetworkHelper.GetPlatform();
		req.types.Add(VIPNetworkAPI.NewsType.Public);
		if(cSystem.VIPServerMgr.HasSessionId()) {
			req.types.Add(VIPNetworkAPI.NewsType.Private);
		}
		cSystem.VIPServerMgr.Post(this, req);
	}

	public override bool Notify(cMonoBehaviourEx subject) {
		subject.EachConnectFinishSubject(responses => {
			var res = VIPNetworkHelper.GetAPI<VIPNetworkAPI.ResGetNews>(responses);
			if(res != null) {

				// リストアドした分は追加しない
				var filtered = res.items.FindAll(n => { return !newsIds.Contains(n.newsId); });

				filtered.SetContentItems(
					newsEntryPane.content.gameObject,
					(n, go, index) => {
						var entry = go.GetComponent<cNewsPopupItem>();
						entry.SetNews(n);
						newsIds.Add(n.newsId);
					},
					newsIds.Count,
					1);

				if(newsIds.Count > 0) {
					newsEntryPane.SafeSetActivate(true);
				} else {
					noNews.SafeSetActivate(true);
				}

				// This checks the raw response count, not the filtered one, so More is disabled
				// only when the server returns nothing, for example at offset 10 after all ten
				// shown items.
				if(res.items.Count == 0) {
					CommonStyle.DisableMoreButton(moreButton);
				}
			}
		});

		// 通信系エラーの時はシーンへ
		subject.SendToSceneOnNetworkError();

		return base.Notify(subject);
	}

}

/*
 * Shows one news row that can expand to show its body. The body is fetched on the first expand and
 * kept in detail, and later toggles only show or hide it. SetNews clears detail, so a row given
 * different news fetches its body again.
 */
using UnityEngine;
using UnityEngine.UI;

public class cNewsPopupItem : cMonoBehaviourEx {

	private const float BaseHeight = 100;
	private const float BodyMargin = 30;

	public cText subjectText;
	public cText dateText;
	public cText bodyText;
	public GameObject newItemMark;
	public cButtonToggle openToggle;

	public bool disableNewMark;

	private VIPNetworkAPI.News news;
	private VIPNetworkAPI.ResGetNewsDetail detail;

	public void SetNews(VIPNetworkAPI.News news) {
		detail = null;
		ShowDetail(false);

		this.news = news;

		subjectText.SetMessage(news.subject);
		dateText.SetMessage(VIP.TimeDisplay(news.date));
		newItemMark.SafeSetActivate(news.readFlg == 0 && !disableNewMark);

		openToggle.SetState(false, false);
	}

	public void OnClick(bool s) {
		// 初回タップでのみ取得する。
		if(s && detail == null) {
			StartDetailRequest();
		} else {
			ShowDetail(s);
		}
	}

	private void StartDetailRequest() {
		var req = new VIPNetworkAPI.GetNewsDetail();
		req.newsId = news.newsId;
		req.type = news.type;
		cSystem.VIPServerMgr.Post(this, req);
	}

	private void ShowDetail(bool s) {
		bodyText.SafeSetActivate(s);
		var le = GetComponent<LayoutElement>();

		if(s) {
			// The expanded height is 100 plus the body's preferred height plus 30, so a body 200
			// tall gives 330; a collapsed row is 100.
			le.preferredHeight = BaseHeight + bodyText.GetComponent<Text>().preferredHeight + BodyMargin;
		} else {
			le.preferredHeight = BaseHeight;
		}
	}

	public override bool Notify(cMonoBehaviourEx subject) {
		subject.EachConnectFinishSubject(responses => {
			var res = VIPNetworkHelper.GetAPI<VIPNetworkAPI.ResGetNewsDetail>(responses);
			// Responses with a different newsId or type are ignored, so only this row's own
			// request fills it. The body is set before ShowDetail so the new height is measured on
			// the new text.
			if(res != null && res.newsId == news.newsId && res.type == news.type) {
				detail = res;
				bodyText.SetMessage(res.body);
				newItemMark.SafeSetActivate(false);

				ShowDetail(true);
			}
		});

		// 通信系エラーの時はシーンへ
		subject.SendToSceneOnNetworkError();

		return base.Notify(subject);
	}

}

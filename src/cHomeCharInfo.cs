/*
 * Shows a character info popup. Open tints the popup in the character's colors, requests the
 * profile prefab from an asset bundle, wires the follow button and the opened-episode list, then
 * opens the popup and sizes the scroll content on the next frame. The loaded prefab arrives later
 * through Notify and is placed at the top of the scroll content. Closing the popup destroys the
 * profile and releases the bundle.
 */
using Library.Common;
using Library.DesignPattern;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(cLargePopup))]
public class cHomeCharInfo : cMonoBehaviourEx
{
	public Image titleBarBackground;
	public Image bodyBackground;
	public ScrollRect scrollRect;
	public Button twitterButton;
	public GameObject episodeList;

	cLargePopup popup;
	GameObject profile;

	public void Open(int charId)
	{
		InitOne();
		// Drops the previous character's profile before the new one loads.
		ClearProfile();

		// キャラを取得
		var charData = cSystem.VIPGameMgr.GetCharacterData(charId);
		if (charData == null)
		{
			Log.Error("invalid charId: " + charId);
			return;
		}

		// きらびやか
		titleBarBackground.color = charData.FrontColor;
		bodyBackground.color = charData.BackColor;

		// プロフィール
		var path = ResourcePath.Create(charData.ProfilePrefabPath);
		var bundle = cSystem.DatabaseMgr.GetAssetBundleInfo(path.bundleName);

		// 読み込みリクエスト作成
		var request = cAssetBundleManager.tagRequestConfig.Create(bundle.Hash, bundle.CRC);
		// Loading is asynchronous; the result returns through Notify, not here.
		cSystem.AssetBundleMgr.RequestLoad<GameObject>(this, path.bundleName, path.name, request);

		// フォローは無効になっていなければ有効
		var enabled = !cSystem.VIPGameMgr.GetCoreMaster().TwitterDisabled;
		twitterButton.SafeSetActivate(enabled);
		if (enabled)
		{
			// Listeners are cleared first so repeated Open calls do not stack handlers.
			twitterButton.onClick.RemoveAllListeners();
			twitterButton.onClick.AddListener(() =>
				{
					CommonResource.PlayClick();
					// フォローするURL
					Application.OpenURL(ExternalService.CreateTwitterFollowUrl(charData.Twitter));
				});
		}

		// エピソード
		var episodes = cSystem.VIPGameMgr.GetOpenedEpisodes(charId);
		// Each episode item gets its title and a play button; the old listener is removed for the
		// same reason as the follow button.
		Utils.SetContentItems(episodes, episodeList, (n, go, _) =>
		{
			var text = go.GetComponentInChildren<Text>(true);
			text.text = n.Title;
			var button = go.GetComponentInChildren<Button>(true);
			button.onClick.RemoveAllListeners();
			button.onClick.AddListener(() =>
				{
					CommonResource.PlayClick();
					PlayEpisode(n);
				});
		}, 0, 0);

		// 前面へ
		popup.Open();

		// フレームずれるのを待ってからレイアウト再計算しないと無茶苦茶になる
		StartCoroutine(Utils.DelayForNextFrame(() =>
		{
			var rectTransform = episodeList.transform as RectTransform;

			// コンテンツ部分の高さを概算
			var height = -rectTransform.anchoredPosition.y + rectTransform.rect.height;

			// エピソードまでとしてセット
			(scrollRect.content.transform as RectTransform).SetSizeDeltaY(height);
		}));
	}

	void InitOne()
	{
		// The close listener is registered only once, on the first Open.
		if (this.popup != null)
		{
			return;
		}

		this.popup = GetComponent<cLargePopup>();

		this.popup.onClosed.AddListener(() =>
		{
			ClearProfile();
			cSystem.AssetBundleMgr.Release("charprof", true);
		});
	}

	/// <summary>
	/// プロフィール表示を消す
	/// </summary>
	void ClearProfile()
	{
		if (profile != null)
		{
			Destroy(profile);
			profile = null;
		}
	}

	/// <summary>
	/// エピソードを再生
	/// </summary>
	/// <param name="episode"></param>
	void PlayEpisode(cEpisodeMasterSetting.EpisodeMaster episode)
	{
		// ADV再生後ホームシーンに戻るようにアクションを登録
		cSystem.VIPSystemMgr.RegisterActionOnStartScene("Home", () =>
			{
				// シーンの解放中にアクションを呼ばれると落ちるので、こうしている
				var scene = cSystem.SceneCtrl.Scene as cSceneHome;
				if (scene != null)
				{
					scene.ShowCharInfo(episode.CharId);
				}
			});

		// ADVスタート
		var adventureSetting = new cVIPSystemManager.AdventureSetting(episode.ScriptPath);
		adventureSetting.messageType = cADVController.MessageWindowType.Novel;
		adventureSetting.enableExitButton = true;
		adventureSetting.skipEndOfScenario = true;
		cSystem.VIPSystemMgr.StartAdventure(adventureSetting);
	}

	/// <summary>
	/// プロフィールを読み込む
	/// </summary>
	/// <param name="prefab"></param>
	void OnLoadProfile(GameObject prefab)
	{
		ClearProfile();

		// 差し替え
		profile = Instantiate(prefab);
		profile.SafeSetParent(scrollRect.content);
		profile.SafeSetActivate(true);

		// 先頭へ
		var rectTransform = profile.transform as RectTransform;
		// Sibling index 0 puts the profile above the episode list in the content.
		rectTransform.SetSiblingIndex(0);

		// 画面の上部に置く
		rectTransform.anchoredPosition = new Vector2(0, 0);
	}

    public override bool Notify(cMonoBehaviourEx subject)
    {
        // Only GetAssetBundle results that carry a GameObject replace the profile.
        subject.EachSubject<cAssetBundleManager>(data =>
            {
                switch (data.Command)
                {
                    case cnxDefine.eSendType.GetAssetBundle:
                        var prefab = data.Argument[0] as GameObject;
                        if (prefab != null)
                        {
                            OnLoadProfile(prefab);
                        }
                        break;
                }
            });

        return base.Notify(subject);
    }
}

/*
 * Runs a tab bar whose tabs are scenes: the GameObject name of each cTabItem child must match a
 * scene name. Awake selects the tab of the active scene. Choosing another tab stores that tab's
 * name and sends TRANSITION to the PlayMakerFSM. OnChangeNextScene later loads the stored scene,
 * so it only works after a tab has been selected.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

/// <summary>
/// ゲーム内画面用のタブ切り替えボタン
/// </summary>
[DisallowMultipleComponent, AddComponentMenu("Scripts/VIP/SceneTabBar")]
public class cSceneTabBar : cTabBar {

	private PlayMakerFSM _fsm;
	private PlayMakerFSM fsm { get { if(_fsm == null) { _fsm = GetComponent<PlayMakerFSM>(); } return _fsm; } }

	private string nextScene;

	protected override void Awake() {
		base.Awake();

		// 走査してListにいれておく
		tabItems = GetComponentsInChildren<cTabItem>().Select(n => {
			return new TabPair() { tab = n };
		}).ToList();

		// タブの初期化
		Initialize();

		// どの画面で起動しているかを判定して起動時のタブを切り替える
		var sceneName = SceneManager.GetActiveScene().name;
		for(var i = 0; i < tabItems.Count; i++) {
			var t = tabItems[i];
			if(t.tab.name == sceneName) {
				SetActiveTab(i, false);
				break;
			}
		}

		// 選択される瞬間にフェードアウトハンドルを使って各シーンの処理へ通知しておく
		willSelect = (index, action) => {
			// The active scene must be a VIPSceneBase, and it is handed the action given with the
			// tab change.
			var scene = cSystem.SceneCtrl.Scene as VIPSceneBase;
			scene.OnWillTabChange(action);
		};

		onSelected.RemoveAllListeners();
		onSelected.AddListener(OnTabSelected);
	}

	private void OnTabSelected(int index) {
		// 次のシーン名を指定してフェードアウトへ
		nextScene = tabItems[index].tab.name;
		fsm.SendEvent("TRANSITION");
	}

	public void FadeOut() {
		// ここに来た時点でシーン切り替えの直前なので、破棄漏れがないようにする
		var scene = cSystem.SceneCtrl.Scene as VIPSceneBase;
		var fader = scene.GetSceneFade();
		if(fader != null) {
			fader.FadeOut();
		}
	}

	public void OnChangeNextScene() {
		// 切り替え可能になったので、FadeOutを指定してシーン遷移させる
		Utils.FastLoadScene(cSystem.SceneCtrl, nextScene);
	}

}

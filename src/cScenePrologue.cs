/*
 * Runs the first-time registration flow, tracked by the saved FirstStep progress. GotoThisScene
 * goes Home if a name already exists, plays the prologue adventure first if it has not been
 * played, or else loads this scene. Once the FSM reaches MainLoop, RegisterName shows the profile
 * form unless the profile was already sent. OnSubmit confirms the entries in a dialog and posts
 * them. Notify stores the accepted profile and saves UpdatedProfile. Finish then saves Finished
 * and moves the FSM on, so a restart skips whatever steps are already saved.
 */
using UnityEngine;
using System.Text;
using UnityEngine.Events;

public class cScenePrologue : VIPSceneBase {
	[Header("Home")]
	public cPrologueProfilePane profilePane;

	// The profile sent, kept in the game state once the server says yes.
	VIP.PlayerProfile updatingProfile = null;


	public static void GotoThisScene() {
		// A non-empty name means registration already happened, so progress is forced to Finished
		// and the Home scene loads instead.
		if (!string.IsNullOrEmpty(cSystem.VIPGameMgr.playerProfile.name)) {
			Log.Warn("prologue already finished");
			Utils.SaveSystemTransaction(saveData => saveData.FirstStep = cVIPPrologue.eFirstStep.Finished, true);
			Utils.FastLoadScene(cSystem.SceneCtrl, "Home");
			return;
		}

		// プロローグの前半がまだ再生されていない
		if (cSystem.PrefMgr.SaveData.FirstStep < cVIPPrologue.eFirstStep.PlayedPrologue) {
			// プロローグの前半を再生してから次のシーンに行く
			var setting = new cVIPSystemManager.AdventureSetting("prologue:prologue.vipscript.bytes");
			setting.endAction = () => {
				// Progress is saved only in the end action, so until the adventure ends a later
				// call plays it again.
				Utils.SaveSystemTransaction(saveData => saveData.FirstStep = cVIPPrologue.eFirstStep.PlayedPrologue, true);
			};
			setting.nextScene = "Prologue";
			cSystem.VIPSystemMgr.StartAdventure(setting);
		} else {
			// シーンに行くだけ
			Utils.FastLoadScene(cSystem.SceneCtrl, "Prologue");
		}
	}


	override protected void Awake() {
		base.Awake();
		// Form stays hidden until RegisterName decides it is needed.
		this.profilePane.SafeSetActivate(false);
	}

	override protected void ReadyToStart() {
		Log.Info("first step: " + cSystem.PrefMgr.SaveData.FirstStep);
		TransitionFSM("TRANSITION");

		// RegisterName waits until the FSM has reached the MainLoop state.
		StartCoroutine(WaitForFSMState("MainLoop", () => {
			NextAction(RegisterName);
		}));
	}

	public void OnChangeToNextScene() {
		Utils.FastLoadScene(cSystem.SceneCtrl, "Home");
	}

	void RegisterName() {
		// The profile was accepted in an earlier run, so the form is skipped.
		if (cSystem.PrefMgr.SaveData.FirstStep >= cVIPPrologue.eFirstStep.UpdatedProfile) {
			NextAction(Finish);
			return;
		}
		this.profilePane.SafeSetActivate(true);
	}

	public void OnSubmit() {
		CommonResource.PlayClick();

		if (!this.profilePane.CanSubmit()) {
			return;
		}
		string name = this.profilePane.GetName();
		cBirthday.ValueTuple birthdayValue = this.profilePane.GetBirthday();
		string personality = this.profilePane.GetPersonality();

		// Each field becomes three lines through AppendData: label, value, then a blank line. A
		// red warning and the question follow.
		StringBuilder sb = new StringBuilder();
		AppendData(sb, "名前", name);
		AppendData(sb, "生年月日", birthdayValue.ToString());
		AppendData(sb, "性格", personality);
		sb.AppendLine("<color=red>名前は変更できません。</color>");
		sb.Append("これで登録してよろしいですか？");

		var body = sb.ToString();

		var pu = Utils.CreateCommonDialog(this);
		Utils.UseCaption(pu, "プロフィール登録", false);
		pu.SetBodySupportRichText(true);
		Utils.UseMessage(pu, body, false);
		Utils.UsePositiveButton(pu, "button_yes", delegate {
			VIPNetworkAPI.UpdateProfile api = new VIPNetworkAPI.UpdateProfile();
			api.name = name;
			api.birthday = birthdayValue.date;
			api.birthdayMask = birthdayValue.mask;
			api.personality = personality;
			// Built before posting and holding only these four fields; Notify stores it only after
			// the server accepts.
			this.updatingProfile = new VIP.PlayerProfile() { name = name, birthday = api.birthday, birthdayMask = api.birthdayMask, personality = personality };
			cSystem.VIPServerMgr.Post(this, api, cVIPServerConnectManager.AutoIndicator.Full, true, false);
		});
		Utils.UseNegativeButton(pu, "button_no");
		pu.IsManualHeightChange = true;
		pu.SetFrameHeight(800);
		pu.Open();
	}

	static void AppendData(StringBuilder sb, string tag, object value) {
		sb.AppendLine(tag);
		sb.AppendLine(value.ToString());
		sb.AppendLine(string.Empty);
	}

	public override bool Notify(cMonoBehaviourEx subject) {
		VIPNetworkHelper.EachConnectFinishSubject(subject, delegate(System.Collections.Generic.List<VIPNetworkAPI.APIObject> responses) {
			// Only the server's yes to updateProfile moves on; the form stays for another try.
			var res = VIPNetworkHelper.GetAPI<VIPNetworkAPI.ResUpdateProfile>(responses);
			if (res == null || !res.status) return;
			cSystem.VIPGameMgr.SetPlayerProfile(this.updatingProfile);
			this.profilePane.SafeSetActivate(false);
			// UpdatedProfile is saved before Finish, so a restart between the two steps goes
			// straight to Finish through RegisterName.
			Utils.SaveSystemTransaction(saveData => saveData.FirstStep = cVIPPrologue.eFirstStep.UpdatedProfile, true);
			NextAction(Finish);
		});
		return base.Notify(subject);
	}

	/// <summary>
	/// Reached after a successful update or when UpdatedProfile was already saved.
	/// </summary>
	void Finish() {
		// プロローグは全部再生したとする
		Utils.SaveSystemTransaction(saveData => saveData.FirstStep = cVIPPrologue.eFirstStep.Finished, true);
		TransitionFSM("TO_NEXT");
	}
}

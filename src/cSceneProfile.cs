/*
 * Shows the player's stored profile in editable fields and saves changes when the user leaves the
 * tab. ReadyToStart copies the profile from the game manager into the fields. Birthday, prefecture
 * and personality are edited in sub-panels reached by FSM transitions, and their results return
 * through the *EditEnd methods. OnWillTabChange builds a profile from the fields and compares it
 * with the stored one. If it differs, the update is posted and the tab change waits until Notify
 * sees the server accept it.
 */
using UnityEngine;

[DisallowMultipleComponent]
public class cSceneProfile : VIPSceneBase {
	[Header("Profile")]
	public cTitleBar titleBar;
	public cProfileTextItem editName;
	public cProfileItem editBirthday;
	public cProfileItem editPrefecture;
	public cProfileItem editPersonality;
	public cProfileTextItem editFavoriteFood;
	public cProfileTextItem editHobby;
	public cProfileTextItem editFavoriteColor;
	public cProfileTextItem editTypeOfPreference;
	/// <summary>
	/// Profile posted by OnWillTabChange; it is written to the game manager only when Notify sees a
	/// successful update response.
	/// </summary>
	VIP.PlayerProfile updatingProfile = null;
	/// <summary>
	/// The tab change's onOk callback, held back until that success; on a failed or missing
	/// response it is never called and the tab stays.
	/// </summary>
	System.Action updatingFinishAction = null;
	/// <summary>
	/// Birthday kept as date plus mask, because OnWillTabChange reads the birthday from here and
	/// not from the field's display text.
	/// </summary>
	cBirthday.ValueTuple birthdayValue;
	
	protected override void ReadyToStart() {
		cVIPGameManager gm = cSystem.VIPGameMgr;
		VIP.PlayerProfile pro = gm.playerProfile;

		this.birthdayValue = new cBirthday.ValueTuple() { date = pro.birthday, mask = pro.birthdayMask };

		this.editName.text = pro.name;
		this.editBirthday.text = this.birthdayValue.ToString();
		this.editPrefecture.text = pro.prefecture;
		this.editPersonality.text = pro.personality;
		this.editFavoriteFood.text = pro.favoriteFood;
		this.editHobby.text = pro.hobby;
		this.editFavoriteColor.text = pro.favoriteColor;
		this.editTypeOfPreference.text = pro.typeOfPreference;
		TransitionFSM("TRANSITION");
	}

	public void OnProfileEndEdit() {
	}

	public void OnBack() {
		CommonResource.PlayClick();
		TransitionFSM("BACK");
	}

	public void EditBirthday() {
		CommonResource.PlayClick();
		TransitionFSM(Library.Common.cnxDefine.cPlayMaker.TO_EDIT_BIRTHDAY);
	}

	public void EditPrefecture() {
		CommonResource.PlayClick();
		TransitionFSM(Library.Common.cnxDefine.cPlayMaker.TO_EDIT_PREFECTURE);
	}

	public void EditPersonality() {
		CommonResource.PlayClick();
		TransitionFSM(Library.Common.cnxDefine.cPlayMaker.TO_EDIT_PERSONALITY);
	}

	/// <summary>
	/// The tuple and the shown text are updated together, so the value saved on tab change matches
	/// what the user sees.
	/// </summary>
	public void OnBirthdayEditEnd(cBirthday.ValueTuple value) {
		this.birthdayValue = value;
		this.editBirthday.text = this.birthdayValue.ToString();
		OnProfileEndEdit();
	}

	public void OnPrefectureEditEnd(string prefecture) {
		this.editPrefecture.text = prefecture;
		OnProfileEndEdit();
	}

	public void OnPersonalityEditEnd(string personality) {
		this.editPersonality.text = personality;
		OnProfileEndEdit();
	}

	public void OnClosedSubMenu() {
		titleBar.SetTitleText(Localize.S("profile_title"));
		titleBar.SetBackButtonActivate(false);
	}

	public void ShowCloseness() {
		CommonResource.PlayClick();
		TransitionFSM(Library.Common.cnxDefine.cPlayMaker.TO_SHOW_CLOSENESS);
	}

	public void ShowItems() {
		CommonResource.PlayClick();
		TransitionFSM(Library.Common.cnxDefine.cPlayMaker.TO_SHOW_ITEMS);
	}

	/// <summary>
	/// Closes any open edit sub-panel first. If the built profile equals the stored one, onOk runs
	/// at once; otherwise onOk is parked and only Notify's success path calls it.
	/// </summary>
	public override void OnWillTabChange(System.Action onOk) {
		SendOnCloseSubMenu<cEditBirthday>();
		SendOnCloseSubMenu<cEditPersonality>();
		SendOnCloseSubMenu<cEditPrefecture>();
		cVIPGameManager gm = cSystem.VIPGameMgr;
		VIP.PlayerProfile pro = new VIP.PlayerProfile() {
			name = this.editName.text,
			birthday = birthdayValue.date,
			birthdayMask = birthdayValue.mask,
			prefecture = this.editPrefecture.text,
			personality = this.editPersonality.text,
			favoriteFood = this.editFavoriteFood.text,
			hobby = this.editHobby.text,
			favoriteColor = this.editFavoriteColor.text,
			typeOfPreference = this.editTypeOfPreference.text
		};

		if (!pro.Equals(gm.playerProfile)) {
			this.updatingProfile = pro;
			this.updatingFinishAction = onOk;
			VIPNetworkAPI.UpdateProfile api = VIPConvert.ToAPIUpdateProfile(pro);
			// The handle passed as the first argument makes this scene receive the finished
			// connection in Notify.
			cSystem.VIPServerMgr.Post(this, api, cVIPServerConnectManager.AutoIndicator.Full, true, false);
		} else {
			onOk();
		}
	}

	/// <summary>
	/// Only the first child of type T that GetComponentInChildren finds is told to exit; if there
	/// is none, nothing happens.
	/// </summary>
	void SendOnCloseSubMenu<T>() where T : cSubPanelBase {
		T settingPanel = GetComponentInChildren<T>();
		if (settingPanel != null) {
			settingPanel.OnExitScene();
		}
	}

	/// <summary>
	/// A finished connection commits updatingProfile and releases the tab change only when it
	/// carries a ResUpdateProfile with a true status.
	/// </summary>
	public override bool Notify(cMonoBehaviourEx subject) {
		VIPNetworkHelper.EachConnectFinishSubject(subject, delegate(System.Collections.Generic.List<VIPNetworkAPI.APIObject> responses){
           VIPNetworkAPI.ResUpdateProfile resProfile = VIPNetworkHelper.GetAPI<VIPNetworkAPI.ResUpdateProfile>(responses);
			if (resProfile != null && resProfile.status) {
				cSystem.VIPGameMgr.SetPlayerProfile(this.updatingProfile);
				this.updatingFinishAction();
			}
        });
		return base.Notify(subject);
	}

	public override bool CanDirectTalk(int charId) {
		return CanDirectTalkCommon(true);
	}
}

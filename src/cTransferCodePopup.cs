/*
 * Shows the account's transfer code and lets the user renew it. Opening clears the text, hides the
 * refreshed mark and requests the current code. Renewing asks for confirmation in a common dialog
 * before posting a renew request. Notify writes whichever code comes back, shows the refreshed
 * mark only after a renewal, and passes network errors to the scene.
 */
using UnityEngine;
using UnityEngine.UI;

public class cTransferCodePopup : cMonoBehaviourEx, cPopupCustom.IOnOpenPopup
{
	public Transform refreshedComp;
	public cText transferCodeText;

	public void OnOpenPopup()
	{
		// Cleared first so the previous code doesn't show while the request is pending.
		refreshedComp.SafeSetActivate(false);
		transferCodeText.SetMessage(string.Empty);

		var api = new VIPNetworkAPI.GetTransferCode();
		cSystem.VIPServerMgr.Post(this, api);
	}

	public void OnRenew()
	{
		CommonResource.PlayClick();

		var popup = Utils.CreateCommonDialog(cSystem.SceneCtrl.Scene);
		Utils.UseCaption(popup, "popup_renew_transfercode_caption", true);
		Utils.UseMessage(popup, "popup_renew_transfercode_body", true);
		Utils.UsePositiveButton(popup, "button_yes", RunRenew, true);
		// The "no" button has no action of its own.
		Utils.UseNegativeButton(popup, "button_no", null, true);
		popup.Open();
	}

	private void RunRenew()
	{
		var api = new VIPNetworkAPI.RenewTransferCode();
		cSystem.VIPServerMgr.Post(this, api);
	}

	public override bool Notify(cMonoBehaviourEx subject)
	{
		VIPNetworkHelper.EachConnectFinishSubject(subject, responses => {

			// Both reply types are checked in one pass because either request finishes here.
			var res1 = VIPNetworkHelper.GetAPI<VIPNetworkAPI.ResGetTransferCode>(responses);
			if (res1 != null) {
				transferCodeText.SetMessage(res1.transferCode);
			}

			var res2 = VIPNetworkHelper.GetAPI<VIPNetworkAPI.ResRenewTransferCode>(responses);
			if (res2 != null) {
				transferCodeText.SetMessage(res2.transferCode);
				refreshedComp.SafeSetActivate(true);
			}
		});

		Utils.SendToSceneOnNetworkError(subject);

		return base.Notify(subject);
	}
}

/*
 * Collects and sends a new contact message. Submitting trims the body and marks the field if the
 * result is empty. Otherwise it shows the body in a confirmation popup whose right button posts
 * it, with a subject cut from the body and the device model name. When the post reply arrives,
 * onSubmitted fires so the owner can reset and reload.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class cContactPopupNew : cMonoBehaviourEx
{
	[SerializeField]
	private GameObject inputField;

	[SerializeField]
	private InputField bodyInput;

	[SerializeField]
	private cButtonToggle openButton;

	[SerializeField]
	private cPopupCustom confirmPopup;

	/// <summary>
	/// Raised when a post reply arrives.
	/// </summary>
	public UnityEvent onSubmitted;

	private const float CloseHeight = 100f;
	private const float OpenHeight = 700f;
	private const int SubjectCharCountFromBody = 20;

	public void Init()
	{
		CommonStyle.SetAttensionMode(bodyInput, false);
		bodyInput.text = string.Empty;
	}

	public void OpenInput(bool s)
	{
		inputField.SafeSetActivate(s);
		// The pane is 100 high when closed and 700 when open.
		GetComponent<LayoutElement>().preferredHeight = s ? OpenHeight : CloseHeight;
		openButton.SetState(s, false);
	}

	public void OnSubmit()
	{
		CommonResource.PlayClick();

		var body = bodyInput.text.Trim();
		var ok = true;

		if (!IsBodyOk(body)) {
			ok = false;
			CommonStyle.SetAttensionMode(bodyInput, true);
		}

		if (ok) {
			confirmPopup.SetScrollableText(body);
			// Clearing first keeps the handler for an earlier body from also posting when the
			// popup is reused.
			confirmPopup.popup.ClearRightButtonEvent();
			confirmPopup.popup.SetRightButtonEvent(() => StartContactUsRequest(body));
			confirmPopup.OpenStatic();
		}
	}

	private bool IsBodyOk(string body)
	{
		// The body is trimmed before this check, so input made only of spaces fails as well.
		return !string.IsNullOrEmpty(body);
	}

	private string CreateSubject(string body)
	{
		// The subject is the body shortened to 20 characters.
		return VIP.AbridgeText(body, SubjectCharCountFromBody);
	}

	private void StartContactUsRequest(string body)
	{
		var api = new VIPNetworkAPI.PostContact();
		api.subject = CreateSubject(body);
		api.body = body;
		api.device = Utils.GetDeviceModelName();
		cSystem.VIPServerMgr.Post(this, api);
	}

	public override bool Notify(cMonoBehaviourEx subject)
	{
		VIPNetworkHelper.EachConnectFinishSubject(subject, responses => {
			var post = VIPNetworkHelper.GetAPI<VIPNetworkAPI.ResPostContact>(responses);
			if (post != null) {
				onSubmitted.Invoke();
			}
		});

		Utils.SendToSceneOnNetworkError(subject);
		return base.Notify(subject);
	}
}

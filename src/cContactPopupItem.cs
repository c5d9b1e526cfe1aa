/*
 * Displays one contact entry with its subject, date, an unread mark and a background color chosen
 * by type, and loads the body on demand. The first time the toggle opens the entry, the detail is
 * requested and the row expands when the reply arrives. Later toggles reuse the stored detail and
 * only resize the row. SetContact drops any stored detail, so a reused row never shows another
 * entry's body.
 */
using UnityEngine;
using UnityEngine.UI;

public class cContactPopupItem : cMonoBehaviourEx
{
	[SerializeField]
	private cText subjectText;

	[SerializeField]
	private cText dateText;

	[SerializeField]
	private cText bodyText;

	[SerializeField]
	private GameObject newItemMark;

	[SerializeField]
	private cButtonToggle openToggle;

	private const float BaseHeight = 100f;
	private const float BodyMargin = 30f;

	private VIPNetworkAPI.Contact contact;
	/// <summary>
	/// Detail reply for the current contact; null until it has been fetched.
	/// </summary>
	private VIPNetworkAPI.ResGetContactDetail detail;

	public void SetContact(VIPNetworkAPI.Contact contact)
	{
		detail = null;
		ShowDetail(false);

		this.contact = contact;

		subjectText.SetMessage(contact.subject);
		dateText.SetMessage(VIP.TimeDisplay(contact.date));
		// A readFlg of 0 marks the entry as unread.
		newItemMark.SafeSetActivate(contact.readFlg == 0);
		openToggle.SetState(false, false);

		var image = GetComponent<Image>();
		// Type 1 gets the user color and type 2 the operator color; any other type is logged and
		// the color is left as it was.
		switch (contact.type) {
		case 1:
			image.color = UserBackground;
			break;
		case 2:
			image.color = OperatorBackground;
			break;
		default:
			Log.Error("invalid contact type:" + contact.type);
			break;
		}
	}

	public void OnClick(bool s)
	{
		// Opening before the detail is loaded fetches it instead, and Notify then expands the row.
		if (s && detail == null) {
			StartDetailRequest();
		} else {
			ShowDetail(s);
		}
	}

	private void StartDetailRequest()
	{
		var api = new VIPNetworkAPI.GetContactDetail();
		api.contactId = contact.contactId;
		cSystem.VIPServerMgr.Post(this, api);
	}

	private void ShowDetail(bool s)
	{
		bodyText.SafeSetActivate(s);

		var le = GetComponent<LayoutElement>();

		if (s) {
			// With a body whose preferred height is 200, the row becomes 100 + 200 + 30 = 330.
			le.preferredHeight = BaseHeight + bodyText.GetComponent<Text>().preferredHeight + BodyMargin;
		} else {
			le.preferredHeight = BaseHeight;
		}

	}

	public override bool Notify(cMonoBehaviourEx subject)
	{
		VIPNetworkHelper.EachConnectFinishSubject(subject, responses => {

			var res = VIPNetworkHelper.GetAPI<VIPNetworkAPI.ResGetContactDetail>(responses);
			// A reply for a different contact, for example after the row was given a new entry, is
			// ignored.
			if (res != null && res.contactId == contact.contactId) {
				detail = res;
				bodyText.SetMessage(res.body);
				ShowDetail(true);
			}
		});

		Utils.SendToSceneOnNetworkError(subject);

		return base.Notify(subject);
	}

	private static readonly Color UserBackground = new Color(1.0f, 0.92f, 0.92f);
	private static readonly Color OperatorBackground = new Color(0.92f, 0.92f, 1.0f);
}

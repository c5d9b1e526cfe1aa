/*
 * Loads the saved sound and notification settings into the toggles each time the popup opens. On
 * close, it saves the toggles and applies both settings. Sound also takes effect at once whenever
 * its toggle changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class cSystemSettingPopup : cMonoBehaviourEx, cPopupCustom.IOnOpenPopup
{
	public Toggle soundToggle;
	public Toggle notificationToggle;
	bool closeHooked;

	public void OnOpenPopup()
	{
		var data = cSystem.PrefMgr.SaveData;
		soundToggle.isOn = data.IsSound;
		notificationToggle.isOn = data.IsNotification;

		// The close handler is added on the first open only, so each close saves once.
		if (closeHooked) return;
		closeHooked = true;
		GetComponent<cPopupCustom>().onClosed.AddListener(() => {
			Utils.SaveSystemTransaction(sd => {
				sd.IsSound = soundToggle.isOn;
				sd.IsNotification = notificationToggle.isOn;
			}, true);
			// Both settings are applied from the saved data after the save.
			cSystem.NotificationMgr.SetEnabled(cSystem.PrefMgr.SaveData.IsNotification);
			cSystem.AudioMgr.ActiveListener(cSystem.PrefMgr.SaveData.IsSound);
		});
	}

	public void SoundOnValueChanged(bool s)
	{
		// The change is heard immediately but is saved only when the popup closes.
		cSystem.AudioMgr.ActiveListener(s);
	}
}

/*
 * Fills its text with the localized "lack_lov" message, filled in with the speak and date LOV
 * values from the game master.
 */
using UnityEngine;

public class cLackLOVPopup : cMonoBehaviourEx
{
	public cText text;

	protected override void Start()
	{
		base.Start();

		var master = cSystem.VIPGameMgr.GetGameMaster();
		var message = Localize.S("lack_lov", master.speakLOV, master.dateLOV);
		text.SetMessage(message);
	}
}

/*
 * Debug panel: when opened, it lists every script variable from the game manager as key: value
 * lines in a text component. Closing only deactivates it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Text;

public class cDebugDataView : cMonoBehaviourEx
{
	[SerializeField]
	Text textComp;

	public void Open()
	{
		gameObject.SafeSetActivate(true);

		var str = new StringBuilder();
		str.AppendLine("---- script variables ----");
		foreach (var row in cSystem.VIPGameMgr.GetAllScriptVariables()) {
			str.AppendFormat("{0}: {1}\n", row.Key, row.Value.ToString());
		}
		textComp.text = str.ToString();

		// The parent rect is resized to the text's preferred height so a long list can grow its
		// container.
		var rect = textComp.transform.parent as RectTransform;
		rect.SetSizeDeltaY(textComp.preferredHeight);
	}

	public void Close()
	{
		gameObject.SafeSetActivate(false);
	}

	public void OnClose()
	{
		CommonResource.PlayClick();

		Close();
	}
}

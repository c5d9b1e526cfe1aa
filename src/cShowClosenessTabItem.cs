/*
 * A closeness tab showing a character's talk icon and a highlight image while selected.
 */
using UnityEngine;
using UnityEngine.UI;

public class cShowClosenessTabItem : cTabBar.TabItemBase
{
	[SerializeField]
	Image activeImage = null;

	[SerializeField]
	Image charIcon = null;

	/// <summary>
	/// キャラクターID
	/// </summary>
	public int charId { get; private set; }

	public void SetCharacter(int charId)
	{
		var charData = cSystem.VIPGameMgr.GetCharacterData(charId);
		if (charData == null)
		{
			// On an invalid id charId and the icon stay as they were.
			Log.Error("invalid charId: " + charId);
			return;
		}
		this.charId = charId;
		this.charIcon.sprite = VIP.GetSprite(cSystem.ObjPoolMgr, ResourcePath.Create(charData.TalkIconPath));
	}

	public override void SetSelected(bool s)
	{
		base.SetSelected(s);
		// The highlight simply follows selection state.
		this.activeImage.SafeSetActivate(s);
	}
}

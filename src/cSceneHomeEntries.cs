using System.Collections.Generic;
using System.Linq;

public partial class cSceneHome
{
	/// <summary>
	/// ゲームデータの表示: one entry per contactable character, newest message first, and the
	/// news and gift badges.
	/// </summary>
	void ApplyGameDate()
	{
		var panes = new List<cHomeEntryPane>();
		foreach (var entry in cSystem.VIPGameMgr.GetAllHomeEntries())
		{
			if (!cVIPPrologue.IsContactableChar(entry.charId)) continue;
			var pane = GetEntryPane(entry.charId);
			pane.SetEntry(entry);
			panes.Add(pane);
		}

		// Panes of characters not listed any more are hidden.
		for (var i = 0; i < this.entryContent.childCount; ++i)
		{
			var child = this.entryContent.GetChild(i);
			child.SafeSetActivate(panes.Contains(child.GetComponent<cHomeEntryPane>()));
		}

		var ordered = panes.OrderByDescending(n => n.lastTimeValue).ToList();
		for (var i = 0; i < ordered.Count; ++i)
		{
			ordered[i].transform.SetSiblingIndex(i);
		}

		this.newsCount.SetValue(cSystem.VIPGameMgr.unreadNewsCount);
		this.presentCount.SetValue(cSystem.VIPGameMgr.giftCount);
	}
}

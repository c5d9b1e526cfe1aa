/*
 * Closeness sub-panel: builds one tab per contactable character, and each tab selection redraws
 * the graph for that character.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class cShowCloseness : cSubPanelBase
{
	[SerializeField]
	cTabBar tabBar = null;

	[SerializeField]
	cGraphView graphView = null;

	protected override void Start()
	{
		base.Start();

		// The index argument is unused; the filter only checks whether the character can be
		// contacted.
		var charDatas = cSystem.VIPGameMgr.GetAllCharacterData()
			.Where((n, i) => cVIPPrologue.IsContactableChar(n.CharId))
			.ToList();
		Utils.SetContentItems(charDatas, this.tabBar.gameObject, (n, go, i) =>
		{
			var tabItem = go.GetComponent<cShowClosenessTabItem>();
			tabItem.SetCharacter(n.CharId);
			this.tabBar.tabItems.Add(new cTabBar.TabPair() { tab = tabItem });
		}, 0, 0);

		// Initialize runs after all tab items are added, and the listener is attached before the
		// first selection so it fires.
		this.tabBar.Initialize();
		this.tabBar.onSelected.AddListener(OnSelected);
		// Selects the first tab, and OnSelected loads its graph; with no character to contact yet
		// there is no tab to select.
		if (charDatas.Count > 0)
		{
			this.tabBar.SetActiveTab(0, true);
		}
	}

	protected override string GetTitle()
	{
		return Localize.S("show_closeness_title");
	}

	void OnSelected(int index)
	{
		CommonResource.PlayClick();
		// The tab item holds the charId set while the tabs were built.
		var charId = getItem(index).charId;
		this.graphView.SetData(charId);
	}

	cShowClosenessTabItem getItem(int index)
	{
		return this.tabBar.tabItems[index].tab as cShowClosenessTabItem;
	}
}

/*
 * Steps through tutorial pages shown over the home screen: a run hides all children, then shows
 * one page at a time from the chosen array, and each click advances until the last page, when the
 * object hides itself and tells the prologue the home tutorial ended.
 */
using Library.Common;
using UnityEngine;

public class cHomeTutorial : cMonoBehaviourEx, UnityEngine.EventSystems.IPointerClickHandler
{
	[SerializeField]
	GameObject[] beforeTalk;

	[SerializeField]
	GameObject[] afterTalk;

	GameObject[] activeItems;

	int nextPageIndex;

	public void RunBeforeTalk()
	{
		PrepareRun(beforeTalk);
	}

	public void RunAfterTalk()
	{
		PrepareRun(afterTalk);
	}

	public void OnPointerClick(UnityEngine.EventSystems.PointerEventData eventData)
	{
		CommonResource.PlayClick();
		if (!ShowNextPage())
		{
			this.SafeSetActivate(false);
			cVIPPrologue.OnEndOfHomeTutorial();
		}
	}

	void PrepareRun(GameObject[] targets)
	{
		this.SafeSetActivate(true);
		for (int i = 0; i < this.transform.childCount; i++)
		{
			this.transform.GetChild(i).SafeSetActivate(false);
		}
		// With an empty array no page shows and the first click ends the tutorial.
		this.activeItems = targets;
		this.nextPageIndex = 0;
		ShowNextPage();
	}

	bool ShowNextPage()
	{
		if (nextPageIndex < this.activeItems.Length)
		{
			// The previous page is hidden so only one page stays visible.
			var i = this.nextPageIndex - 1;
			if (i >= 0)
			{
				this.activeItems[i].SafeSetActivate(false);
			}
			this.activeItems[this.nextPageIndex].SafeSetActivate(true);
			this.nextPageIndex++;
			return true;
		}
		else
		{
			return false;
		}
	}
}

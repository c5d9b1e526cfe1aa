/*
 * Wipe effect that, over the given seconds, parts two panels vertically, top up and bottom down,
 * or brings them back together. The shared parent is shown during the wipe and hidden again only
 * after an open.
 */
using UnityEngine;

[DisallowMultipleComponent]
public class cUpDownWipe : cMonoBehaviourEx
{
	public RectTransform top;
	public RectTransform bottom;

	public void WipeOpen(float second)
	{
		// Each panel travels half the top panel's height. f runs from 0 to 1, and closing uses 1 -
		// f to run the same path backwards.
		var distance = top.rect.height / 2;
		SetActive(true);

		top.anchoredPosition = new Vector2(0, 0);
		bottom.anchoredPosition = new Vector2(0, 0);

		StartCoroutine(Utils.UpdateForSecond(second, f => {
			top.anchoredPosition = new Vector2(0, distance * f);
			bottom.anchoredPosition = new Vector2(0, -distance * f);
		}, () => {
			SetActive(false);
		}));
	}

	public void WipeClose(float second)
	{
		var distance = top.rect.height / 2;
		SetActive(true);

		top.anchoredPosition = new Vector2(0, distance);
		bottom.anchoredPosition = new Vector2(0, -distance);

		StartCoroutine(Utils.UpdateForSecond(second, f => {
			f = 1 - f;
			top.anchoredPosition = new Vector2(0, distance * f);
			bottom.anchoredPosition = new Vector2(0, -distance * f);
		}, null));
	}

	void SetActive(bool s)
	{
		top.parent.gameObject.SetActive(s);
	}
}

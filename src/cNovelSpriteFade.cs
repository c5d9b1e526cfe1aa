/*
 * Fades every child Image, including inactive ones, by multiplying each image's color, as captured
 * on first use, by a factor built from v.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class cNovelSpriteFade : cMonoBehaviourEx
{
	struct Item
	{
		public Image image;
		public Color color;
	}

	bool initialized;
	List<Item> items;
	public bool ignoreBlack;

	void InitOne()
	{
		if (!initialized) {
			items = new List<Item>();
			foreach (var n in GetComponentsInChildren<Image>(true)) {
				items.Add(new Item() {
					image = n,
					color = n.color
				});
			}
			initialized = true;
		}
	}

	public void SetValue(float v)
	{
		InitOne();

		foreach (var n in items) {
			if (n.image == null) {
				continue;
			}

			Color color;
			if (ignoreBlack) {
				// With ignoreBlack set, only alpha is scaled. Otherwise RGB is scaled too, so v =
				// 0.5 halves both brightness and opacity.
				color = new Color(1, 1, 1, v);
			}
			else {
				color = new Color(v, v, v, v);
			}
			n.image.color = n.color * color;
		}
	}
}

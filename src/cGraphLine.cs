/*
 * Draws one straight graph segment by stretching and rotating an Image between two points.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class cGraphLine : cMonoBehaviourEx
{
	public Color color
	{
		get
		{
			return (GetComponent<Image>()).color;
		}
		set
		{
			(GetComponent<Image>()).color = value;
		}
	}

	public void SetLine(Vector2 from, Vector2 to)
	{
		// Ordering the points left to right keeps the angle within -90 to 90 degrees.
		if (from.x > to.x)
		{
			var tmp = from;
			from = to;
			to = tmp;
		}

		var length = Vector2.Distance(from, to);
		var center = Vector2.Lerp(from, to, 0.5f);

		// Vector2.Angle is unsigned, so a downward segment is negated; from (0,0) to (3,4) gives
		// length 5, center (1.5,2), angle about 53.13, while (3,-4) gives about -53.13.
		var angle = Vector2.Angle(to - from, Vector2.right);
		if (to.y < from.y)
		{
			angle = -angle;
		}

		var myCanvasGroup = this.transform as RectTransform;
		myCanvasGroup.anchoredPosition = center;
		myCanvasGroup.SetSizeDeltaX(length);
		myCanvasGroup.SetLocalAngleZ(angle);

		var image = GetComponent<Image>();
		image.color = this.color;
	}
}

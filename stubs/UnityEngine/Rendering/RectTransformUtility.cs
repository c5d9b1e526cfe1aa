// Stand-in for Unity's RectTransformUtility (written fresh from Unity's documented behaviour):
// maps a screen point onto a RectTransform's plane. Without a camera (an overlay canvas) the
// screen point is taken as a world point.
using System;

namespace UnityEngine
{
	public static class RectTransformUtility
	{
		public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
		{
			worldPoint = Vector3.zero;
			Vector3 origin, dir;
			if (cam == null) { origin = new Vector3(screenPoint.x, screenPoint.y, -100f); dir = Vector3.forward; }
			else cam.ScreenRay(screenPoint, out origin, out dir);
			// Where the ray meets the plane of the rect.
			Vector3 normal = rect.rotation * new Vector3(0f, 0f, -1f);
			float denom = Vector3.Dot(normal, dir);
			if (Math.Abs(denom) < 1e-6f) return false;
			float t = Vector3.Dot(normal, rect.position - origin) / denom;
			worldPoint = origin + dir * t;
			return true;
		}

		public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
		{
			localPoint = Vector2.zero;
			if (!ScreenPointToWorldPointInRectangle(rect, screenPoint, cam, out Vector3 world)) return false;
			localPoint = rect.InverseTransformPoint(world);
			return true;
		}
	}
}

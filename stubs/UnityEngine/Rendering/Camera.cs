// Stand-in for Unity's Camera (written fresh from Unity's documented behaviour): projection
// settings and the world/viewport/screen conversions on the 720x1280 screen; nothing is drawn.
using System;

namespace UnityEngine
{

	public sealed class Camera : Behaviour
	{
		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public float fieldOfView { get; set; } = 60f;
		// The viewport rectangle in normalized screen coordinates.
		public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);

		// The first enabled camera tagged "MainCamera" on an active object.
		public static Camera main
		{
			get
			{
				foreach (Camera c in FindObjectsOfType<Camera>()) if (c.CompareTag("MainCamera")) return c;
				return null;
			}
		}

		float PixelWidth { get { return Screen.width * rect.width; } }
		float PixelHeight { get { return Screen.height * rect.height; } }
		float Aspect { get { return PixelHeight > 0f ? PixelWidth / PixelHeight : 1f; } }

		// x and y run 0..1 across the camera's view; z is the distance in front of the camera.
		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			if (orthographic)
			{
				float h = orthographicSize;
				return new Vector3(p.x / (2f * h * Aspect) + 0.5f, p.y / (2f * h) + 0.5f, p.z);
			}
			float tan = (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			if (Math.Abs(p.z) < 1e-6f) return new Vector3(0.5f, 0.5f, p.z);
			return new Vector3(p.x / (p.z * tan * Aspect) * 0.5f + 0.5f, p.y / (p.z * tan) * 0.5f + 0.5f, p.z);
		}

		// The ray through a screen point, for RectTransformUtility.
		internal void ScreenRay(Vector2 screen, out Vector3 origin, out Vector3 direction)
		{
			float vx = (screen.x - rect.x * Screen.width) / PixelWidth * 2f - 1f;
			float vy = (screen.y - rect.y * Screen.height) / PixelHeight * 2f - 1f;
			Quaternion rot = transform.rotation;
			if (orthographic)
			{
				origin = transform.position + rot * new Vector3(vx * orthographicSize * Aspect, vy * orthographicSize, 0f);
				direction = rot * Vector3.forward;
				return;
			}
			float tan = (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			origin = transform.position;
			direction = (rot * new Vector3(vx * tan * Aspect, vy * tan, 1f)).normalized;
		}
	}
}

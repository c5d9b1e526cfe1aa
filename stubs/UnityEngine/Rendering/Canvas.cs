// Stand-in for Unity's Canvas, CanvasGroup and CanvasRenderer (written fresh from Unity's
// documented behaviour): their settings and values are kept; nothing is drawn.
namespace UnityEngine
{

	[RequireComponent(typeof(RectTransform)), DisallowMultipleComponent]
	public sealed class Canvas : Behaviour
	{
		public float scaleFactor { get; set; } = 1f;
	}

	public sealed class CanvasGroup : Behaviour
	{
		float m_Alpha = 1f;
		// Clamped to 0..1 as in Unity.
		public float alpha { get { return m_Alpha; } set { m_Alpha = Mathf.Clamp01(value); } }
		public bool interactable { get; set; } = true;
		public bool ignoreParentGroups { get; set; }
	}

	public sealed class CanvasRenderer : Component
	{
		float m_Alpha = 1f;
		public void SetAlpha(float alpha) { m_Alpha = alpha; }
		public float GetAlpha() { return m_Alpha; }
	}
}

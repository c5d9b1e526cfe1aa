// Stand-in for Unity UI's Graphic and MaskableGraphic (written fresh from Unity's documented
// behaviour): colour, material, raycast target and the alpha cross-fade of a UI element. Nothing is
// drawn; the values are kept.
using System.Collections;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(CanvasRenderer))]
	[RequireComponent(typeof(RectTransform))]
	public abstract class Graphic : UIBehaviour
	{
		static Material s_DefaultUI;

		[SerializeField] protected Material m_Material;
		[SerializeField] Color m_Color = Color.white;
		[SerializeField] bool m_RaycastTarget = true;
		int m_FadeId;

		// The material UI elements use when none is set.
		public static Material defaultGraphicMaterial
		{
			get { return s_DefaultUI != null ? s_DefaultUI : (s_DefaultUI = new Material(Shader.Find("UI/Default")) { name = "Default UI Material" }); }
		}

		public virtual Color color
		{
			get { return m_Color; }
			set { m_Color = value; }
		}
		public virtual bool raycastTarget { get { return m_RaycastTarget; } set { m_RaycastTarget = value; } }
		public virtual Material defaultMaterial { get { return defaultGraphicMaterial; } }
		// The material set on the element, or the default one.
		public virtual Material material
		{
			get { return m_Material != null ? m_Material : defaultMaterial; }
			set { m_Material = value; }
		}
		public RectTransform rectTransform { get { return transform as RectTransform; } }
		public CanvasRenderer canvasRenderer { get { return GetComponent<CanvasRenderer>(); } }

		// Asks for the mesh to be built again (mesh effects read the new values then).
		public virtual void SetVerticesDirty() { }

		// Fades the CanvasRenderer's alpha to the target over the duration; at once when the
		// duration is 0 or the object is inactive.
		public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
		{
			CanvasRenderer cr = canvasRenderer;
			if (cr == null) return;
			// A new fade replaces the running one.
			int id = ++m_FadeId;
			if (duration <= 0f || !gameObject.activeInHierarchy) { cr.SetAlpha(alpha); return; }
			StartCoroutine(Fade(cr, cr.GetAlpha(), alpha, duration, ignoreTimeScale, id));
		}
		IEnumerator Fade(CanvasRenderer cr, float from, float to, float duration, bool ignoreTimeScale, int id)
		{
			float elapsed = 0f;
			while (elapsed < duration)
			{
				elapsed += ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
				if (id != m_FadeId || cr == null) yield break;
				cr.SetAlpha(Mathf.Lerp(from, to, Mathf.Clamp01(elapsed / duration)));
				yield return null;
			}
			if (id == m_FadeId && cr != null) cr.SetAlpha(to);
		}
	}

	public abstract class MaskableGraphic : Graphic { }
}

// Stand-in for Unity UI's Image and RawImage (written fresh from Unity's documented behaviour):
// the sprite or texture shown, kept as set; SetNativeSize sizes the rect to the sprite's pixels.
namespace UnityEngine.UI
{
	public class Image : MaskableGraphic
	{
		[SerializeField] Sprite m_Sprite;

		public Sprite sprite
		{
			get { return m_Sprite; }
			set { if (ReferenceEquals(m_Sprite, value)) return; m_Sprite = value; SetVerticesDirty(); }
		}

		// The sprite's pixel size at 100 pixels per unit (the canvas's reference).
		public virtual void SetNativeSize()
		{
			if (m_Sprite == null) return;
			float ppu = m_Sprite.pixelsPerUnit / 100f;
			if (ppu <= 0f) ppu = 1f;
			RectTransform rt = rectTransform;
			rt.anchorMax = rt.anchorMin;
			rt.sizeDelta = new Vector2(m_Sprite.rect.width / ppu, m_Sprite.rect.height / ppu);
			SetVerticesDirty();
		}
	}

	public class RawImage : MaskableGraphic
	{
		[SerializeField] Texture m_Texture;
		[SerializeField] Rect m_UVRect = new Rect(0f, 0f, 1f, 1f);

		public Texture texture
		{
			get { return m_Texture; }
			set { if (ReferenceEquals(m_Texture, value)) return; m_Texture = value; SetVerticesDirty(); }
		}
		public Rect uvRect { get { return m_UVRect; } set { m_UVRect = value; SetVerticesDirty(); } }
	}
}

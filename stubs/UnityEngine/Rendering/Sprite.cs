// Stand-in for Unity's Sprite (written fresh from Unity's documented behaviour): a rectangle of a
// texture with a pivot and a pixels-per-unit scale.
namespace UnityEngine
{
	public sealed class Sprite : Object
	{
		Sprite() { }

		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		// The pivot in pixels from the rect's bottom-left corner.
		public Vector2 pivot { get; private set; }
		public float pixelsPerUnit { get; private set; }

		// pivot is given normalized (0..1) within the rect.
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
		{
			if (texture == null) return null;
			return new Sprite
			{
				texture = texture, rect = rect, pixelsPerUnit = pixelsPerUnit,
				pivot = new Vector2(rect.width * pivot.x, rect.height * pivot.y),
			};
		}
	}
}

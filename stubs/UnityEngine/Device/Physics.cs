// Stand-in for Unity's animation, particle and physics components (written fresh from Unity's
// documented behaviour): they keep what is set on them; nothing is simulated or drawn.
namespace UnityEngine
{
	public class RuntimeAnimatorController : Object { }
	public class Avatar : Object { }

	public class Animator : Behaviour
	{
		public RuntimeAnimatorController runtimeAnimatorController { get; set; }
		public Avatar avatar { get; set; }
	}

	public class ParticleSystem : Component
	{
		public bool isPlaying { get; private set; }
		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
	}

	public class Rigidbody : Component { }
	public class Collider : Component { }
	// A box the size of the object's RectTransform (what a BoxCollider2D fitted to a UI element is).
	public class Collider2D : Behaviour
	{
		public bool OverlapPoint(Vector2 point)
		{
			var rect = transform as RectTransform;
			if (rect == null) return false;
			var corners = new Vector3[4];
			rect.GetWorldCorners(corners);
			return corners[0].x <= point.x && point.x <= corners[2].x && corners[0].y <= point.y && point.y <= corners[2].y;
		}
	}
}

// Stand-in for Unity's ICanvasRaycastFilter (written fresh from Unity's documented behaviour): a
// component that tells whether a screen point may hit its UI element.
namespace UnityEngine
{
	public interface ICanvasRaycastFilter
	{
		bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera);
	}
}

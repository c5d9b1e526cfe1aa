// Stand-in for Unity's Mesh (written fresh from Unity's documented behaviour): an asset the game
// only passes around (pools, particle renderers); it holds no geometry here.
namespace UnityEngine
{
	public sealed class Mesh : Object
	{
		public Mesh() { }
	}
}

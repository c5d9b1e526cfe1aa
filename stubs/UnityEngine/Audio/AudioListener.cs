// Stand-in for Unity's AudioListener (written fresh from Unity's documented behaviour): the listener component and the global listener volume; nothing is heard.
namespace UnityEngine
{
	public sealed class AudioListener : Behaviour
	{
		// Global volume of everything heard (0 = silent, 1 = full).
		public static float volume { get; set; } = 1f;
	}
}

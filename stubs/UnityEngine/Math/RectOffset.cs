// Stand-in for Unity's UnityEngine.RectOffset (written fresh from Unity's documented behaviour):
// the padding of a layout group, in whole units.
using System;

namespace UnityEngine
{
	[Serializable]
	public class RectOffset
	{
		public int left;
		public int top;

		public RectOffset() { }
	}
}

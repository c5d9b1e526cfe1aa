// Stand-in for Unity's UnityEngine.Matrix4x4 (written fresh from Unity's documented behaviour).
// Fields are named m<row><column>; the single index runs down the columns, as in Unity.
using System;

namespace UnityEngine
{
	[Serializable]
	public struct Matrix4x4
	{
		public float m00, m10, m20, m30;
		public float m01, m11, m21, m31;
		public float m02, m12, m22, m32;
		public float m03, m13, m23, m33;
	}
}

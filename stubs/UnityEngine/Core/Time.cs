// Stand-in for Unity's Time (written fresh from Unity's documented behaviour). One frame of the
// engine stand-in is Engine.FrameTime of game time; realtimeSinceStartup is the wall clock.
using System.Diagnostics;

namespace UnityEngine
{
	public static class Time
	{
		static readonly Stopwatch s_Clock = Stopwatch.StartNew();
		static float s_Delta, s_Unscaled;

		public static float timeScale { get; set; } = 1f;
		public static float time { get; private set; }
		public static float unscaledTime { get; private set; }
		public static float deltaTime { get { return Engine.InFixedUpdate ? fixedDeltaTime : s_Delta; } }
		public static float unscaledDeltaTime { get { return s_Unscaled; } }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static int frameCount { get; private set; }
		public static float realtimeSinceStartup { get { return (float)s_Clock.Elapsed.TotalSeconds; } }

		internal static void BeginFrame(float dt)
		{
			frameCount++;
			s_Unscaled = dt;
			s_Delta = dt * timeScale;
			time += s_Delta;
			unscaledTime += dt;
		}
		internal static void Reset() { time = unscaledTime = s_Delta = s_Unscaled = 0f; timeScale = 1f; }
	}
}

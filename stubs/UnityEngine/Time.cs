// Stand-in for Unity's Time: the clock that Player.RunFrame advances.
namespace UnityEngine
{
	public static class Time
	{
		public static float timeScale { get; set; } = 1f;
		public static float deltaTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float smoothDeltaTime { get; private set; }
		public static float time { get; private set; }
		public static float unscaledTime { get; private set; }
		public static float realtimeSinceStartup { get; private set; }
		public static int frameCount { get; private set; }

		internal static void Advance(float dt)
		{
			unscaledDeltaTime = dt;
			deltaTime = dt * timeScale;
			smoothDeltaTime = deltaTime;
			time += deltaTime;
			unscaledTime += dt;
			// Summed from frame steps, not read from the wall clock as in Unity.
			realtimeSinceStartup += dt;
			frameCount++;
		}

		internal static void Reset()
		{
			timeScale = 1f;
			deltaTime = unscaledDeltaTime = smoothDeltaTime = time = unscaledTime = realtimeSinceStartup = 0f;
			frameCount = 0;
		}
	}
}

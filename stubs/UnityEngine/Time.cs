// Stand-in for the Unity engine (UnityEngine): Time on a deterministic clock. Every frame
// advances the unscaled clock by a fixed step; scaled time advances by step * timeScale.
namespace UnityEngine
{
	public static class Time
	{
		internal const float Step = 0.02f;
		static float s_TimeScale = 1, s_Time, s_DeltaTime, s_Realtime, s_UnscaledDelta;
		static int s_FrameCount;
		internal static float s_LevelStart, s_FixedPending;
		internal static bool s_InFixed;

		public static float timeScale { get { return s_TimeScale; } set { s_TimeScale = value < 0 ? 0 : value; } }
		public static float time { get { return s_Time; } }
		public static float deltaTime { get { return s_InFixed ? fixedDeltaTime : s_DeltaTime; } }
		public static float unscaledDeltaTime { get { return s_UnscaledDelta; } }
		public static float fixedDeltaTime { get { return Step; } }
		public static float timeSinceLevelLoad { get { return s_Time - s_LevelStart; } }
		public static float realtimeSinceStartup { get { return s_Realtime; } }
		public static int frameCount { get { return s_FrameCount; } }

		internal static void Advance()
		{
			s_FrameCount++;
			s_UnscaledDelta = Step;
			s_Realtime += Step;
			s_DeltaTime = Step * s_TimeScale;
			s_Time += s_DeltaTime;
			s_FixedPending += s_DeltaTime;
		}

		internal static void Reset()
		{
			s_TimeScale = 1;
			s_Time = s_DeltaTime = s_Realtime = s_UnscaledDelta = s_LevelStart = s_FixedPending = 0;
			s_FrameCount = 0;
		}
	}
}

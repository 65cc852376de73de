// Stand-in for UnityEngine.Time: frame time advanced by StandIn.Frame.

namespace UnityEngine
{
	public partial class Time
	{
		static float s_Time;
		static float s_UnscaledTime;
		static float s_DeltaTime;
		static float s_UnscaledDeltaTime;
		static int s_FrameCount;

		public static float time { get { return s_Time; } }
		public static float unscaledTime { get { return s_UnscaledTime; } }
		public static float deltaTime { get { return s_DeltaTime; } }
		public static float unscaledDeltaTime { get { return s_UnscaledDeltaTime; } }
		public static int frameCount { get { return s_FrameCount; } }

		internal static void Advance(float dt)
		{
			s_FrameCount++;
			s_UnscaledDeltaTime = dt;
			// There is no timeScale and no maximumDeltaTime clamp here, so scaled time always
			// equals unscaled time, unlike Unity.
			s_DeltaTime = dt;
			s_UnscaledTime += dt;
			s_Time += s_DeltaTime;
		}

		internal static void Reset()
		{
			s_Time = 0f;
			s_UnscaledTime = 0f;
			s_DeltaTime = 0f;
			s_UnscaledDeltaTime = 0f;
			s_FrameCount = 0;
		}
	}
}

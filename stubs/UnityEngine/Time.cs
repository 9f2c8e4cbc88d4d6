// Stand-in for the Unity engine: Time (advanced by Engine.Step with the host's frame time).
namespace UnityEngine
{
	public static class Time
	{
		static float s_time;
		static float s_deltaTime;
		static float s_fixedTime;
		static float s_frameTime;
		static float s_realtime;
		static float s_levelLoadTime;
		static int s_frameCount;
		static bool s_inFixedStep;

		public static float timeScale = 1.0f;
		public static float fixedDeltaTime = 0.02f;

		public static float time
		{
			get { return s_inFixedStep ? s_fixedTime : s_time; }
		}

		public static float deltaTime
		{
			get { return s_inFixedStep ? fixedDeltaTime : s_deltaTime; }
		}

		/// <summary>
		/// Advances only by the frame times the host passes to BeginFrame, so it stays the same
		/// throughout a frame, unlike Unity, which reads the real clock on each call.
		/// </summary>
		public static float realtimeSinceStartup
		{
			get { return s_realtime; }
		}

		public static float timeSinceLevelLoad
		{
			get { return s_time - s_levelLoadTime; }
		}

		public static int frameCount
		{
			get { return s_frameCount; }
		}

		internal static void BeginFrame(float unscaledDelta)
		{
			s_frameCount++;
			s_realtime += unscaledDelta;
			s_deltaTime = unscaledDelta * timeScale;
			s_frameTime = s_time + s_deltaTime;
		}

		// True while another fixed step fits before the new frame time; Time.time and deltaTime then answer the fixed step's.
		internal static bool NextFixedStep()
		{
			if (fixedDeltaTime <= 0.0f || s_fixedTime + fixedDeltaTime > s_frameTime + 1e-5f)
			{
				return false;
			}
			s_fixedTime += fixedDeltaTime;
			s_inFixedStep = true;
			return true;
		}

		internal static void EndFixedSteps()
		{
			s_inFixedStep = false;
			s_time = s_frameTime;
		}

		internal static void LevelLoaded()
		{
			s_levelLoadTime = s_time;
		}

		internal static void Reset()
		{
			s_time = 0.0f;
			s_deltaTime = 0.0f;
			s_fixedTime = 0.0f;
			s_frameTime = 0.0f;
			s_realtime = 0.0f;
			s_levelLoadTime = 0.0f;
			s_frameCount = 0;
			s_inFixedStep = false;
			timeScale = 1.0f;
			fixedDeltaTime = 0.02f;
		}
	}
}

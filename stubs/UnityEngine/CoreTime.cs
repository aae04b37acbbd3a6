// Stand-in for UnityEngine.Time: game time advanced by the player loop frame by frame, not read from the clock.
namespace UnityEngine
{
	public static class Time
	{
		/// <summary>Seconds of scaled game time at the start of this frame (in FixedUpdate: of this fixed step).</summary>
		public static float time => (float)(CoreTime.InFixedStep ? CoreTime.FixedTime : CoreTime.Time);

		/// <summary>Scaled seconds since the last frame (in FixedUpdate: fixedDeltaTime).</summary>
		public static float deltaTime => CoreTime.InFixedStep ? fixedDeltaTime : CoreTime.DeltaTime;

		public static float unscaledTime => (float)CoreTime.UnscaledTime;
		public static float unscaledDeltaTime => CoreTime.UnscaledDeltaTime;
		public static float fixedTime => (float)CoreTime.FixedTime;

		/// <summary>The length of a physics step.</summary>
		public static float fixedDeltaTime { get; set; } = 0.02f;

		/// <summary>Unscaled seconds that the loop has run (frame lengths, not the clock).</summary>
		public static float realtimeSinceStartup => (float)CoreTime.RealTime;

		public static float timeSinceLevelLoad => (float)(CoreTime.Time - CoreTime.LevelLoadTime);
		public static int frameCount => CoreTime.FrameCount;

		/// <summary>How fast game time runs; 0 stops it (and FixedUpdate).</summary>
		public static float timeScale
		{
			get => CoreTime.TimeScale;
			set => CoreTime.TimeScale = value < 0f ? 0f : value;
		}
	}

	internal static class CoreTime
	{
		internal static double Time;
		internal static float DeltaTime;
		internal static double UnscaledTime;
		internal static float UnscaledDeltaTime;
		internal static double FixedTime;
		internal static double RealTime;
		internal static double LevelLoadTime;
		internal static int FrameCount;
		internal static float TimeScale = 1f;
		internal static bool InFixedStep;

		/// <summary>Starts a frame of <paramref name="dt"/> unscaled seconds.</summary>
		internal static void BeginFrame(float dt)
		{
			FrameCount++;
			UnscaledDeltaTime = dt;
			UnscaledTime += dt;
			RealTime += dt;
			DeltaTime = dt * TimeScale;
			Time += DeltaTime;
		}

		/// <summary>Whether another fixed step fits before the frame's time; if so, FixedTime moves on to it.</summary>
		internal static bool NextFixedStep()
		{
			double step = UnityEngine.Time.fixedDeltaTime;
			if (step <= 0 || FixedTime + step > Time + 1e-6)
			{
				return false;
			}
			FixedTime += step;
			return true;
		}
	}
}

// Stand-in for Anti-Cheat Toolkit's obscured cheating detector: keeps the game's callback and detects nothing by itself; a test may raise a detection.
using System;

namespace CodeStage.AntiCheat.Detectors
{
	public static class ObscuredCheatingDetector
	{
		private static Action s_Callback;

		/// <summary>Keeps <paramref name="callback"/> to call when cheating is detected.</summary>
		public static void StartDetection(Action callback)
		{
			s_Callback = callback;
		}

		/// <summary>For tests: reports a detection to the callback given to StartDetection, as the detector would.</summary>
		public static void Internal_RaiseDetection()
		{
			s_Callback?.Invoke();
		}
	}
}

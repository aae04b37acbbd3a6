// Stand-in for UnityEngine.Analytics' standard events: each event prints one line with its parameters.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine.Analytics
{
	public enum AnalyticsResult
	{
		Ok
	}

	public enum ScreenName
	{
		MainMenu,
		Pause,
		Leaderboard,
		Achievements
	}

	public static class AnalyticsEvent
	{
		public static AnalyticsResult ScreenVisit(ScreenName screenName, IDictionary<string, object> eventData = null)
		{
			StringBuilder line = new StringBuilder("[Analytics] screen_visit screen_name=").Append(screenName);
			if (eventData != null)
			{
				foreach (KeyValuePair<string, object> pair in eventData)
				{
					line.Append(' ').Append(pair.Key).Append('=').Append(pair.Value);
				}
			}
			Console.WriteLine(line.ToString());
			return AnalyticsResult.Ok;
		}
	}
}

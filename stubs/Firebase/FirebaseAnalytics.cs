// Stand-in for Firebase.Analytics: prints each logged event and user property on one line.
using System;
using System.Globalization;
using System.Text;

namespace Firebase.Analytics
{
	public class Parameter
	{
		internal readonly string name;
		internal readonly string value;

		public Parameter(string parameterName, string parameterValue)
		{
			name = parameterName;
			value = parameterValue;
		}

		public Parameter(string parameterName, long parameterValue)
		{
			name = parameterName;
			value = parameterValue.ToString(CultureInfo.InvariantCulture);
		}

		public Parameter(string parameterName, double parameterValue)
		{
			name = parameterName;
			value = parameterValue.ToString(CultureInfo.InvariantCulture);
		}
	}

	public static class FirebaseAnalytics
	{
		public const string EventAppOpen = "app_open";
		public const string EventEarnVirtualCurrency = "earn_virtual_currency";
		public const string EventLevelEnd = "level_end";
		public const string EventLevelStart = "level_start";
		public const string EventLogin = "login";
		public const string EventPostScore = "post_score";
		public const string EventShare = "share";
		public const string EventSpendVirtualCurrency = "spend_virtual_currency";
		public const string EventUnlockAchievement = "unlock_achievement";

		public const string ParameterAchievementId = "achievement_id";
		public const string ParameterCharacter = "character";
		public const string ParameterContentType = "content_type";
		public const string ParameterItemId = "item_id";
		public const string ParameterItemName = "item_name";
		public const string ParameterLevel = "level";
		public const string ParameterLevelName = "level_name";
		public const string ParameterScore = "score";
		public const string ParameterSuccess = "success";
		public const string ParameterValue = "value";
		public const string ParameterVirtualCurrencyName = "virtual_currency_name";

		/// <summary>
		/// No session is tracked here, so the timeout has nothing to end.
		/// </summary>
		public static void SetSessionTimeoutDuration(TimeSpan timeSpan)
		{
		}

		public static void LogEvent(string name, params Parameter[] parameters)
		{
			StringBuilder line = new StringBuilder("[Analytics] ").Append(name);
			if (parameters != null)
			{
				foreach (Parameter parameter in parameters)
				{
					line.Append(' ').Append(parameter.name).Append('=').Append(parameter.value);
				}
			}
			Console.WriteLine(line.ToString());
		}

		public static void SetUserProperty(string name, string property)
		{
			Console.WriteLine($"[Analytics] property {name}={property}");
		}
	}
}

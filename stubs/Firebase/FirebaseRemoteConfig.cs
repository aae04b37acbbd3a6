// Stand-in for Firebase.RemoteConfig: no server; values are the defaults that the game registers, and a fetch completes at once with nothing new.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;

namespace Firebase.RemoteConfig
{
	public enum ValueSource
	{
		StaticValue,
		DefaultValue,
		RemoteValue
	}

	public enum LastFetchStatus
	{
		Success,
		Pending
	}

	public struct ConfigValue
	{
		private readonly string value;

		internal ConfigValue(string value, ValueSource source)
		{
			this.value = value;
			Source = source;
		}

		public ValueSource Source { get; }

		/// <summary>
		/// A key with no value reads as an empty string, like Firebase's static value.
		/// </summary>
		public string StringValue => value ?? string.Empty;
	}

	public sealed class ConfigInfo
	{
		internal ConfigInfo()
		{
		}

		public LastFetchStatus LastFetchStatus { get; internal set; } = LastFetchStatus.Pending;
	}

	public static class FirebaseRemoteConfig
	{
		// The game continues FetchAsync with a plain ContinueWith, which runs on the thread pool,
		// so the state is guarded by a lock.
		private static readonly object gate = new object();
		private static readonly Dictionary<string, string> defaults = new Dictionary<string, string>();
		private static readonly ConfigInfo info = new ConfigInfo();

		public static ConfigInfo Info
		{
			get
			{
				lock (gate)
				{
					return info;
				}
			}
		}

		/// <summary>
		/// Keeps each value in its invariant string form (floats as "2.75", bools as "True").
		/// </summary>
		public static void SetDefaults(IDictionary<string, object> defaultsMap)
		{
			lock (gate)
			{
				defaults.Clear();
				foreach (KeyValuePair<string, object> pair in defaultsMap)
				{
					defaults[pair.Key] = Convert.ToString(pair.Value, CultureInfo.InvariantCulture);
				}
			}
		}

		/// <summary>
		/// There is no server: the fetch succeeds at once and brings no values.
		/// </summary>
		public static Task FetchAsync()
		{
			lock (gate)
			{
				info.LastFetchStatus = LastFetchStatus.Success;
			}
			return Task.CompletedTask;
		}

		/// <summary>
		/// A fetch brings no values, so there is never anything new to activate.
		/// </summary>
		public static bool ActivateFetched()
		{
			return false;
		}

		public static ConfigValue GetValue(string key)
		{
			lock (gate)
			{
				string value;
				if (defaults.TryGetValue(key, out value))
				{
					return new ConfigValue(value, ValueSource.DefaultValue);
				}
				return new ConfigValue(null, ValueSource.StaticValue);
			}
		}
	}
}

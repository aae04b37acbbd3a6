// Stand-in for GoogleMobileAds.Api (setup and requests): MobileAds, AdRequest, AdSize, AdPosition and the event arguments; a switch makes every load fail.
using System;
using System.Collections.Generic;
using GoogleMobileAds.Api.Mediation;

namespace GoogleMobileAds.Api
{
	public static class MobileAds
	{
		/// <summary>
		/// Stand-in switch, for tests: when true every ad load fails (OnAdFailedToLoad).
		/// </summary>
		public static bool StandIn_FailLoads;

		public static void Initialize(string appId)
		{
			Console.WriteLine("[Ads] initialized");
		}

		/// <summary>
		/// No ad plays a sound here, so the volume has nothing to change.
		/// </summary>
		public static void SetApplicationVolume(float volume)
		{
		}
	}

	public class AdRequest
	{
		private AdRequest()
		{
		}

		/// <summary>The request's extras (such as "npa", non-personalised ads).</summary>
		public Dictionary<string, string> Extras { get; private set; } = new Dictionary<string, string>();

		public class Builder
		{
			private readonly AdRequest request = new AdRequest();

			public Builder AddTestDevice(string deviceId)
			{
				return this;
			}

			public Builder AddExtra(string key, string value)
			{
				request.Extras[key] = value;
				return this;
			}

			public Builder AddMediationExtras(MediationExtras extras)
			{
				return this;
			}

			public AdRequest Build()
			{
				return request;
			}
		}
	}

	public class AdSize
	{
		public static readonly AdSize SmartBanner = new AdSize();

		private AdSize()
		{
		}
	}

	public enum AdPosition
	{
		Top,
		Bottom
	}

	public class Reward : EventArgs
	{
	}

	public class AdFailedToLoadEventArgs : EventArgs
	{
		public string Message { get; internal set; }
	}
}

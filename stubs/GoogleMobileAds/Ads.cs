// Stand-in for GoogleMobileAds.Api (ads): banners, interstitials and rewarded videos that load on a later frame (a non-personalised request says npa=1) and, when shown, open and close.
using System;
using MEC;

namespace GoogleMobileAds.Api
{
	/// <summary>
	/// A load answers on a later frame (through MEC), so the handlers that a caller attaches right
	/// after LoadAd still hear it. MobileAds.StandIn_FailLoads makes it fail.
	/// </summary>
	internal static class AdLoad
	{
		internal static void Request(string kind, AdRequest request, Func<bool> isDestroyed, Action onLoaded, Action<AdFailedToLoadEventArgs> onFailed)
		{
			string npa = request.Extras.TryGetValue("npa", out string value) ? " npa=" + value : "";
			Timing.CallDelayed(0f, () =>
			{
				if (isDestroyed())
				{
					return;
				}
				if (MobileAds.StandIn_FailLoads)
				{
					Console.WriteLine($"[Ads] {kind} failed to load");
					onFailed(new AdFailedToLoadEventArgs { Message = "No fill" });
				}
				else
				{
					Console.WriteLine($"[Ads] {kind} loaded{npa}");
					onLoaded();
				}
			});
		}

		/// <summary>
		/// A loaded ad shows once: it opens now, <paramref name="onLaterFrame"/> runs on a later frame,
		/// and it must be loaded again.
		/// </summary>
		internal static void Show(string kind, ref bool loaded, Action onLaterFrame)
		{
			if (!loaded)
			{
				Console.WriteLine($"[Ads] {kind} not loaded");
				return;
			}
			loaded = false;
			Console.WriteLine($"[Ads] {kind} shown");
			Timing.CallDelayed(0f, onLaterFrame);
		}
	}

	public class BannerView
	{
		private bool destroyed;

		public event EventHandler<EventArgs> OnAdLoaded;
		public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
		public event EventHandler<EventArgs> OnAdOpening;

		public BannerView(string adUnitId, AdSize adSize, AdPosition position)
		{
		}

		public void LoadAd(AdRequest request)
		{
			AdLoad.Request("banner", request, () => destroyed,
				() => OnAdLoaded?.Invoke(this, EventArgs.Empty),
				args => OnAdFailedToLoad?.Invoke(this, args));
		}

		public void Show()
		{
			Console.WriteLine("[Ads] banner shown");
		}

		public void Hide()
		{
			Console.WriteLine("[Ads] banner hidden");
		}

		/// <summary>
		/// A destroyed banner hears no more of the loads that it asked for.
		/// </summary>
		public void Destroy()
		{
			destroyed = true;
			Console.WriteLine("[Ads] banner destroyed");
		}
	}

	public class InterstitialAd
	{
		private bool loaded;

		public event EventHandler<EventArgs> OnAdLoaded;
		public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
		public event EventHandler<EventArgs> OnAdClosed;
		public event EventHandler<EventArgs> OnAdLeavingApplication;

		public InterstitialAd(string adUnitId)
		{
		}

		public void LoadAd(AdRequest request)
		{
			AdLoad.Request("interstitial", request, () => false,
				() =>
				{
					loaded = true;
					OnAdLoaded?.Invoke(this, EventArgs.Empty);
				},
				args =>
				{
					loaded = false;
					OnAdFailedToLoad?.Invoke(this, args);
				});
		}

		public bool IsLoaded()
		{
			return loaded;
		}

		/// <summary>
		/// An ad shows once: it opens now and closes on a later frame, and must be loaded again.
		/// </summary>
		public void Show()
		{
			AdLoad.Show("interstitial", ref loaded, () =>
			{
				Console.WriteLine("[Ads] interstitial closed");
				OnAdClosed?.Invoke(this, EventArgs.Empty);
			});
		}
	}

	public class RewardBasedVideoAd
	{
		private static RewardBasedVideoAd instance;
		private bool loaded;

		public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
		public event EventHandler<Reward> OnAdRewarded;
		public event EventHandler<EventArgs> OnAdClosed;

		private RewardBasedVideoAd()
		{
		}

		public static RewardBasedVideoAd Instance => instance ??= new RewardBasedVideoAd();

		public void LoadAd(AdRequest request, string adUnitId)
		{
			AdLoad.Request("rewarded", request, () => false,
				() => loaded = true,
				args =>
				{
					loaded = false;
					OnAdFailedToLoad?.Invoke(this, args);
				});
		}

		public bool IsLoaded()
		{
			return loaded;
		}

		/// <summary>
		/// The video opens now and, on a later frame, rewards the viewer and then closes; it must
		/// be loaded again.
		/// </summary>
		public void Show()
		{
			AdLoad.Show("rewarded", ref loaded, () =>
			{
				Console.WriteLine("[Ads] rewarded granted");
				OnAdRewarded?.Invoke(this, new Reward());
				Console.WriteLine("[Ads] rewarded closed");
				OnAdClosed?.Invoke(this, EventArgs.Empty);
			});
		}
	}
}

// Stand-in for the GoogleMobileAds mediation adapters (AppLovin, IronSource, AdColony, UnityAds): the consent calls the game makes, with no network behind them; the Unity Ads consent is printed.
namespace GoogleMobileAds.Api.Mediation
{
	public abstract class MediationExtras
	{
	}
}

namespace GoogleMobileAds.Api.Mediation.AppLovin
{
	public static class AppLovin
	{
		public static void Initialize()
		{
		}

		public static void SetHasUserConsent(bool hasUserConsent)
		{
		}
	}
}

namespace GoogleMobileAds.Api.Mediation.IronSource
{
	public static class IronSource
	{
		public static void SetConsent(bool consent)
		{
		}
	}
}

namespace GoogleMobileAds.Api.Mediation.AdColony
{
	public class AdColonyMediationExtras : MediationExtras
	{
		public void SetGDPRRequired(bool isGDPRRequired)
		{
		}

		public void SetGDPRConsentString(string consentString)
		{
		}
	}
}

namespace GoogleMobileAds.Api.Mediation.UnityAds
{
	public static class UnityAds
	{
		public static void SetGDPRConsentMetaData(bool consent)
		{
			System.Console.WriteLine($"[Ads] consent {consent}");
		}
	}
}

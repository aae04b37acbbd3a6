namespace DropnUp
{
	/// <summary>
	/// The kinds of ads that AdsManager shows.
	/// </summary>
	public enum AdType
	{
		Banner,
		Interstitial,
		Rewarded
	}

	/// <summary>
	/// The moments of the game at which an interstitial may be shown.
	/// </summary>
	public enum AdMoment
	{
		GameOverEnter,
		GameOverLeave
	}
}

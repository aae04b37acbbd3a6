using System;

namespace DropnUp
{
	/// <summary>
	/// The counts that AdsManager keeps of the banner or interstitial ads.
	/// </summary>
	[Serializable]
	public class AdStats
	{
		/// <summary>
		/// The ads shown.
		/// </summary>
		public int viewed;

		/// <summary>
		/// The ads clicked.
		/// </summary>
		public int engaged;

		/// <summary>
		/// The times an ad was wanted but none could be loaded.
		/// </summary>
		public int unavailable;
	}

	/// <summary>
	/// The counts that AdsManager keeps of the rewarded videos.
	/// </summary>
	[Serializable]
	public class RewardedAdStats
	{
		/// <summary>
		/// The videos shown.
		/// </summary>
		public int viewed;

		/// <summary>
		/// The videos watched to the end, so that they rewarded.
		/// </summary>
		public int completed;

		/// <summary>
		/// The times a video was wanted but none was loaded.
		/// </summary>
		public int unavailable;
	}
}

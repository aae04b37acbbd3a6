using System;

namespace DropnUp
{
	/// <summary>
	/// The stats of the current session, kept by Session from the games completed since the app
	/// started.
	/// </summary>
	[Serializable]
	public struct SessionData
	{
		/// <summary>
		/// The seconds spent in games, abandoned ones included.
		/// </summary>
		public float inGameTime;

		/// <summary>
		/// The games completed, the tutorial aside.
		/// </summary>
		public int gamesPlayed;

		public int bestScore;

		/// <summary>
		/// How much the launcher sped up during the previous game.
		/// </summary>
		public float previousGameSliderSpeedChange;

		/// <summary>
		/// Whether the game intro has been shown.
		/// </summary>
		public bool hasShownIntro;
	}
}

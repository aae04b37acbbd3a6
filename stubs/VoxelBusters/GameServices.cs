// Stand-in for VoxelBusters' game services: sign-in succeeds, and leaderboards and achievements keep what the game reports and give it back.
using System;
using System.Linq;
using VoxelBusters.NativePlugins.Internal;

namespace VoxelBusters.NativePlugins
{
	public class GameServices
	{
		public delegate void GameServiceViewClosed(string error);

		internal GameServices()
		{
		}

		public LocalUser LocalUser { get; } = new LocalUser();

		public bool IsAvailable()
		{
			return true;
		}

		/// <summary>
		/// A leaderboard keeps the best score that is reported to it.
		/// </summary>
		public void ReportScoreWithGlobalID(string globalID, long score, Score.ReportScoreCompletion onCompletion)
		{
			long kept;
			if (!GameServicesStore.scores.TryGetValue(globalID, out kept) || score > kept)
			{
				GameServicesStore.scores[globalID] = score;
			}
			Console.WriteLine($"[GameServices] report score {globalID} {score}");
			onCompletion?.Invoke(true, null);
		}

		/// <summary>
		/// An achievement keeps the highest progress (in percent) that is reported to it.
		/// </summary>
		public void ReportProgressWithGlobalID(string globalID, double progress, Achievement.ReportProgressCompletion onCompletion)
		{
			double kept;
			if (!GameServicesStore.achievements.TryGetValue(globalID, out kept) || progress > kept)
			{
				GameServicesStore.achievements[globalID] = progress;
			}
			Console.WriteLine($"[GameServices] report achievement {globalID} {progress}");
			onCompletion?.Invoke(true, null);
		}

		/// <summary>
		/// Gives back every achievement that progress was reported for.
		/// </summary>
		public void LoadAchievements(Achievement.LoadAchievementsCompletion onCompletion)
		{
			Achievement[] loaded = GameServicesStore.achievements.Keys.Select(id => new Achievement(id)).ToArray();
			onCompletion?.Invoke(loaded, null);
		}

		public Leaderboard CreateLeaderboardWithGlobalID(string globalID)
		{
			return new Leaderboard(globalID);
		}

		public void ShowLeaderboardUIWithGlobalID(string globalID, eLeaderboardTimeScope timeScope, GameServiceViewClosed onCompletion)
		{
			Console.WriteLine($"[GameServices] show leaderboard {globalID ?? "all"}");
			onCompletion?.Invoke(null);
		}

		public void ShowAchievementsUI(GameServiceViewClosed onCompletion)
		{
			Console.WriteLine("[GameServices] show achievements");
			onCompletion?.Invoke(null);
		}
	}

	public class LocalUser
	{
		public delegate void AuthenticationCompletion(bool success, string error);

		internal LocalUser()
		{
		}

		public bool IsAuthenticated { get; private set; }

		/// <summary>
		/// The one player of this device, known once signed in.
		/// </summary>
		public string Identifier => IsAuthenticated ? "local-player" : null;
		public string Name => IsAuthenticated ? "Player" : null;

		public void Authenticate(AuthenticationCompletion onCompletion)
		{
			IsAuthenticated = true;
			Console.WriteLine("[GameServices] signed in");
			onCompletion?.Invoke(true, null);
		}
	}

	public class Score
	{
		public delegate void ReportScoreCompletion(bool success, string error);

		internal Score(long value)
		{
			Value = value;
		}

		public long Value { get; }
	}

	public class Achievement
	{
		public delegate void ReportProgressCompletion(bool success, string error);
		public delegate void LoadAchievementsCompletion(Achievement[] achievements, string error);

		internal Achievement(string globalIdentifier)
		{
			GlobalIdentifier = globalIdentifier;
		}

		public string GlobalIdentifier { get; }
	}

	public class Leaderboard
	{
		public delegate void LoadScoresCompletion(Score[] scores, Score localUserScore, string error);

		private readonly string globalID;

		internal Leaderboard(string globalID)
		{
			this.globalID = globalID;
		}

		/// <summary>
		/// The local user is the board's only player: the scores are the user's kept score, or
		/// none (and a null user score) when nothing was reported.
		/// </summary>
		public void LoadPlayerCenteredScores(LoadScoresCompletion onCompletion)
		{
			long kept;
			Score userScore = GameServicesStore.scores.TryGetValue(globalID, out kept) ? new Score(kept) : null;
			onCompletion?.Invoke(userScore == null ? new Score[0] : new[] { userScore }, userScore, null);
		}
	}

	public enum eLeaderboardTimeScope
	{
		ALL_TIME
	}
}

namespace VoxelBusters.NativePlugins.Internal
{
	/// <summary>
	/// What the game services keep for the session: the best score per leaderboard and the
	/// progress per achievement.
	/// </summary>
	internal static class GameServicesStore
	{
		internal static readonly System.Collections.Generic.Dictionary<string, long> scores =
			new System.Collections.Generic.Dictionary<string, long>();
		internal static readonly System.Collections.Generic.Dictionary<string, double> achievements =
			new System.Collections.Generic.Dictionary<string, double>();
	}
}

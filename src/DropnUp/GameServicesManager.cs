/*
 * Connects the game to native game services through a scene-wide singleton set in Awake. While
 * enabled, it listens on EventManager for auth, game-over, achievement and rank events.
 * Authenticate signs the player in, copies their identity into Player data and merges the remote
 * highscore. Game results are posted to four leaderboards, and achievements are reported as fully
 * complete. Every path through Authenticate raises OnSocialAuthCompleted, and that event marks the
 * session as attempted.
 */
using I2.Loc;
using System.Linq;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using VoxelBusters.NativePlugins;

namespace DropnUp
{
	public class GameServicesManager : MonoBehaviour
	{
		/// <summary>
		/// Given it's a parent element, we use a singleton pattern to avoid having to get a reference to it.
		/// </summary>
		public static GameServicesManager Instance { get; private set; }

		/// <summary>
		/// Set once the first authentication attempt is done.
		/// I.e.: Only sets to `true` after the user got a chance to accept or decline access.
		/// </summary>
		public static bool HasAttemptedInSession { get; private set; } = false;

		#region Convenience Properties

		public LocalUser User => NPBinding.GameServices.LocalUser;
		#endregion

		/// <summary>
		/// Instance is reassigned on each Awake, so the most recently awakened component is the one
		/// referenced.
		/// </summary>
		private void Awake() => Instance = this;

		private void OnEnable()
		{
			EventManager.Instance.OnSocialAuthCompleted += OnSocialAuthCompleted;
			EventManager.Instance.OnGameCompleted += OnGameCompleted;
			EventManager.Instance.OnAchievementCompleted += OnAchievementCompleted;
			EventManager.Instance.OnRankedUp += OnRankedUp;
		}

		private void OnDisable()
		{
			EventManager.Instance.OnSocialAuthCompleted -= OnSocialAuthCompleted;
			EventManager.Instance.OnGameCompleted -= OnGameCompleted;
			EventManager.Instance.OnAchievementCompleted -= OnAchievementCompleted;
			EventManager.Instance.OnRankedUp -= OnRankedUp;
		}

		public void Authenticate()
		{
			if (!NPBinding.GameServices.IsAvailable()) {
				Debug.LogWarning("Game services not supported in the current platform");
				// Raising a failed completion here still lets listeners, including this class,
				// move on as if an attempt happened.
				EventManager.Trigger_OnSocialAuthCompleted(false);

				return;
			}

			if (!User.IsAuthenticated) {
				User.Authenticate((success, error) => {
					if (success) {
						if (Player.Instance) {
							Player.Instance.data.gameServicesID = User.Identifier;
							Player.Instance.data.playerName = User.Name;
							Player.Instance.data.hasUsedGameServices = true;
							// The remote best and the local best are merged by keeping the larger
							// one: local 120 with remote 150 gives 150, and local 200 with remote
							// 150 stays 200.
							LoadHighscore((int highscore) => {
								Player.Instance.data.score.best = Mathf.Max(Player.Instance.data.score.best, highscore);
								MainMenu.UpdateScoreUI();
							});
						}
						Debug.Log("Game services sign-in successfully: " + User.Name + " " + User.ToString());
					}
					else {
						Debug.Log("Game services sign-in failed: " + error);
					}

					EventManager.Trigger_OnSocialAuthCompleted(success);
				});
			}
			else {
				// An already signed-in user is reported as a successful completion without calling
				// the service again.
				EventManager.Trigger_OnSocialAuthCompleted(true);
			}
		}

		/// <summary>
		/// Set on any completion, successful or not, including the unavailable-platform path.
		/// </summary>
		void OnSocialAuthCompleted(bool success) => HasAttemptedInSession = true;

		void OnGameCompleted(int score, int lineReached, float gameDuration)
		{
			// Results from all four reports are ignored; the callbacks are empty.
			NPBinding.GameServices.ReportScoreWithGlobalID("Highscore", score, (completed, error) => { });

			// The board's piece count serves as the score for this leaderboard, read when the game
			// completes.
			NPBinding.GameServices.ReportScoreWithGlobalID("Biggest Tower", Board.instance.PiecesCount, (completed, error) => { });

			NPBinding.GameServices.ReportScoreWithGlobalID("Highest Tower", lineReached, (completed, error) => { });

			NPBinding.GameServices.ReportScoreWithGlobalID("Perfect Lines", Player.Instance.data.perfectLines, (completed, error) => { });
		}

		void OnAchievementCompleted(string achievement)
		{
			// Progress 100 reports the achievement as fully unlocked.
			NPBinding.GameServices.ReportProgressWithGlobalID(achievement, 100, (bool success, string error) => { });
		}

		void OnRankedUp(Rank rank)
		{
			// The rank's name is used as the achievement ID, and only ranks whose isAchievement
			// flag is false are reported.
			if(!rank.isAchievement) {
				OnAchievementCompleted(rank.name);
			}
		}

		public void GetCompletedAchievements(VoxelBusters.NativePlugins.Achievement.LoadAchievementsCompletion onLoadCompletion)
		{
			NPBinding.GameServices.LoadAchievements(onLoadCompletion);
		}

		public static void LoadHighscore(global::System.Action<int> onComplete)
		{
			var leaderboardScoreController = NPBinding.GameServices.CreateLeaderboardWithGlobalID("Highscore");

			leaderboardScoreController.LoadPlayerCenteredScores((scores, userScore, error) => {
				Debug.Log($"Retrieved highscore {(int)(userScore?.Value ?? 0)} from game services");
				// A missing user score is reported as 0, and the score value is truncated to int.
				onComplete.Invoke((int)(userScore?.Value ?? 0));
			});
		}
	}
}

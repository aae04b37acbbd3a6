/*
 * Reports player activity, ads, purchases and install attribution to Firebase Analytics, and keeps
 * user properties up to date. Awake sets the static Instance, applies the session timeout and logs
 * app_open. OnEnable and OnDisable add and remove the game handlers on EventManager.Instance. Most
 * handlers go through SendGameEvent, which appends board and player stats, and then through
 * SendEvent, which logs the event. If logging throws a UnityException, SendEvent stores the event
 * on Instance and Update sends it on a later frame; only one pending event is held at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Firebase.Analytics;
using Fennevo.Utils;
using I2.Loc;
using JsonFx.Json;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Purchasing;
using Mathf = UnityEngine.Mathf;

namespace DropnUp {
    [AddComponentMenu("Analytics/Drop'n Up Analytics")]
    public class DropnUpAnalytics : MonoBehaviour
    {
        /// <summary>
        /// Assigned in Awake; SendEvent reaches scheduledEvent through it, so while it is null a
        /// failed send is dropped instead of being queued.
        /// </summary>
        public static DropnUpAnalytics Instance;

        /// <summary>
        /// Read again on every access, so each event carries the player values current at the
        /// moment it is sent.
        /// </summary>
        private static PlayerData Player => DropnUp.Player.Instance.data;
        private static SessionData Session => DropnUp.Session.Instance.data;

        /// <summary>
        /// Read only once, in Awake, so later inspector changes don't reach Firebase; for example,
        /// 30 becomes a TimeSpan of 0h 30m 0s.
        /// </summary>
        [Tooltip("The number of minutes to automatically stop tracking the user after becoming inactive.")]
        [Range(1, 59)]
        public int sessionTimeout = 30;

        /// <summary>
        /// Checked with an exact match against Player.gamesPlayed when a game completes; for
        /// example, a count of 7 sends game_completed_7 and a count of 8 sends nothing.
        /// </summary>
        [Tooltip("Will create events like \"game_completed_7\", but only with those indicated in this list.")]
        public int[] gameCompletionsToReport = new[] { 1, 2, 3, 5, 7, 10, 15, 25 };

        public bool sendPerformanceStats = true;

        [ShowIf("sendPerformanceStats", true)]
        [LabelText("    Interval")]
        [Range(1, 150)]
        public int performanceStatsUpdateInterval = 30;

        [ShowIf("sendPerformanceStats", true)]
        [LabelText("    In-Game Only")]
        [Tooltip("Whether to only send performance stats when a board is being played.")]
        public bool performanceStatsInGameOnly = true;

        /// <summary>
        /// Holds the name and parameters of one failed LogEvent call so that Update can send it
        /// again.
        /// </summary>
        public class Event {
            public string name;
            public Parameter[] data;

            public Event(string name, Parameter[] data) {
                this.name = name;
                this.data = data;
            }
        }

        /// <summary>
        /// Holds at most one event; a second failed send before the next Update replaces the first.
        /// </summary>
        Event scheduledEvent;

        /// <summary>
        /// Instance is assigned first so that SendEvent calls made after this point can queue
        /// failed events; Player.Instance must already hold its data when this runs.
        /// </summary>
        void Awake() {
            Instance = this;

            FirebaseAnalytics.SetSessionTimeoutDuration(new TimeSpan(0, sessionTimeout, 0));

            FirebaseAnalytics.LogEvent(
                FirebaseAnalytics.EventAppOpen,
                new Parameter("session", Player.sessionsPlayed),
                new Parameter("hour", DateTime.Now.Hour)
            );
        }

        /// <summary>
        /// Discards any event that failed between Awake and the first frame.
        /// </summary>
        private void Start() {
            scheduledEvent = null;
        }

        /// <summary>
        /// The field is cleared only after LogEvent returns, so a call that throws here leaves the
        /// event pending for the next frame.
        /// </summary>
        private void Update() {
            if (Instance.scheduledEvent != null) {
                FirebaseAnalytics.LogEvent(scheduledEvent.name, scheduledEvent.data);
                Instance.scheduledEvent = null;
            }
        }

        /// <summary>
        /// EventManager.Instance must exist by the time this component is enabled; each
        /// subscription is removed again in OnDisable.
        /// </summary>
        void OnEnable() {
            EventManager.Instance.OnGameStarted += OnGameStarted;
            EventManager.Instance.OnGameRestarted += OnGameRestarted;
            EventManager.Instance.OnGameCompleted += OnGameCompleted;
            EventManager.Instance.OnTutorialCompleted += OnTutorialCompleted;
            EventManager.Instance.OnRewindUsed += OnRewindUsed;
            EventManager.Instance.OnLifeLost += OnLifeLost;
            EventManager.Instance.OnAchievementCompleted += OnAchievementCompleted;
            EventManager.Instance.OnRankedUp += OnRankedUp;
            EventManager.Instance.OnSocialAuthCompleted += OnSocialAuthCompleted;
        }

        void OnDisable() {
            EventManager.Instance.OnGameStarted -= OnGameStarted;
            EventManager.Instance.OnGameRestarted -= OnGameRestarted;
            EventManager.Instance.OnGameCompleted -= OnGameCompleted;
            EventManager.Instance.OnTutorialCompleted -= OnTutorialCompleted;
            EventManager.Instance.OnRewindUsed -= OnRewindUsed;
            EventManager.Instance.OnLifeLost -= OnLifeLost;
            EventManager.Instance.OnAchievementCompleted -= OnAchievementCompleted;
            EventManager.Instance.OnRankedUp -= OnRankedUp;
            EventManager.Instance.OnSocialAuthCompleted -= OnSocialAuthCompleted;
        }

        /// <summary>
        /// Every value is turned into a string by interpolation, so bool fields come out as True or
        /// False while anti-aliasing is sent as 1 or 0. The country property is the upper-cased
        /// language code, for example "en" becomes "EN".
        /// </summary>
        void SyncUserProperties()
        {
            FirebaseAnalytics.SetUserProperty("average_line_reached", $"{Player.linesReached.average}");
            FirebaseAnalytics.SetUserProperty("average_score", $"{Player.score.average}");
            FirebaseAnalytics.SetUserProperty("average_time_per_game", $"{Player.inGameTime.average}");
            FirebaseAnalytics.SetUserProperty("country", LocalizationManager.CurrentLanguageCode.ToUpperInvariant());
            FirebaseAnalytics.SetUserProperty("games_played", $"{Player.gamesPlayed}");
            FirebaseAnalytics.SetUserProperty("has_antialiasing", $"{(CameraManager.Instance.HasAntiAliasing ? 1 : 0)}");
            FirebaseAnalytics.SetUserProperty("has_boosted_powerups", $"{Player.hasBoostedPowerUps}");
            FirebaseAnalytics.SetUserProperty("has_powerups", $"{Player.hasPowerUps}");
            FirebaseAnalytics.SetUserProperty("highest_line_reached", $"{Player.linesReached.highest}");
            FirebaseAnalytics.SetUserProperty("highscore", $"{Player.score.best}");
            FirebaseAnalytics.SetUserProperty("personalized_ads", $"{Player.acceptedGDPR}");
            FirebaseAnalytics.SetUserProperty("premium", $"{Player.hasRemovedAds}");
            FirebaseAnalytics.SetUserProperty("screen_resolution", $"{DeviceResolution.Width}x{DeviceResolution.Height}");
            FirebaseAnalytics.SetUserProperty("themes_owned", $"{Player.obtainedPieces.Count}");
            FirebaseAnalytics.SetUserProperty("total_extralives_used", $"{Player.rewardedExtraLivesReceived}");
            FirebaseAnalytics.SetUserProperty("total_perfect_lines", $"{Player.perfectLines}");
            FirebaseAnalytics.SetUserProperty("total_rewind_refills", $"{Player.rewardedRewindRefillsReceived}");
            FirebaseAnalytics.SetUserProperty("total_rewinds_used", $"{Player.totalRewindsUsed}");
            FirebaseAnalytics.SetUserProperty("total_sessions_played", $"{Player.sessionsPlayed}");
            FirebaseAnalytics.SetUserProperty("total_time_played", $"{Player.inGameTime.total}");

            // These two properties are sent only when a ViewportManager exists; the FPS average is
            // rounded to a whole number first.
            if(ViewportManager.Instance != null) {
                FirebaseAnalytics.SetUserProperty("game_resolution", $"{Screen.width}x{Screen.height}");
                FirebaseAnalytics.SetUserProperty("average_fps", $"{Mathf.Round(ViewportManager.Instance.fpsCounter.Average)}");
            }
        }

        /// <summary>
        /// TryGetValue sets its out value to null when a key is missing, which overwrites the
        /// "unknown" initializer. The ?? fallback is what restores "unknown", and it also applies
        /// to non-string values, such as a numeric price. A null or empty json sets only
        /// attribution, to "other".
        /// </summary>
        public void SyncAttribution(string json) {
            if(json != null && json.Length > 0) {
                var attribution = JsonReader.Deserialize<Dictionary<string, object>>(json);
                Debug.Log($"Received attribution with {attribution.Count} fields: {attribution}");

                object attributionTrackerID = "unknown";
                attribution.TryGetValue("tracker_id", out attributionTrackerID);
                FirebaseAnalytics.SetUserProperty("attribution", attributionTrackerID as string ?? "unknown");

                object attributionCampaignId = "unknown";
                attribution.TryGetValue("campaign_id", out attributionCampaignId);
                FirebaseAnalytics.SetUserProperty("campaign", attributionCampaignId as string ?? "unknown");

                object attributionPrice = "unknown";
                attribution.TryGetValue("price", out attributionPrice);
                FirebaseAnalytics.SetUserProperty("cost", attributionPrice as string ?? "unknown");
            }
            else {
                Debug.Log($"No attribution data received from Kochava {json}");
                FirebaseAnalytics.SetUserProperty("attribution", "other");
            }
        }

        /// <summary>
        /// With hasCompleted false the level name counts the game in progress; for example, after 4
        /// games it reads "Game #5".
        /// </summary>
        void OnGameStarted()
        {
            SendGameEvent(FirebaseAnalytics.EventLevelStart, false);
        }

        /// <summary>
        /// Adds the board's remaining lives to the standard game stats.
        /// </summary>
        void OnGameRestarted()
        {
            SendGameEvent("level_restart", false,
                new Parameter("lives", Board.instance.RemainingLives)
            );
        }

        /// <summary>
        /// Sends level_end with the completion parameters and then post_score with the score and
        /// best score. It sends a milestone event when the game count is listed in
        /// gameCompletionsToReport, and finally refreshes the user properties.
        /// </summary>
        void OnGameCompleted(int score, int lineReached, float gameDuration)
        {
            List<Parameter> list = new List<Parameter>();
            list.Add(new Parameter(FirebaseAnalytics.ParameterSuccess, 1));
            list.Add(new Parameter("theme", Theme.Piece.name));
            list.Add(new Parameter("ambient", Theme.Background.name));
            list.Add(new Parameter("extra_lives", Board.instance.extraLivesGranted));
            list.Add(new Parameter("network_connected", NPBinding.NetworkConnectivity.IsConnected ? 1 : 0));
            Parameter[] parameters = list.ToArray();
            // The rewinds parameter is appended only for players with power-ups.
            if (Player.hasPowerUps)
            {
                parameters = (from param in parameters
                              select param).Concat(new List<Parameter> {
                new Parameter("rewinds", Board.instance.rewindsUsed)
            }).ToArray();
            }
            // hasCompleted true makes the level name use gamesPlayed as it is; for example, a
            // count of 5 gives "Game #5".
            SendGameEvent(FirebaseAnalytics.EventLevelEnd, true, parameters);
            SendEvent(FirebaseAnalytics.EventPostScore,
                new Parameter(FirebaseAnalytics.ParameterScore, Board.instance.Score),
                new Parameter(FirebaseAnalytics.ParameterLevel, Player.gamesPlayed),
                new Parameter(FirebaseAnalytics.ParameterCharacter, Theme.Piece.name),
                new Parameter("highscore", Player.score.best)
            );

            if (gameCompletionsToReport.Contains(Player.gamesPlayed)) {
                SendEvent($"game_completed_{Player.gamesPlayed}");
            }

            SyncUserProperties();
        }

        void OnTutorialCompleted()
        {
            SendEvent("tutorial_complete");
        }

        /// <summary>
        /// Called statically from outside the event subscriptions; reports the share with the
        /// tower's game number, for example "#12", plus the current theme and ambient names.
        /// </summary>
        public static void OnGameShared()
        {
            SendGameEvent(FirebaseAnalytics.EventShare, true,
                new Parameter(FirebaseAnalytics.ParameterContentType, "Tower"),
                new Parameter(FirebaseAnalytics.ParameterItemId, $"#{Player.gamesPlayed}"),
                new Parameter("theme", Theme.Piece.name),
                new Parameter("ambient", Theme.Background.name)
            );
        }

        /// <summary>
        /// Logged as a one-unit spend of the Rewind currency, with the remaining rewind balance and
        /// lives.
        /// </summary>
        static void OnRewindUsed()
        {
            SendGameEvent(FirebaseAnalytics.EventSpendVirtualCurrency, false,
                new Parameter(FirebaseAnalytics.ParameterItemName, "Rewind"),
                new Parameter(FirebaseAnalytics.ParameterVirtualCurrencyName, "Rewind"),
                new Parameter(FirebaseAnalytics.ParameterValue, 1),
                new Parameter("balance", RewindPowerup.Instance.Rewinds),
                new Parameter("lives", Board.instance.RemainingLives)
            );
        }

        /// <summary>
        /// The lives parameter is RemainingLives plus one; for example, 2 remaining lives are
        /// reported as 3.
        /// </summary>
        static void OnLifeLost()
        {
            SendGameEvent("life_lost", false,
                new Parameter("lives", Board.instance.RemainingLives + 1),
                new Parameter("game_time", Board.instance.InGameTime)
            );
        }

        /// <summary>
        /// An achievement named "Warming Up" sends an extra first_unlock_achievement event before
        /// the general unlock event.
        /// </summary>
        static void OnAchievementCompleted(string name)
        {
            if(name.Equals("Warming Up")) {
                SendGameEvent("first_unlock_achievement", false);
            }
            SendGameEvent(FirebaseAnalytics.EventUnlockAchievement, false,
                new Parameter(FirebaseAnalytics.ParameterAchievementId, name)
            );
        }

        /// <summary>
        /// The event name is built from the rank name after ToCamelCase, so each rank gets its own
        /// event name.
        /// </summary>
        static void OnRankedUp(Rank rank)
        {
            SendGameEvent($"rank_{rank.name.ToCamelCase()}", false);
        }

        /// <summary>
        /// Only a successful sign-in is logged; a failure sends nothing.
        /// </summary>
        static void OnSocialAuthCompleted(bool success)
        {
            if(success) {
                SendEvent(FirebaseAnalytics.EventLogin);
            }
        }

        public static void OnInterstitialViewed(bool engaged)
        {
            SendGameEvent("ad_view_interstitial", false,
                new Parameter("engaged", engaged ? 1 : 0)
            );
        }

        /// <summary>
        /// When the reward is granted, the spend_virtual_currency event is logged directly rather
        /// than through SendEvent, so a failure there is not queued for retry.
        /// </summary>
        public static void OnExtraLifeRewardViewed(bool granted)
        {
            SendGameEvent("ad_view_rewarded_extralife", false,
                new Parameter("granted", granted ? 1 : 0)
            );
            if(granted) {
                SendGameEvent("earn_extra_life", false);
                FirebaseAnalytics.LogEvent(FirebaseAnalytics.EventSpendVirtualCurrency,
                    new Parameter(FirebaseAnalytics.ParameterItemName, "Extra Life"),
                    new Parameter(FirebaseAnalytics.ParameterVirtualCurrencyName, "Extra Life"),
                    new Parameter(FirebaseAnalytics.ParameterValue, 1)
                );
            }
        }

        public static void OnRewindRefillRewardViewed(bool granted)
        {
            SendGameEvent("ad_view_rewarded_rewindrefill", false,
                new Parameter("granted", granted ? 1 : 0)
            );
            if(granted) {
                SendGameEvent("earn_rewind_refill", false);
            }
        }

        /// <summary>
        /// LogEvent is called directly here, without the SendEvent fallback. The decimal localized
        /// price is cast to float and then to double, and the balance defaults to 1.
        /// </summary>
        public void OnPurchaseCompleted(string itemType, Product product, float balance = 1f)
        {
            FirebaseAnalytics.LogEvent("purchase_complete",
                new Parameter("item", itemType),
                new Parameter("id", product.definition.id),
                new Parameter("store_id", product.definition.storeSpecificId),
                new Parameter("currency", product.metadata.isoCurrencyCode),
                new Parameter("price", (double)(float)product.metadata.localizedPrice),
                new Parameter("balance", balance),
                new Parameter("level", Player.gamesPlayed),
                new Parameter("transaction_id", product.transactionID),
                new Parameter("country", LocalizationManager.CurrentLanguageCode.ToUpperInvariant())
            );
        }

        /// <summary>
        /// A user cancellation sends purchase_cancel with no reason; any other failure sends
        /// purchase_fail with the reason's enum name.
        /// </summary>
        public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
        {
            if(reason.Equals(PurchaseFailureReason.UserCancelled)) {
                SendEvent("purchase_cancel",
                    new Parameter("ref", product.definition.id),
                    new Parameter("price", product.metadata.localizedPriceString),
                    new Parameter("country", LocalizationManager.CurrentLanguageCode.ToUpperInvariant())
                );
            }
            else {
                SendEvent("purchase_fail",
                    new Parameter("ref", product.definition.id),
                    new Parameter("price", product.metadata.localizedPriceString),
                    new Parameter("country", LocalizationManager.CurrentLanguageCode.ToUpperInvariant()),
                    new Parameter("reason", reason.ToString())
                );
            }
        }

        /// <summary>
        /// Sends free_extra_life with the game stats, then logs the earned currency directly with
        /// the count of free lives received.
        /// </summary>
        public static void OnFreeExtraLifeReceived()
        {
            SendGameEvent("free_extra_life", false);
            FirebaseAnalytics.LogEvent(FirebaseAnalytics.EventEarnVirtualCurrency,
                new Parameter(FirebaseAnalytics.ParameterVirtualCurrencyName, "Extra Life"),
                new Parameter(FirebaseAnalytics.ParameterValue, 1),
                new Parameter("type", "Free"),
                new Parameter("times_received", Player.freeExtraLivesReceived)
            );
        }

        /// <summary>
        /// Appends six stats after the caller's parameters, so Board.instance must exist. The level
        /// name adds one to gamesPlayed unless hasCompleted is true; for example, 3 games gives
        /// "Game #4" mid-game and "Game #3" on completion.
        /// </summary>
        public static void SendGameEvent(string name, bool hasCompleted = false, params Parameter[] parameters)
        {
            // Level stats
            parameters = (from param in parameters
                          select param).Concat(new List<Parameter>
            {
                new Parameter(FirebaseAnalytics.ParameterLevelName, $"Game #{Player.gamesPlayed + (hasCompleted ? 0 : 1)}"),
                new Parameter("score", Board.instance.Score),
                new Parameter("line_reached", Board.instance.LineReached),
                new Parameter("level_duration", Board.instance.InGameTime),
                new Parameter("hour", DateTime.Now.Hour),
                new Parameter("average_time_per_level", Player.inGameTime.average)
            }
            ).ToArray();

            SendEvent(name, parameters);
        }

        /// <summary>
        /// Sends an event to Google Analytics
        /// The event will be scheduled in case Firebase is not available yet
        /// </summary>
        public static void SendEvent(string name, params Parameter[] parameters)
        {
            // Only UnityException is caught and queued; any other exception from LogEvent
            // propagates to the caller.
            try
            {
                FirebaseAnalytics.LogEvent(name, parameters);
            }
            catch (UnityException)
            {
                if (Instance != null)
                    Instance.scheduledEvent = new Event(name, parameters);
            }
        }
    }
}

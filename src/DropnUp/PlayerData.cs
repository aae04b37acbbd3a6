using CodeStage.AntiCheat.ObscuredTypes;
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace DropnUp {

    /// <summary>
    /// The local save data.
    /// </summary>
    [Serializable]
    public struct PlayerData {

        // ID's.
        public string gameServicesID;
        public string fcmToken;

        // Respective publicly displayed data.
        public string playerName;

        #region Data

        /// <summary>
        /// The player's age group / age bracket.
        /// </summary>
        public AgeGroup ageGroup;

        #endregion

        #region Monetizable Stuff

        // In-game resources.
        public ObscuredBool hasRemovedAds;
        public ObscuredBool hasBoostedPowerUps;
        public ObscuredInt premiumPoints;

        #region Ads

        /// <summary>
        /// The statistics of all the displayed/intended-to-be-displayed banner ads.
        /// </summary>
        public AdStats bannerStats;

        /// <summary>
        /// The statistics of all the displayed/intended-to-be-displayed interstitial ads, or ads that appear during a transition such as at the end of a round.
        /// On-demand ads also count.
        /// </summary>
        public AdStats interstitialStats;

        /// <summary>
        /// The statistics of all the played rewarded videos.
        /// </summary>
        public RewardedAdStats rewardedStats;

        /// <summary>
        /// The number of extra lives the player has received through rewarded-videos.
        /// </summary>
        public int rewardedExtraLivesReceived;

        /// <summary>
        /// The number of rewind refills received.
        /// </summary>
        public int rewardedRewindRefillsReceived;

        /// <summary>
        /// The number of free extra lives the player has received.
        /// </summary>
        public int freeExtraLivesReceived;

        public ObscuredInt rewinds;
        public int totalRewindsUsed;
        [SerializeField] ObscuredString _lastRewindReceivedTime;

        /// <summary>
        /// The time the player viewed a rewarded ad to receive a rewind.
        /// </summary>
        public DateTime LastRewindReceivedTime {
            get {
                // Written and parsed with the invariant culture, so the saved text reads the same
                // whatever the device's locale.
                return DateTime.Parse(_lastRewindReceivedTime, CultureInfo.InvariantCulture);
            }
            set {
                _lastRewindReceivedTime = value.ToString(CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// The seconds elapsed since the last rewind was received through rewarded-videos.
        /// </summary>
        public float LastRewindReceivedTimeElapsed {
            get {
                // This reads the singleton's data rather than this copy, so it ignores the struct
                // it is called on.
                return (float)(DateTime.Now - Player.Instance.data.LastRewindReceivedTime).TotalSeconds;
            }
        }

        #endregion

        #endregion

        #region Game Data

        public ObscuredBool hasPowerUps;

        #endregion

        #region Achievements - In-Game

        /// <summary>
        /// The player's current achievements.
        /// </summary>
        public Achievements achievements;

        #endregion

        #region Session Data (All-Time Stats)

        /// <summary>
        /// The number of times the player has started the game.
        /// </summary>
        public int sessionsPlayed;

        public int gamesPlayed {
            get {
                return score.count;
            }
        }
        
        /// <summary>
        /// The score statistics.
        /// </summary>
        public Score score;

        /// <summary>
        /// The amount of time (in seconds) the player has spent during a game session.
        /// </summary>
        public Stat inGameTime;

        /// <summary>
        /// The number of lines reached by the player.
        /// </summary>
        public Stat linesReached;

        /// <summary>
        /// The number of perfect lines the player has scored.
        /// </summary>
        public int perfectLines;

        #endregion

        #region Yumminess
        
        public List<string> obtainedPieces;
        public List<string> obtainedBackgrounds;
        public string selectedPiece;
        public string selectedBackground;

        #endregion

        #region Data/General Settings

        public bool music;

        public bool hasSeenGDPR;
        public bool acceptedGDPR;
        public DateTime installDate;

        public Dimension2DInt deviceResolution;
        public Dimension2DInt optimalResolution;

        /// <summary>
        /// Whether optimal resolution was used for this app.
        /// </summary>
        public bool HasOptimalResolution {
            get {
                // A width of 0, the default, means no optimal resolution has been set.
                return optimalResolution.width > 0;
            }
        }

        public bool hasAntiAliasing;

        #endregion

        #region Tutorial Data

        public bool hasCompletedTutorial;
        public List<GameTip.Tip> tipsSeen;
        public List<string> eventsCompleted;

        #endregion

        public bool hasUsedGameServices;

        public bool attemptedToRateApp;

        /// <summary>
        /// Initializes the player data with a default state.
        /// </summary>
        /// <param name="ageGroup"> The player's age group. </param>
        public PlayerData(AgeGroup ageGroup) {
            // Core data.
            gameServicesID = null;
            fcmToken = null;
            playerName = "Unknown";

            // Data.
            this.ageGroup = ageGroup;

            // Monetizable stuff.
            hasRemovedAds = false;
            hasBoostedPowerUps = false;
            premiumPoints = 0;

            #region Ads

            bannerStats = new AdStats();
            interstitialStats = new AdStats();
            rewardedStats = new RewardedAdStats();
            rewardedRewindRefillsReceived = 0;
            rewardedExtraLivesReceived = 0;
            freeExtraLivesReceived = 0;

            rewinds = 0;
            totalRewindsUsed = 0;
            hasPowerUps = false;
            _lastRewindReceivedTime = DateTime.Now.ToString(CultureInfo.InvariantCulture);
            #endregion

            // In-game stuff.
            score = new Score();
            achievements = new Achievements();

            // Session data (All-time stats).
            sessionsPlayed = 0;
            inGameTime = new Stat();
            linesReached = new Stat();
            perfectLines = 0;

            // New players always own "Standard", which is also the initial piece, so this list
            // must not be empty.
            obtainedPieces = new List<string> { "Standard" };
            obtainedBackgrounds = new List<string> { "Morning", "Day", "Night" };
            selectedPiece = obtainedPieces[0];
            selectedBackground = null; // Dynamically allocated with the day cycle.

            music = true;

            hasSeenGDPR = false;
            acceptedGDPR = false;
            installDate = DateTime.Now;
            // Captured once at creation from the screen size at that moment.
            deviceResolution = new Dimension2DInt(Screen.width, Screen.height);
            optimalResolution = new Dimension2DInt();
            hasAntiAliasing = true;

            hasCompletedTutorial = false;
            tipsSeen = new List<GameTip.Tip>();
            eventsCompleted = new List<string>();

            hasUsedGameServices = false;
            attemptedToRateApp = false;
        }

        /// <summary>
        /// Returns whether the player has unlocked the specified piece.
        /// </summary>
        /// <param name="theme"> The name of the piece. </param>
        public bool HasPiece(string theme) {
            return obtainedPieces.Contains(theme);
        }
    }

}

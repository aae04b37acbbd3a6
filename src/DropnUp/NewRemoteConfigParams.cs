/*
 * Groups tunable gameplay and ad settings into serializable structs, each with a constructor whose
 * optional arguments hold the fallback values. Each ToDictionary flattens a struct into string
 * keys and boxed values, and each key is prefixed by the struct's area so keys from different
 * structs do not clash. The power-ups struct nests another params struct and merges that struct's
 * dictionary into its own.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sirenix.OdinInspector;
using UnityEngine;

namespace DropnUp
{
    /// <summary>
    /// Marked Serializable so Unity can store the fields in assets and show them in the inspector;
    /// minutes are plain floats with no clamping, so zero or negative values pass through
    /// unchanged.
    /// </summary>
    [Serializable]
    public struct RemoteConfigInterstitialAdsParams
    {
        [Tooltip(
            "The minimum minutes from the start of the session to start presenting interstitial ads.")]
        public float minSessionLength;

        [Tooltip("The minimum minutes between each interstitial ad presentation.")]
        public float minInterval;

        [Tooltip(
            "Whether to reset the interstitial presentation interval whenever a rewarded ad is shown.")]
        public bool resetIntervalOnRewardedAd;

        /// <summary>
        /// Odin's HideIf hides this toggle in the inspector while resetIntervalOnRewardedAd is
        /// true. It only affects the inspector, so the stored value is still kept and still
        /// exported by ToDictionary.
        /// </summary>
        [Tooltip(
            "Whether to skip presenting interstitial ads on games that an extra life was rewarded.")]
        [HideIf(nameof(resetIntervalOnRewardedAd), true)]
        public bool skipOnExtraLife;

        /// <summary>
        /// The defaults apply only when this constructor is called. Writing new
        /// RemoteConfigInterstitialAdsParams() or using default gives every field zero or false,
        /// for example a minInterval of 0 rather than 2.75.
        /// </summary>
        public RemoteConfigInterstitialAdsParams(
            float minSessionLength = 3f,
            float minInterval = 2.75f,
            bool resetIntervalOnRewardedAd = true,
            bool skipOnExtraLife = true)
        {
            this.minSessionLength = minSessionLength;
            this.minInterval = minInterval;
            this.resetIntervalOnRewardedAd = resetIntervalOnRewardedAd;
            this.skipOnExtraLife = skipOnExtraLife;
        }

        /// <summary>
        /// A new dictionary is built on each call, so callers may change it freely. The four
        /// literal keys are distinct, so Add cannot throw here.
        /// </summary>
        public Dictionary<string, object> ToDictionary()
        {
            var dict = new Dictionary<string, object>();
            dict.Add("ads_interstitial_minSessionLength", minSessionLength);
            dict.Add("ads_interstitial_minInterval", minInterval);
            dict.Add("ads_interstitial_resetIntervalOnRewardedAd", resetIntervalOnRewardedAd);
            dict.Add("ads_interstitial_skipOnExtraLife", skipOnExtraLife);
            return dict;
        }
    }

    [Serializable]
    public struct RemoteConfigExtraLifeParams
    {
        public int minScore;
        public bool enableMultiplePerGame;

        /// <summary>
        /// As with the other structs, the defaults of 30 and true apply only through this
        /// constructor, not to a default-initialized value.
        /// </summary>
        public RemoteConfigExtraLifeParams(int minScore = 30, bool enableMultiplePerGame = true)
        {
            this.minScore = minScore;
            this.enableMultiplePerGame = enableMultiplePerGame;
        }

        public Dictionary<string, object> ToDictionary()
        {
            var dict = new Dictionary<string, object>();
            dict.Add("extraLife_minScore", minScore);
            dict.Add("extraLife_enableMultiplePerGame", enableMultiplePerGame);
            return dict;
        }
    }

    [Serializable]
    public struct RemoteConfigPieceParams
    {
        public float collisionMargin;

        public RemoteConfigPieceParams(float collisionMargin = 0.05f)
        {
            this.collisionMargin = collisionMargin;
        }

        public Dictionary<string, object> ToDictionary()
        {
            var dict = new Dictionary<string, object>();
            dict.Add("piece_collisionMargin", collisionMargin);
            return dict;
        }
    }

    [Serializable]
    public struct RemoteConfigLauncherParams
    {
        public float startSpeed;
        public float speedChange;
        public float maxSpeed;
        public float dynamicStartSpeed;
        public int pieceChance_2x1;
        public int pieceChance_3x1;

        /// <summary>
        /// Arguments are stored as given: nothing checks that startSpeed stays below maxSpeed or
        /// that the two piece chances fall in any range.
        /// </summary>
        public RemoteConfigLauncherParams(float startSpeed = 5f, float speedChange = 0.035f,
            float maxSpeed = 10f,
            float dynamicStartSpeed = 0.33f, int pieceChance_2x1 = 30, int pieceChance_3x1 = 15)
        {
            this.startSpeed = startSpeed;
            this.speedChange = speedChange;
            this.maxSpeed = maxSpeed;
            this.dynamicStartSpeed = dynamicStartSpeed;
            this.pieceChance_2x1 = pieceChance_2x1;
            this.pieceChance_3x1 = pieceChance_3x1;
        }

        public Dictionary<string, object> ToDictionary()
        {
            var dict = new Dictionary<string, object>();
            dict.Add("launcher_startSpeed", startSpeed);
            dict.Add("launcher_speedChange", speedChange);
            dict.Add("launcher_maxSpeed", maxSpeed);
            dict.Add("launcher_dynamicStartSpeed", dynamicStartSpeed);
            dict.Add("launcher_pieceChance_2x1", pieceChance_2x1);
            dict.Add("launcher_pieceChance_3x1", pieceChance_3x1);
            return dict;
        }
    }

    [Serializable]
    public struct RemoteConfigPowerUpsParams
    {
        public int unlockScore;
        public RemoteConfigRewindPowerUpParams rewind;

        /// <summary>
        /// Leaving rewind out passes its type's default value, not values from that type's own
        /// constructor.
        /// </summary>
        public RemoteConfigPowerUpsParams(int unlockScore = 50,
            RemoteConfigRewindPowerUpParams rewind = default)
        {
            this.unlockScore = unlockScore;
            this.rewind = rewind;
        }

        public Dictionary<string, object> ToDictionary()
        {
            var dict = new Dictionary<string, object>();
            dict.Add("powerUps_unlockScore", unlockScore);
            // Concat appends the rewind entries after the unlock score, and
            // Enumerable.ToDictionary then builds a new dictionary. It throws ArgumentException if
            // rewind's dictionary also holds the key "powerUps_unlockScore".
            return dict
                .Concat(rewind.ToDictionary())
                .ToDictionary(pair => pair.Key, pair => pair.Value);
        }
    }
}

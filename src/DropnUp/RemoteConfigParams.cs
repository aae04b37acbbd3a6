/*
 * Holds the default values of all remotely configured game settings as serializable structs. It
 * flattens them into a single key-to-value dictionary that RemoteConfigManager registers as
 * Firebase defaults. Each group builds its own dictionary with keys such as ads_minGamesPlayed,
 * and nested groups are merged into their parent's.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Sirenix.OdinInspector;

namespace DropnUp
{
    [Serializable]
    public struct RemoteConfigParams
    {
        public RemoteConfigAdsParams ads;
        public RemoteConfigExtraLifeParams extraLife;
        public RemoteConfigPieceParams piece;
        public RemoteConfigLauncherParams launcher;
        public RemoteConfigPowerUpsParams powerUps;

        public RemoteConfigParams(
            RemoteConfigAdsParams ads = default,
            RemoteConfigExtraLifeParams extraLife = default,
            RemoteConfigPieceParams piece = default,
            RemoteConfigLauncherParams launcher = default,
            RemoteConfigPowerUpsParams powerUps = default)
        {
            this.ads = ads;
            this.extraLife = extraLife;
            this.piece = piece;
            this.launcher = launcher;
            this.powerUps = powerUps;
        }
        
        /// <summary>
        /// The nested Concat calls chain the pairs of all five groups into one sequence, and LINQ
        /// ToDictionary builds the result from it. A key repeated in two groups makes ToDictionary
        /// throw ArgumentException, so every key must be unique across groups.
        /// </summary>
        public Dictionary<string, object> ToDictionary()
        {
            return ads.ToDictionary().Concat(
                extraLife.ToDictionary().Concat(
                    piece.ToDictionary().Concat(
                        launcher.ToDictionary().Concat(
                            powerUps.ToDictionary())))).ToDictionary(pair => pair.Key, pair => pair.Value);
        }
    }

    [Serializable]
    public struct RemoteConfigAdsParams
    {
        public int minGamesPlayed;
        public RemoteConfigInterstitialAdsParams interstitial;
        
        /// <summary>
        /// The default of 1 applies only when this constructor runs. A value built with default,
        /// including the ads argument defaulted in RemoteConfigParams, has minGamesPlayed 0.
        /// </summary>
        public RemoteConfigAdsParams(
            int minGamesPlayed = 1,
            RemoteConfigInterstitialAdsParams interstitial = default)
        {
            this.minGamesPlayed = minGamesPlayed;
            this.interstitial = interstitial;
        }

        public Dictionary<string, object> ToDictionary()
        {
            var self = new Dictionary<string, object>();
            self.Add("ads_minGamesPlayed", minGamesPlayed);

            return self.Concat(interstitial.ToDictionary()).ToDictionary(pair => pair.Key, pair => pair.Value);
        }
    }
}

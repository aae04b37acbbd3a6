/*
 * Holds one persistent instance with an ordered rank list and the index of the player's rank. It
 * exposes static accessors for the current rank, the next rank, progress and the localized next
 * rank name. Start sets the index from the best score, and RankUp then advances it one step at a
 * time.
 */
using I2.Loc;
using System;
using UnityEngine;
using Sirenix.OdinInspector;
using Fennevo;

namespace DropnUp
{
    public class RanksManager : MonoBehaviour
    {
        #region Instance
        public static RanksManager Instance { get; private set; }

        private void Awake()
        {
            if (Instance == null)
            {
                DontDestroyOnLoad(gameObject);
                Instance = this;
            }
            else if (Instance != this)
            {
                Destroy(this);
            }
        }

        /// <summary>
        /// Score divided by the next rank's goal, measured from zero. It uses the live board score
        /// if a board exists, otherwise the best score. A goal of 500 and a score of 250 give 0.5.
        /// The result is not clamped, and it is 1 when there is no next rank.
        /// </summary>
        public static float Progress
        {
            get
            {
                if (!HasNextRank)
                    return 1;
                else if (Board.instance != null)
                    return 1f * Board.instance.Score / NextRank.goal;
                return 1f * Player.Instance.data.score.best / NextRank.goal;
            }
        }
        #endregion

        #region Ranking
        [Tooltip("The terms category that the rank names correspond in the translations.")]
        public string translationsCategory = "Rank";

        [Tooltip("The terms category that the rank names correspond in the translations if they are achievements.")]
        public string achievementsCategory = "Achievement/Title";

        [TableList, PropertySpace]
        public Rank[] ranks = new Rank[0];

        public static Rank CurrentRank
        {
            get
            {
                if (Instance == null) return null;
                return Instance.ranks[Instance.currentRank];
            }
        }
        public static Rank NextRank
        {
            get
            {
                if (Instance == null) return null;
                if (!HasNextRank) return null;
                return Instance.ranks[Instance.currentRank + 1];
            }
        }
        public static bool HasNextRank
        {
            get
            {
                if (Instance == null) return false;
                return Instance.currentRank < Instance.ranks.Length - 1;
            }
        }
        /// <summary>
        /// Removes every "&amp; " from the rank name and puts the achievement or rank category in
        /// front of it to form the translation term.
        /// </summary>
        public static string NextRankName
        {
            get
            {
                if (Instance == null || !HasNextRank)
                    return null;

                string category = NextRank.isAchievement ? Instance.achievementsCategory : Instance.translationsCategory;
                return LocalizationManager.GetTranslation($"{category}/{NextRank.name.Replace("& ", string.Empty)}");
            }
        }

        private int currentRank = 0;
        private void Start()
        {
            AssignCurrentRank();
        }

        /// <summary>
        /// Picks the last rank whose goal does not exceed the best score, so ranks are expected in
        /// ascending goal order. Goals 0, 100 and 500 with a best score of 300 give index 1.
        /// </summary>
        private int AssignCurrentRank()
        {
            for (int i = 0; i < ranks.Length; ++i)
            {
                if (ranks[i].goal > Player.Instance.data.score.best)
                    break;
                currentRank = i;
            }
            return currentRank;
        }

        /// <summary>
        /// At the last rank, returns the current rank unchanged.
        /// </summary>
        public static Rank RankUp()
        {
            if (!HasNextRank)
            {
                return CurrentRank;
            }

            if (Instance == null) return null;
            return Instance.ranks[++Instance.currentRank];
        }
        #endregion
    }
}

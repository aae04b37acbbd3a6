using System;
using UnityEngine;

namespace DropnUp {

    /// <summary>
    /// A rank achieved by reaching a target score, progress achievement, or similar.
    /// </summary>
    [Serializable]
    public class Rank {

        #region Fields

        /// <summary>
        /// The name of the rank, in english.
        /// </summary>
        [Tooltip("The name of the rank, in english.")]
        public string name;

        /// <summary>
        /// The amount of score points needed to reach in a single game in order to reach this rank.
        /// </summary>
        [Tooltip("The amount of score points needed to reach in a single game in order to reach this rank.")]
        public int goal;

        /// <summary>
        /// Whether this rank also unlocks an in-game achievement (theme) upon completion.
        /// </summary>
        [Tooltip("Whether this rank also unlocks an in-game achievement (theme) upon completion.")]
        public bool isAchievement;

        #endregion

        #region Methods

        /// <summary>
        /// For example, "Name (500)".
        /// </summary>
        public override string ToString() {
            return string.Format("{0} ({1})", name, goal);
        }

        #endregion

    }

}

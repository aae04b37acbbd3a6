using System;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace DropnUp {

    /// <summary>
    /// An object containing all Achievements along with their data.
    /// 
    /// This is a class for serialization purposes, in order to allow ease of access,and to simplify data generation and readability. 
    /// </summary>
    [Serializable]
    public sealed class Achievements {

        #region Constructors

        /// <summary>
        /// Each name must map to its field through GetFieldName, e.g. "Top Scorer" to topScorer, or
        /// Get and Contains will not find it.
        /// </summary>
        public Achievements() {
            warmingUp = new Achievement("Warming Up", 30);
            architect = new Achievement("Architect", 7);
            // The goal is in seconds, and the 1/60 scale shows it as 60 minutes.
            enlightened = new Achievement("Enlightened", 3600, 1f / 60);
            persistent = new Achievement("Persistent", 7);
            topScorer = new Achievement("Top Scorer", 125 * 2);
            timeWizard = new Achievement("Time Wizard", 75 * 2);
            fastFurious = new Achievement("Fast & Furious", 30 * 2);
            // This is integer division, so the goal is 33.
            survivor = new Achievement("Survivor", 100 / 3);
            skyscraperEnthusiast = new Achievement("Skyscraper Enthusiast", 50);
            master = new Achievement("Master", 1000 - 250);
        }

        #endregion

        #region Fields

        public Achievement warmingUp;

        public Achievement architect;

        public Achievement enlightened;

        public Achievement persistent;

        public Achievement topScorer;

        public Achievement timeWizard;

        public Achievement fastFurious;

        public Achievement survivor;

        public Achievement skyscraperEnthusiast;

        public Achievement master;

        #endregion

        #region Methods

        /// <summary>
        /// Gets the achievement corresponding to the specified name. Follows the same formatting rules as <see cref="GetFieldName"/>.
        /// </summary>
        /// <param name="name"> The name of the achievement, with the same format rules as <see cref="GetFieldName"/>. </param>
        public Achievement Get(string name) {
            // Reflection only finds public instance fields whose exact name matches.
            var field = typeof(Achievements).GetField(GetFieldName(name));
            if (field == null) {
                return null;
            }
            return (Achievement)field.GetValue(this);
        }

        /// <summary>
        /// Returns whether this <see cref="Achievements"/> contains an achievement with the specified name. Follows the same formatting rules as <see cref="GetFieldName"/>.
        /// </summary>
        /// <param name="name"> The name of the achievement, with the same format rules as <see cref="GetFieldName"/>. </param>
        public bool Contains(string name) {
            return typeof(Achievements).GetField(GetFieldName(name)) != null;
        }

        /// <summary>
        /// Gets the field's name (with camel case) from the natural language name provided.
        /// </summary>
        /// <param name="achievement">
        /// The name of the achievement in natural language. 
        /// The first character is lowered, and whitespaces and ampersands are removed.
        /// E.g.: "Fast &amp; Furious" becomes "fastFurious".
        /// </param>
        private string GetFieldName(string achievement) {
            // Throws on a null or empty name. Only spaces and ampersands are removed, so other
            // punctuation will not match any field.
            return char.ToLowerInvariant(achievement[0]) + achievement.Substring(1).Replace(" ", string.Empty).Replace("&", string.Empty);
        }

        #endregion

    }

}

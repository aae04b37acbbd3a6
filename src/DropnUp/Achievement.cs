using System;
using UnityEngine;

namespace DropnUp {

    /// <summary>
    /// A gameplay achievement with a progress towards a <see cref="goal"/>.
    /// </summary>
    [Serializable]
    public class Achievement {

        #region Properties

        /// <summary>
        /// The current progress.
        /// 
        /// Will notify when progress is completed to trigger <see cref="EventManager.OnAchievementCompleted"/>.
        /// </summary>
        [field: SerializeField]
        public int progress { get; private set; }

        /// <summary>
        /// The highest progress achieved.
        /// </summary>
        [field: SerializeField]
        public int highest { get; private set; }

        /// <summary>
        /// The current progress left until the <see cref="goal"/> is reached.
        /// </summary>
        public int ProgressLeft {
            get {
                // Clamped at 0 so progress beyond the goal never reports a negative remainder.
                return Mathf.Max(0, goal - progress);
            }
        }

        /// <summary>
        /// The displayed stats in string form.
        /// </summary>
        public string DisplayStats {
            get {
                // Shows the best progress so far, not the current one, so the display never goes
                // backwards; e.g. Enlightened at 1800 with scale 1/60 shows "30/60".
                return string.Format("{0}/{1}", Mathf.Floor(highest * displayScale), Mathf.Floor(goal * displayScale));
            }
        }

        #endregion

        #region Fields

        /// <summary>
        /// The name of the achievement.
        /// </summary>
        public string name;

        /// <summary>
        /// The scale factor to multiply the displayed stats by. Useful for stats that are displayed differently from their representation in the data.
        /// </summary>
        [SerializeField]
        private float displayScale;

        /// <summary>
        /// The goal needed to be achieved in order to complete this achievement.
        /// </summary>
        public int goal;

        /// <summary>
        /// Whether this achievement is completed.
        /// </summary>
        public bool isCompleted;

        /// <summary>
        /// The last time this achievement's progress changed.
        /// </summary>
        public DateTime lastTimeChanged;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new <see cref="Achievement"/>.
        /// </summary>
        /// <param name="name"> The name of the new achievement. </param>
        /// <param name="goal"> The goal to reach. </param>
        /// <param name="displayScale"> The scale factor to multiply the displayed stats by. </param>
        public Achievement(string name, int goal, float displayScale = 1f) {
            this.name = name;
            this.progress = 0;
            this.highest = 0;
            this.goal = goal;
            this.isCompleted = false;
            this.lastTimeChanged = DateTime.Now;
            this.displayScale = displayScale;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Sets the achievement's <see cref="progress"/> to a specific value.
        /// If that value makes the <see cref="progress"/> reach its <see cref="goal"/>, this function will trigger <see cref="Complete"/>, which triggers <see cref="EventManager.OnAchievementCompleted"/>. Otherwise, the progress will be updated but the achievement will not be completed.
        /// </summary>
        /// <param name="value"> The new progress value to base achievement completion from. </param>
        public Achievement SetProgress(int value) {
            // Negative values are clamped to 0, so ChangeProgress can lower progress but never
            // below zero.
            progress = Mathf.Max(value, 0);
            // The highest value only rises, even when progress is later reduced.
            highest = Math.Max(progress, highest);
            lastTimeChanged = DateTime.Now;
            // Completes only once; after that, reaching the goal again raises no event.
            if (!isCompleted && progress >= goal) {
                Complete();
            }
            return this;
        }

        /// <summary>
        /// Changes the achievement's <see cref="progress"/> by a specific value.
        /// If the resulting progress value makes the <see cref="progress"/> reach its <see cref="goal"/>, this function will trigger <see cref="Complete"/>, which triggers <see cref="EventManager.OnAchievementCompleted"/>. Otherwise, the progress will be updated but the achievement will not be completed.
        /// </summary>
        /// <param name="change"> The progress to add to the current progress in order to get a new progress value to base achievement completion from. </param>
        public Achievement ChangeProgress(int change) {
            // The sum can overflow int for very large changes; this is not guarded.
            return SetProgress(progress + change);
        }

        /// <summary>
        /// Completes the <see cref="Achievement"/>.
        /// </summary>
        public void Complete() {
            isCompleted = true;
            // Player listens for this event and adds a piece named after the achievement, so
            // achievement names double as piece names.
            EventManager.Trigger_OnAchievementCompleted(name);
        }

        /// <summary>
        /// Completes the <see cref="Achievement"/> without triggering the event, since this is a sync operation.
        /// </summary>
        public void CompleteFromSync() {
            // Fills progress to the goal so the stored state matches a completed achievement.
            progress = goal;
            highest = goal;
            lastTimeChanged = DateTime.Now;
            isCompleted = true;
            // Unlocks the same piece the completion event would, without sending the event.
            if (!Player.Instance.data.HasPiece(name)) {
                Player.Instance.data.obtainedPieces.Add(name);
            }
        }

        /// <summary>
        /// Returns the name and progress / goal of this achievement.
        /// </summary>
        public override string ToString() {
            return string.Format("Achievement \"{0}\" ({1}/{2})", name, progress, goal);
        }

        #endregion
    }

}

/*
 * Keeps per-session stats in a single Session object, where any later copy destroys itself. While
 * enabled, it listens for game restart and completion events, adds play time, counts games, and
 * tracks the best score and the launcher's speed change; completions with zero duration are
 * ignored.
 */
using Sirenix.OdinInspector;
using UnityEngine;

namespace DropnUp {

    /// <summary>
    /// The current session game data.
    /// </summary>
    public class Session : MonoBehaviour {

        #region Fields - Components

        /// <summary>
        /// A static reference to this <see cref="Session"/> singleton's instance.
        /// Can be accessed from anywhere at any time. E.g.:
        /// Session.Instance.data
        /// </summary>
        public static Session Instance;

        #endregion

        #region Fields - Inspector

        /// <summary>
        /// The game session data.
        /// </summary>
        [FoldoutGroup("Editor"), InfoBox("Runtime testing only", InfoMessageType.Info)]
        public SessionData data;
        #endregion

        #region Methods

        private void Awake() {
            // Recreation protection.
            if (Instance == null) {
                Instance = this;
            } else if (Instance != this) {
                // A second Session destroys its whole GameObject, so only the first instance's
                // data accumulates.
                Destroy(gameObject);
            }
        }

        private void OnEnable() {
            EventManager.Instance.OnGameRestarted += OnGameRestarted;
            EventManager.Instance.OnGameCompleted += OnGameCompleted;
        }

        private void OnDisable() {
            EventManager.Instance.OnGameRestarted -= OnGameRestarted;
            EventManager.Instance.OnGameCompleted -= OnGameCompleted;
        }

        private void OnGameRestarted() {
            // A restart adds the board's in-game time here, while a completed game adds its
            // duration in OnGameCompleted instead.
            Instance.data.inGameTime += Board.instance.InGameTime;
        }

        private void OnGameCompleted(int score, int lineReached, float gameDuration) {
            if (gameDuration.Equals(0f)) {
                return; // Tutorial.
            }
            Instance.data.gamesPlayed++;
            Instance.data.inGameTime += gameDuration;
            Instance.data.bestScore = Mathf.Max(score, Instance.data.bestScore);
            // Stores how much the launcher sped up during this game; for example, a start speed of
            // 2 and a current speed of 3.5 give 1.5.
            Instance.data.previousGameSliderSpeedChange = PieceLauncher.instance.currentSpeed - PieceLauncher.instance.startSpeed;
        }

        public void HasShownTutorial() {
            data.hasShownIntro = true;
        }
        #endregion
    }

}

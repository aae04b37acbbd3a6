using UnityEngine;
using UnityEngine.UI;

namespace DropnUp {

    /// <summary>
    /// Updates a timer for the player to see how long they've been alive.
    /// </summary>
    public class TimerText : MonoBehaviour {

        #region Fields
        
        /// <summary>
        /// The text component on this gameobject instance.
        /// </summary>
        Text text;

        /// <summary>
        /// The time elapsed within the game.
        /// </summary>
        float timeElapsed;

        #endregion

        #region Unity Stuff

        private void Start () {
            text = GetComponent<Text>();
        }
	
        private void Update () {
            // Uses scaled time, so the timer stops while timeScale is 0.
            timeElapsed += Time.deltaTime;
            UpdateUI();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Updates the numbers on the UI.
        /// </summary>
        public void UpdateUI() {
            // Minutes are not capped, e.g. 3725 seconds shows "62:05".
            text.text = string.Format("{0}:{1:00}", (int)timeElapsed / 60, (int)timeElapsed % 60);
        }

        #endregion
    }

}

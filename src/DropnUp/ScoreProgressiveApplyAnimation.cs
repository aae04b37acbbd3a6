using System.Collections.Generic;
using UnityEngine;
using MEC;
using Fennevo.Audio;
using Sirenix.OdinInspector;

namespace DropnUp
{
    /// <summary>
    /// Counts the score up on a text with a rising-pitch loop sound, getting faster as it goes.
    /// </summary>
    public class ScoreProgressiveApplyAnimation : MonoBehaviour
    {
        [MinValue(0), Tooltip("The interval of seconds of the first score unit update.")]
        public float startInterval = 0.05f;     // The first update interval
        [MinValue(0), Tooltip("The minimum interval of seconds for each score unit update.")]
        public float minInterval = 0.03333f;    // The minimum interval
        [MinValue(0), Tooltip("The speed increase factor on each score unit update.")]
        public float speedIncreaseFactor = 1.05f;       // The speed rate increase value
        [MinValue(1)]
        public int scoreUnitsPerStep = 50;      // The score units to skip on each update
 
        [LabelText("UI"), Required]
        public UnityEngine.UI.Text ui;          // The UI

        [Tooltip("The sound to play at each score unit update.")]
        public Sound updateSound;       // SFX to play on each score unit update
        [Tooltip("The sound to play when the progressive animation ends.")]
        public Sound endSound;          // SFX to play on animation end
        [LabelText("    Max Pitch"), Range(0.1f, 3f)] 
        public float maxPitch = 3;              // The max pitch for the update sound source

        // Shows the score progressively
        public void StartAnimation(int score, global::System.Action onAnimationEnd)
        {
            Timing.RunCoroutine(_ProgressivelyShowScore(score, onAnimationEnd));
        }

        // The progressive animation handler
        private IEnumerator<float> _ProgressivelyShowScore(int score, global::System.Action onAnimationEnd)
        {
            int current = 0;
            float currentInterval = startInterval;
            // The first interval shrinks by start − start/factor; for example, 0.05 − 0.05/1.05 ≈
            // 0.00238 s.
            float intervalChange = (currentInterval - (currentInterval / speedIncreaseFactor));
            AudioSource updateSoundSource = SFX.Play(updateSound, -1);
            while (current < score)
            {
                // If the loop sound source is gone, the count stops early but the callback still
                // runs.
                if (updateSoundSource == null)
                {
                    onAnimationEnd();
                    yield break;
                }
                
                // Break cycle if UI got destroyed
                if (ui == null)
                    break;

                // Set score
                int step = 1 + Mathf.FloorToInt(current / scoreUnitsPerStep);
                current = Mathf.Min(current + step, score);
                ui.text = string.Format("{0}", current);

                // Increase sound pitch
                if (maxPitch >= updateSoundSource.pitch)
                    updateSoundSource.pitch = Mathf.Min(maxPitch, updateSoundSource.pitch * Mathf.Pow(speedIncreaseFactor, step));

                // Play update sound if not played yet
                if (!updateSoundSource.isPlaying)
                    updateSoundSource.Play();

                yield return Timing.WaitForSeconds(currentInterval);
                if (minInterval < currentInterval)
                {
                    // The decrease compounds with every step, so the interval drops faster and
                    // faster until it reaches minInterval.
                    intervalChange *= Mathf.Pow(speedIncreaseFactor, step);
                    currentInterval = Mathf.Max(minInterval, currentInterval - intervalChange);
                }
            }

            SFX.Play(endSound, 0);
            // This runs after the loop ends or a destroyed UI breaks it. A zero or negative score
            // skips the loop and goes straight here.
            Destroy(updateSoundSource);
            onAnimationEnd();
        }
    }
}

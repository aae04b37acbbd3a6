/*
 * Flashes the sky by pushing the DynamicGradient colours' saturation and brightness to scaled
 * values and easing them back to their starting values over duration seconds, optionally with a
 * sound. With playPeriodically set, enabling the component starts a chain of randomly delayed
 * calls that each try a flash and schedule the next. A background change or disabling the
 * component kills the running flash through StopCurrent. The isPlaying flag keeps one flash at a
 * time.
 */
using MEC;
using Fennevo.Audio;

using UnityEngine;
using Sirenix.OdinInspector;

namespace DropnUp
{
    public class BackgroundFlash : MonoBehaviour
    {
        #region BackgroundFlash Implementation

        // COROUTINE & ACTUAL PLAYER

        [Tooltip("Whether the flashes should play automatically in a period of time or just when explicitely called")]
        public bool            playPeriodically;

        private CoroutineHandle coroutineHandle;
        /// <summary>
        /// Set when a flash starts and cleared by the completion callback or by StopCurrent; while
        /// it is set, Play returns at once.
        /// </summary>
        private bool            isPlaying;

        private void OnEnable ()
        {
            // A background change kills the running flash, which would otherwise keep writing the
            // old background's captured colours every frame until it ended.
            Theme.instance.OnBackgroundChanged += StopCurrent;

            ScheduleNext();
        }

        private void OnDisable ()
        {
            Theme.instance.OnBackgroundChanged -= StopCurrent;

            StopCurrent();
        }

        /// <summary>
        /// The guards run in order: an ongoing flash, the rain condition, then the bloom check. The
        /// sound comes before the bloom check, so with bloom on and enableWithBloom off the sound
        /// still plays but the sky does not flash.
        /// </summary>
        public void Play ()
        {
            if (isPlaying)              return;
            if (onlyWhenRaining && !Rain.Instance.IsPlaying)
                                        return;

            if (SFX.Enabled && audioSource != null)
            {
                audioSource.Play();
            }

            if (!enableWithBloom && CameraManager.Instance.bloom.enabled)
            {
                return;
            }


            isPlaying = true;

            // The colours at flash start are the baseline. Every frame rewrites both colours from
            // these captured values, so other changes to the gradient during a flash are replaced,
            // and the end restores them exactly.
            Color.RGBToHSV(DynamicGradient.Instance.topColor,    out float topH,    out float topS,    out float topB);
            Color.RGBToHSV(DynamicGradient.Instance.bottomColor, out float bottomH, out float bottomS, out float bottomB);

            float progress = 0f;

            // A period of zero runs the first action every Update frame until duration seconds
            // have passed, then the second action runs once.
            coroutineHandle = Timing.CallPeriodically(duration, 0f,
                ()=> // Action calls
                {
                    // Unity's overloaded check is false once this component is destroyed, so the
                    // frame action stops touching the gradient.
                    if (!this) return;

                    // Example: duration 1.5 at 60 frames per second adds about 0.011 per frame.
                    // Mathf.Lerp clamps its factor, so any overshoot past 1 just holds the base
                    // colour.
                    progress += Timing.DeltaTime / duration;

                    // Brightness eases from topB times brightnessFactor back to topB. With topB
                    // 0.85 and factor 2 the flash starts at 1.7, which HSVToRGB turns into colour
                    // components above 1.
                    DynamicGradient.Instance.topColor = Color.HSVToRGB(
                        topH,
                        Mathf.Lerp(topS * saturationFactor, topS, progress),
                        Mathf.Lerp(topB * brightnessFactor, topB, progress)
                    );

                    DynamicGradient.Instance.bottomColor = Color.HSVToRGB(
                        bottomH,
                        Mathf.Lerp(bottomS * saturationFactor, bottomS, progress),
                        Mathf.Lerp(bottomB * brightnessFactor, bottomB, progress)
                    );

                    DynamicGradient.Instance.Apply();
                },
                Segment.Update,
                ()=> { // Action callbacks
                    DynamicGradient.Instance.topColor = Color.HSVToRGB(
                        topH,
                        topS,
                        topB
                    );

                    DynamicGradient.Instance.bottomColor = Color.HSVToRGB(
                        bottomH,
                        bottomS,
                        bottomB
                    );

                    DynamicGradient.Instance.Apply();
                    isPlaying = false;
                }
            );

        }

        public void StopCurrent ()
        {
            // Killing the coroutine skips the completion callback, so colours are not restored;
            // isPlaying is cleared here so later Play calls still flash.
            Timing.KillCoroutines(coroutineHandle);
            isPlaying = false;
        }

        private void ScheduleNext ()
        {
            // Without playPeriodically no chain starts, and flashes happen only through explicit
            // Play calls.
            if (!playPeriodically)
                return;

            // The delay is drawn anew for each flash, between interval.x and interval.y seconds,
            // for example 3 to 20 with the defaults.
            Timing.CallDelayed(
                UnityEngine.Random.Range(interval.x, interval.y),
                ()=> {
                    // Once the component is disabled, the pending call neither flashes nor
                    // reschedules, which ends the chain; OnEnable starts a new one.
                    if (!enabled) return;

                    Play();
                    ScheduleNext();
                },
                gameObject
            );
        }

        #endregion

        #region Checkout Additional Features Below! #####################


        // ADDITIONAL FEATURES

        [Tooltip("Whether the flashes should only play when raining")]
        [FoldoutGroup ("Conditionals")]
        public bool                    onlyWhenRaining;

        [Tooltip("Whether the flashes should play when bloom is active")]
        [FoldoutGroup ("Conditionals")]
        public bool                    enableWithBloom                        = true;


        /// <summary>
        /// Multiplier applied to the captured brightness at the start of a flash; 1 leaves
        /// brightness unchanged.
        /// </summary>
        [Tooltip("The ratio relative to the background's brightness")]
        [Range (0f, 3f)]
        public float                    brightnessFactor        = 2f;
        /// <summary>
        /// Multiplier applied to the captured saturation at flash start; values below 1, like the
        /// default .67, make the flash start paler.
        /// </summary>
        [Tooltip("The ratio relative to the background's saturation")]
        [Range (0f, 3f)]
        public float                    saturationFactor        = .67f;


        [Tooltip("The duration of the flash")]
        [Range (.1f, 3f)]
        public float                    duration                = 1.5f;
        [Tooltip("The number of seconds between each flash")]
        [MinMaxSlider (1, 30, true)]
        [ShowIf ("playPeriodically")]
        public Vector2                    interval                = new Vector2(3f, 20f);

        [Tooltip("The audio source to play on each flash")]
        [FoldoutGroup ("References")]
        [SuffixLabel ("Optional")]
        public AudioSource                audioSource;
        #endregion
    }
}

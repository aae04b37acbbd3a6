/*
 * Extends SkyParticles with a static Instance and reactions to game events. Pausing lowers the
 * rain volume to standbyVolume, resuming restores the volume and clip read in Awake, and starting
 * or restarting a game stops the rain. Completing a game stops the rain, its sound and the
 * lightning. Play keeps the lightning component off until half the transition has passed, then
 * turns it on only if rain is still playing.
 */
using MEC;
using UnityEngine;
using UnityEngine.Audio;
using Sirenix.OdinInspector;

namespace DropnUp
{
    // Controls the rain, its sound and the lightning strikes.
    public class Rain : SkyParticles
    {
        public static Rain            Instance;

        [FoldoutGroup ("References")]
        [Required]
        public BackgroundFlash        lightningStrikes;

        [Tooltip("The volume when the game is not running (pause, game over, ...)")]
        [Range (0, 2f)]
        public float                     standbyVolume                    = 0.25f;

        private AudioClip             originalClip;
        private float                 originalVolume;


        private void Awake ()
        {
            // Each Awake overwrites Instance. The volume and clip are read here, before any pause
            // changes them, so that resuming has values to restore.
            Instance = this;
            originalVolume = audioSource.volume;
            originalClip = audioSource.clip;
        }

        private void OnEnable()
        {
            // Handlers are subscribed only while enabled, matching the removals in OnDisable.
            EventManager.Instance.OnGameStarted += OnGameStarted;
            EventManager.Instance.OnGameRestarted += OnGameRestarted;
            EventManager.Instance.OnGameResumed += OnGameResumed;
            EventManager.Instance.OnGamePaused += OnGamePaused;
            EventManager.Instance.OnGameCompleted += OnGameCompleted;
        }
        private void OnDisable()
        {
            EventManager.Instance.OnGameStarted -= OnGameStarted;
            EventManager.Instance.OnGameRestarted -= OnGameRestarted;
            EventManager.Instance.OnGameResumed -= OnGameResumed;
            EventManager.Instance.OnGamePaused -= OnGamePaused;
            EventManager.Instance.OnGameCompleted -= OnGameCompleted;
        }

        private void OnGameStarted()
        {
            Stop();
        }

        private void OnGameRestarted()
        {
            StopImmediate();
        }

        private void OnGameResumed()
        {
            audioSource.volume = originalVolume;
            audioSource.clip = originalClip;
        }
        private void OnGamePaused()
        {
            audioSource.volume = standbyVolume;
        }

        private void OnGameCompleted(int score, int lineReached, float gameDuration)
        {
            // Completing a game with no rain does nothing, which leaves the lightning component as
            // it is.
            if (!IsPlaying)
                return;
            Stop();
            audioSource.Stop();
            // Disabling the BackgroundFlash runs its OnDisable, which kills any running flash, and
            // its pending periodic call then returns without flashing.
            lightningStrikes.enabled = false;
        }

        public void Play (bool withSound = true)
        {
            // Only a start from stopped rain touches the lightning. It is turned off, then after
            // half the transition it takes the value of IsPlaying at that moment, so rain stopped
            // within that wait leaves lightning off. For example, a transitionDuration of 2 checks
            // after 1 second.
            if (!IsPlaying)
            {
                lightningStrikes.enabled   = false;
                Timing.CallDelayed(
                    transitionDuration / 2,
                    ()=>lightningStrikes.enabled = IsPlaying
                );
            }

            // IsPlaying was read above, before base.Play runs, which is what tells a fresh start
            // from a repeat call.
            base.Play(withSound);
        }
    }
}

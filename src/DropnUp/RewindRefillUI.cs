/*
 * Runs the rewarded-ad prompt that refills the rewind power-up. Enabling the object pauses the
 * board, lowers the music, optionally blurs the view and shows the prompt; disabling it undoes
 * these and resumes the game. The ad callbacks only set flags, which Update reads on its next
 * frame. After a grant, Update runs a timeline in real time that animates the power-up, plays
 * particles, refills it and toggles spotlights. It then closes and grants one extra rewind, and
 * Close shows the banner ad 2.5 seconds later.
 */
using Fennevo;
using Fennevo.Audio;
using Sirenix.OdinInspector;
using System;
using UnityEngine;

namespace DropnUp
{
    public class RewindRefillUI : MonoBehaviour
    {
        #region Instance
        public static RewindRefillUI Instance { get; private set; }

        private void Awake()
        {
            // Each Awake replaces the static reference with the newest instance.
            Instance = this;
        }
        #endregion

        #region UI Settings
        [FoldoutGroup("Prompt")]
        [LabelText("Game Object"), Required]
        [Tooltip("The rewind refill prompt game object.")]
        public GameObject prompt;

        [FoldoutGroup("Prompt")]
        [Tooltip("Whether should apply blur to the background while the prompt is active.")]
        public bool blurBackground = true;

        [FoldoutGroup("Refill Animation")]
        [LabelText("Power-up Animator"), Required]
        [Tooltip("The animator to set on the power-up while playing the refill animation.")]
        public RuntimeAnimatorController powerupRefillAnimator;

        [FoldoutGroup("Refill Animation")]
        [LabelText("Particles"), Required]
        public ParticleSystem refillParticles;

        [FoldoutGroup("Refill Animation")]
        [LabelText("SFX")]
        public Sound refillSFX;

        [FoldoutGroup("Refill Animation")]
        [LabelText("Start Delay"), Range(0, 5)]
        public float refillParticlesStartDelay = 2;

        [FoldoutGroup("Refill Animation")]
        [LabelText("Duration"), Range(1, 10)]
        public float refillAnimationDuration = 4;

        [FoldoutGroup("Refill Animation")]
        [Range(0, 5)]
        public float spotlightsDuration = 1.75f;

        [Range(0, 3)]
        [Tooltip("The volume change to apply to the music while showing the UI.")]
        public float musicVolumeFactor = 0.33f;
        #endregion

        #region Logic
        public bool HasRequestedReward { get; private set; }

        /// <summary>
        /// These flags are set from the ad callbacks, and Update turns them into the cancel path or
        /// the grant path.
        /// </summary>
        private bool grantReward;
        private bool rewardGranted;
        private bool rewardCancelled;
        /// <summary>
        /// Seconds of real time since the grant was detected. It starts at -0.25, so the timeline's
        /// zero point fires a quarter second later.
        /// </summary>
        private float timeSinceRewardGrant;
        private float lastFrameTime;

        private void OnEnable()
        {
            Board.instance.Pause();

            RewindPowerup.Instance.canvasGroup.alpha = 0;

            Music.Instance.VolumeFactor = musicVolumeFactor;

            if (blurBackground)
                CameraManager.Instance.SetBlur(true, false);

            prompt.SetActive(true);
        }

        private void Update()
        {
            if (rewardCancelled)
            {
                rewardCancelled = false;
                DropnUpAnalytics.OnRewindRefillRewardViewed(granted: false);
                Close();
            }
            else if (rewardGranted)
            {
                // realtimeSinceStartup keeps the timeline running while the board is paused and
                // whatever the time scale is.
                var deltaTime = Time.realtimeSinceStartup - lastFrameTime;
                timeSinceRewardGrant += deltaTime;

                // True only on the frame whose interval crosses the given time, so each step fires
                // once. With 0.016-second frames, Reached(2) holds only on the frame that moves
                // the timer from below 2 to 2 or beyond.
                Func<float, bool> Reached = (time) => timeSinceRewardGrant >= time && timeSinceRewardGrant - deltaTime < time;
                if (Reached(0))
                {
                    ++Player.Instance.data.rewardedRewindRefillsReceived;
                    StartRefillAnimation();
                }
                if (Reached(refillParticlesStartDelay))
                {
                    refillParticles.Play();
                    RewindPowerup.Instance.Refill();
                    RewindPowerup.Instance.ShowSpotlights();
                }
                if (Reached(refillParticlesStartDelay + spotlightsDuration))
                {
                    RewindPowerup.Instance.HideSpotlights();
                }
                // With the defaults, particles and the refill come at 2 seconds, the spotlights
                // turn off at 3.75 seconds and the prompt closes at 4 seconds.
                if (Reached(refillAnimationDuration))
                {
                    OnRefillAnimationEnd();
                    rewardGranted = false;
                    HasRequestedReward = false;
                }
            }
            else if (grantReward)
            {
                DropnUpAnalytics.OnRewindRefillRewardViewed(granted: true);
                grantReward = false;
                rewardGranted = true;
                timeSinceRewardGrant = -0.25f;
            }

            // Recorded every frame, even when idle, so the first grant frame measures only one
            // frame's delta.
            lastFrameTime = Time.realtimeSinceStartup;
        }

        private void OnDisable()
        {
            RewindPowerup.Instance.animator.runtimeAnimatorController = RewindPowerup.Instance.defaultAnimatorController;

            CameraManager.Instance.SetBlur(false, true);

            Music.Instance.VolumeFactor = 1;

            Board.instance.Resume();

            EventManager.Trigger_OnGameResumed();
        }
        #endregion

        #region Exposed Methods
        public void Show()
        {
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            prompt.SetActive(false);
        }

        public void Close()
        {
            gameObject.SetActive(false);
            HasRequestedReward = false;
            grantReward = false;
            rewardGranted = false;
            MEC.Timing.CallDelayed(2.5f, () => AdsManager.Instance.ShowBanner());
        }

        public void OnRefillRequested()
        {
            // Repeat requests are ignored until the flow closes or finishes.
            if (HasRequestedReward)
                return;
            HasRequestedReward = true;

            Hide();

            AdsManager.Instance.ShowRewardedAd(
                () => Instance.grantReward = true, 
                () => Instance.rewardCancelled = true);
        }

        private void StartRefillAnimation()
        {
            RewindPowerup.Instance.canvasGroup.alpha = 1;

            SFX.Play(refillSFX);

            RewindPowerup.Instance.animator.runtimeAnimatorController = powerupRefillAnimator;
        }

        private void OnRefillAnimationEnd()
        {
            Close();
            RewindPowerup.Instance.Rewinds++;
            RewindPowerup.Instance.Activate();
        }
        #endregion
    }
}

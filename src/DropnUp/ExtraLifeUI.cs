/*
 * Drives the extra-life screen around ExtraLifePromptUI. ShowPrompt ends the game at once if no
 * rewarded ad is available. Otherwise it hides the rotator and rewind powerup and activates this
 * object and the prompt. GrantFreeExtraLife skips the prompt and goes straight to the reward.
 * OnExtraLifeRewarded plays an optional sky flash and a success message. After
 * successMessageDuration it hides everything, restores the gameplay UI and triggers the extra-life
 * event. While this object is active, the music is ducked and, if blur is set, the camera is
 * blurred.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Sirenix.OdinInspector;
using I2.Loc;
using MEC;
using Fennevo;
using Fennevo.Audio;

namespace DropnUp
{
    public class ExtraLifeUI : MonoBehaviour
    {
        /// <summary>
        /// Assigned in Awake. The static entry points return silently while it is null.
        /// </summary>
        public static ExtraLifeUI Instance;

        #region Designer Variables
        [FoldoutGroup("VFX")]
        [Range(0f, 3f)]
        public float skyBrightFactor = 1.5f;
        [FoldoutGroup("VFX")]
        [Range(0f, 3f)]
        public float skyBrightDuration;

        [FoldoutGroup("References")]
        [Required]
        public ExtraLifePromptUI prompt;
        [FoldoutGroup("References"), Required]
        public GameObject successMessage;
        [FoldoutGroup("References"), Required]
        public Text successMessageTitle;
        [FoldoutGroup("References"), Required]
        public GameObject brightOverlay;

        public bool blur = true;

        [FoldoutGroup("SFX")]
        [Range(0f, 3f), Tooltip("The volume change to apply to the music while showing the UI")]
        public float musicVolumeFactor = 0.5f;
        [FoldoutGroup("SFX"), Range(1f, 5f)]
        public float successMessageDuration = 2f;
        #endregion

        #region Private Variables
        [HideInInspector]
        public bool hasRequestedReward;
        [HideInInspector]
        public bool grantReward;
        #endregion

        void Awake()
        {
            Instance = this;
            // The screen starts hidden until ShowPrompt or GrantFreeExtraLife activates it.
            gameObject.SetActive(false);
        }

        void OnEnable()
        {
            Music.Instance.VolumeFactor = musicVolumeFactor;

            if (blur)
                CameraManager.Instance.SetBlur(true, transition: true);
        }

        void OnDisable()
        {
            Music.Instance.VolumeFactor = 1;

            if (blur)
                CameraManager.Instance.SetBlur(false, transition: true);
        }

        public void OnExtraLifeRewarded(string title = null)
        {
            if (skyBrightDuration > 0)
            {
                brightOverlay.SetActive(true);
                InAnimator.Instance.FadeInOut(
                    brightOverlay,
                    skyBrightDuration,
                    onTransitionEnd: () => {
                        brightOverlay.SetActive(false);
                    }
                );

                // The intensity lerps from the brightened value back to the start, so the sky
                // jumps bright and then fades. With factor 1.5 and a start of 1, it begins at 1.5
                // and is 1.25 halfway through.
                var elapsed = 0f;
                var startIntensity = DynamicGradient.Instance.intensity;
                var targetIntensity = startIntensity * skyBrightFactor;
                Timing.CallContinuously(
                    skyBrightDuration,
                    () => {
                        DynamicGradient.SetIntensity(
                            Mathf.Lerp(
                                targetIntensity,
                                startIntensity,
                                elapsed / skyBrightDuration
                            )
                        );
                        // elapsed advances after each call, so the first frame uses t = 0.
                        elapsed += Timing.DeltaTime;
                    },
                    onDone: () => {
                        // Sets the exact start value so no partial brightening is left behind.
                        DynamicGradient.SetIntensity(startIntensity);
                    }
                );
            }

            prompt.gameObject.SetActive(false);
            SFX.OnExtraLifeReceived();
            successMessage.SetActive(true);
            // A null title falls back to the localized "Received" text. The free-life path passes
            // "Keep Going".
            successMessageTitle.text = title ?? ScriptLocalization.Title_Extra_Life.Received;
            // This runs for both rewarded and free lives, so this counter grows on each path.
            Player.Instance.data.rewardedExtraLivesReceived++;

            // After the delay it hides the message and this screen, shows the rotator and rewind
            // powerup again, and fires the extra-life event.
            Timing.CallDelayed(successMessageDuration, () => {
                successMessage.SetActive(false);
                gameObject.SetActive(false);
                PieceRotator.Show(true);
                RewindPowerup.Show();
                EventManager.Trigger_OnExtraLife();
            });
        }

        public void GoToGameOver()
        {
            Board.instance.EndGame(true);
            gameObject.SetActive(false);
        }

        public static void ShowPrompt()
        {
            if (Instance == null)
                return;

            // Without a rewarded ad nothing is counted and the game ends immediately.
            if (!AdsManager.Instance.HasRewardedAd)
            {
                Instance.GoToGameOver();
                return;
            }

            Player.Instance.data.rewardedStats.viewed++;
            PieceRotator.Instance.Hide();
            RewindPowerup.Instance.Hide();
            Instance.gameObject.SetActive(true);
            // Activating the prompt runs its OnEnable, which starts the countdown and its sound.
            Instance.prompt.gameObject.SetActive(true);
        }

        public static void GrantFreeExtraLife()
        {
            if (Instance == null)
                return;

            // Counted before the shared reward path, which also increments the rewarded counter.
            Player.Instance.data.freeExtraLivesReceived++;
            DropnUpAnalytics.OnFreeExtraLifeReceived();

            Instance.gameObject.SetActive(true);
            Instance.OnExtraLifeRewarded(ScriptLocalization.Message.Keep_Going);
        }
    }
}

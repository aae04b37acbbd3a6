/*
 * Runs a timed prompt that offers an extra life in exchange for a rewarded ad. OnEnable picks the
 * duration from whether the score has reached the best score, and shows an "almost there" message
 * when the score is within 8% of a milestone. Update counts down in real time and calls
 * ExtraLifeUI.GoToGameOver once the time runs out. OnExtraLifeRequested starts the ad, but the ad
 * callbacks only set grantReward or rewardCancelled. Update acts on those flags on a later frame,
 * either ending the game or granting the life and deactivating this prompt.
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
    public class ExtraLifePromptUI : MonoBehaviour
    {
        /// <summary>
        /// Assigned in Awake. The ad callbacks reach the reward flags through it.
        /// </summary>
        public static ExtraLifePromptUI Instance { get; private set; }

        #region Designer Variables
        [FoldoutGroup("Duration")]
        [Range(1f, 10f), LabelText("Normal")]
        public float normalDuration = 4f;
        [FoldoutGroup("Duration")]
        [Range(1f, 10f), LabelText("Highscore")]
        public float highscoreDuration = 6f;
        /// <summary>
        /// When true, the child Animators run only on a highscore prompt. When false, they always
        /// run.
        /// </summary>
        public bool onlyAnimateIfHighscore = false;

        [FoldoutGroup("SFX")]
        [LabelText("Countdown")]
        public Sound countdownSound;

        [FoldoutGroup("References")]
        [Required]
        public CanvasGroup canvas;
        [FoldoutGroup("References"), LabelText("Title (Passive)"), Required]
        public GameObject passiveTitle;
        [FoldoutGroup("References"), LabelText("Title (Expressive)"), Required]
        public GameObject expressiveTitle;
        [FoldoutGroup("References"), Required]
        public Text almostThereText, pointsLeftText, timer;
        [FoldoutGroup("References"), Required]
        public GameObject fastForwardButton;
        #endregion

        /// <summary>
        /// OnEnable activates exactly one of the two titles, so this returns the expressive title
        /// only for a highscore prompt.
        /// </summary>
        public GameObject CurrentTitle => expressiveTitle.activeInHierarchy ? expressiveTitle : passiveTitle;

        #region Private Variables
        float titleWidth;
        /// <summary>
        /// Seconds of real time counted since OnEnable. It grows by the realtimeSinceStartup
        /// difference to lastFrameTime, so Time.timeScale does not slow the countdown.
        /// </summary>
        float timeElapsed;
        float lastFrameTime;
        [HideInInspector]
        public float duration;

        /// <summary>
        /// Set once an ad is requested. It blocks further requests and freezes the countdown.
        /// OnEnable resets it.
        /// </summary>
        bool hasRequestedReward;

        /// <summary>
        /// Both flags are written by the ad callbacks. Update clears each one as it acts on it.
        /// </summary>
        bool grantReward;
        bool rewardCancelled;

        AudioSource countdownSource;
        #endregion

        void Awake()
        {
            Instance = this;
        }

        void OnEnable()
        {
            var score = Board.instance.Score;
            var highscore = Player.Instance.data.score.best;
            // A tie counts as a highscore: score 500 against best 500 uses highscoreDuration.
            var isHighscore = score >= highscore;

            duration = isHighscore ? highscoreDuration : normalDuration;

            expressiveTitle.SetActive(isHighscore);
            passiveTitle.SetActive(!isHighscore);

            // Show "almost there" message for milestones.
            bool almostHighscore = !isHighscore && (float)score / highscore > 0.92f;

            // Needs a next rank, a score still below its goal, and a ratio strictly above 0.92.
            // With goal 1000, a score of 930 qualifies and a score of 920 does not.
            bool almostRank = RanksManager.NextRank != null
                && score < RanksManager.NextRank.goal
                && ((float)score / RanksManager.NextRank.goal) > 0.92f;

            if (almostHighscore || almostRank)
            {
                almostThereText.gameObject.SetActive(true);
                // When both milestones are near, the highscore wins and its localized title fills
                // the "milestone" parameter.
                pointsLeftText.GetComponent<LocalizationParamsManager>().SetParameterValue(
                    "milestone",
                    almostHighscore ? ScriptLocalization.Title.New_Highscore : RanksManager.NextRankName,
                    true
                );
                pointsLeftText.gameObject.SetActive(true);
                // Example: best 500 and score 470 gives 31 points left. Rank goal 1000 and score
                // 930 gives 70.
                pointsLeftText.GetComponent<LocalizationParamsManager>().SetParameterValue(
                    "points_left",
                    almostHighscore ? $"{highscore - score + 1}" : $"{RanksManager.NextRank.goal - score}",
                    true
                );
                // The fast-forward button is offered only when no milestone message is shown.
                fastForwardButton.SetActive(false);
            }
            else
            {
                almostThereText.gameObject.SetActive(false);
                pointsLeftText.gameObject.SetActive(false);
                fastForwardButton.SetActive(true);
            }

            foreach (var anim in GetComponentsInChildren<Animator>())
            {
                anim.enabled = isHighscore || !onlyAnimateIfHighscore;
            }

            timeElapsed = 0f;
            // Resets the frame sample so the first delta does not include the time the prompt was
            // inactive.
            lastFrameTime = Time.realtimeSinceStartup;
            hasRequestedReward = false;

            // The timer is made as wide as the visible title.
            titleWidth = CurrentTitle.GetComponent<RectTransform>().rect.width;
            SetTimerWidth(titleWidth);
            // The returned source is kept so StopCountdownSound can stop this sound early.
            countdownSource = SFX.Play(countdownSound, duration);

            canvas.alpha = 1f;
        }

        void Update()
        {
            // A cancellation is handled before a grant if both flags are set.
            if (rewardCancelled)
            {
                rewardCancelled = false;
                DropnUpAnalytics.OnExtraLifeRewardViewed(false);
                ExtraLifeUI.Instance.GoToGameOver();
            }
            else if (grantReward)
            {
                // Prolong for emphasis.
                System.ScheduleAction(0.25f, () => {
                    // Runs 0.25 s later. The banner follows at 2.5 s.
                    ExtraLifeUI.Instance.OnExtraLifeRewarded();
                });

                DropnUpAnalytics.OnExtraLifeRewardViewed(true);

                grantReward = false;
                Timing.CallDelayed(2.5f, () => {
                    AdsManager.Instance.ShowBanner();
                });
                // Deactivating runs OnDisable, which stops the countdown sound.
                gameObject.SetActive(false);
            }
            else if (!hasRequestedReward)
            {
                timeElapsed += Time.realtimeSinceStartup - lastFrameTime;
                // The cast truncates toward zero. Duration 4 with 0.3 s elapsed shows "3", and 4.5
                // s elapsed shows "0".
                timer.text = $"{(int)(duration - timeElapsed)}";

                if (timeElapsed > duration)
                {
                    ExtraLifeUI.Instance.GoToGameOver();
                }
            }
            // Resampled on every branch, so the next delta covers only one frame.
            lastFrameTime = Time.realtimeSinceStartup;
        }

        void OnDisable()
        {
            StopCountdownSound();
        }

        public void OnExtraLifeRequested()
        {
            if (hasRequestedReward) return;

            hasRequestedReward = true;

            InAnimator.Instance.FadeOut(canvas, 1f);
            StopCountdownSound();
            // The callbacks only set flags through Instance. The actual work runs in this
            // component's next Update.
            AdsManager.Instance.ShowRewardedAd(
                onSuccess: () => { Instance.grantReward = true; },
                onFail: () => { Instance.rewardCancelled = true; }
            );
        }

        public void FastForward()
        {
            // Adds one second to the elapsed time. The timer drops a whole second and can pass
            // duration sooner.
            timeElapsed++;
        }

        public void StopCountdownSound()
        {
            // Stops the source only while it is still playing the countdown clip, and leaves it
            // alone otherwise.
            if (countdownSource != null && countdownSource.isPlaying && countdownSource.clip.Equals(countdownSound.clip))
            {
                countdownSource.Stop();
            }
        }

        void SetTimerWidth(float width)
        {
            // sizeDelta is a struct copy, so the change is written back to the property
            // afterwards.
            var rect = timer.rectTransform.sizeDelta;
            rect.x = width;
            timer.rectTransform.sizeDelta = rect;
        }
    }
}

/*
 * Drives the in-game score display, switching between a plain score text and a ranks panel with a
 * progress bar toward the next rank's goal. Each score change is replayed by a coroutine in
 * block-sized steps. Every step goes through UpdateUI, which fills the bar and toggles the
 * spotlights. When the goal is reached, UpdateUI plays a timed rank-up that advances RanksManager
 * only at its end. startScore moves to each reached goal, so the bar restarts from zero after
 * every rank-up.
 */
using System;
using System.Collections.Generic;
using Fennevo;
using Fennevo.Audio;
using UnityEngine;
using UnityEngine.UI;
using Sirenix.OdinInspector;
using MEC;

namespace DropnUp
{
    public sealed class RanksUI : MonoBehaviour
    {
        #region Logic
        [Required]
        public GameObject spotlights;

        [FoldoutGroup("References")]
        [Required]
        [Tooltip("The score text to show when the ranks UI are NOT displaying.")]
        public Text simpleScoreUI;

        [Required]
        [FoldoutGroup("References")]
        public CanvasGroup ranksUI;

        [Required]
        [FoldoutGroup("References")]
        public Text progress;

        [Required]
        [FoldoutGroup("References")]
        public Text nextRankGoal;

        [Required]
        [FoldoutGroup("References")]
        public Text nextRankName;


        /// <summary>
        /// The text that currently shows the score. UpdateUI and the score coroutine write into it,
        /// so the target follows whichever panel is visible.
        /// </summary>
        public Text ScoreComponent => IsShowingRanksUI ? progress : simpleScoreUI;
        public bool IsShowingRanksUI => ranksUI != null && ranksUI.gameObject.activeInHierarchy;
        public bool IsShowingSimpleScoreUI => simpleScoreUI != null && simpleScoreUI.gameObject.activeInHierarchy;

        /// <summary>
        /// Score at which the current bar segment starts. It is 0 at game start and then the goal
        /// of each rank reached, so progress is (score - startScore) / (goal - startScore).
        /// </summary>
        private int startScore;
        /// <summary>
        /// True for the whole rank-up sequence; while it is true, UpdateUI returns at once and new
        /// scores are not drawn.
        /// </summary>
        private bool isRankingUp;

        [FoldoutGroup("Progress Bar")]
        [LabelText("Progress Bar"), Required]
        public Image progressBar;

        [FoldoutGroup("Progress Bar")]
        [LabelText("Tip"), Required]
        public Image progressBarTip;

        [FoldoutGroup("Progress Bar")]
        [LabelText("    Start Position"), SuffixLabel("Local", false)]
        [Tooltip("The position of the progress bar tip when the progress is 0%.")]
        public Vector3 progressBarTipStartPos;

        [FoldoutGroup("Progress Bar")]
        [LabelText("    End Position"), SuffixLabel("Local", false)]
        [Tooltip("The position of the progress bar tip when the progress is 100%.")]
        public Vector3 progressBarTipEndPos;

        [LabelText("    Min Progress"), Range(0, 1)]
        [Tooltip("The minimum progress [0..1] to show the spotlights.")]
        public float spotlightsMinProgress = 0.9f;

        [FoldoutGroup("Rank Up")]
        [LabelText("Message"), Required]
        public GameObject newRankMessage;

        [FoldoutGroup("Rank Up")]
        [LabelText("    Rank Name"), Required]
        [Tooltip("The Text component of the rank name in the new rank message.")]
        public Text newRankMessageRankName;

        [FoldoutGroup("Rank Up")]
        [LabelText("Animator"), Required]
        public Animator rankUpAnimator;

        [FoldoutGroup("Rank Up")]
        [LabelText("Animation Duration"), Range(0, 6)]
        public float rankUpDuration = 6;

        [FoldoutGroup("Rank Up")]
        [LabelText("Particles"), Required]
        public ParticleSystem rankUpParticles;

        [Range(0, 1)]
        [Tooltip("The duration of each fade in/out transition of the UI.")]
        public float transitionDuration = 0.65f;

        [Tooltip("The interval to add each score value to the score. If set, only a score equal to 1 block value will be changed at a time (visually).")]
        public float scoreChangeInterval = 0.2f;

        /// <summary>
        /// Resting scales captured on Start. Each pop animation restores one of them first, so
        /// repeated CloseUp calls start from the same size.
        /// </summary>
        private Vector3 _simpleScoreUIScale;
        private Vector3 _progressScale;

        private void Start()
        {
            _simpleScoreUIScale = simpleScoreUI.transform.localScale;
            _progressScale = progress.transform.localScale;

            if (Player.Instance.data.hasCompletedTutorial)
                ShowRanksUI();
            else
                ShowSimpleScoreUI();

            // A board score of 0 is drawn as 1, as OnGameStarted also does.
            UpdateUI(Board.instance.Score > 0 ? Board.instance.Score : 1);
        }
        #endregion

        #region Event Handling
        private void OnEnable()
        {
            EventManager.Instance.OnGameStarted += OnGameStarted;
            EventManager.Instance.OnGamePaused += OnGamePaused;
            EventManager.Instance.OnTutorialCompleted += OnTutorialCompleted;
            EventManager.Instance.OnScoreChanged += OnScoreChanged;
            EventManager.Instance.OnAchievementCompleted += OnAchievementCompleted;
        }

        private void OnDisable()
        {
            EventManager.Instance.OnGameStarted -= OnGameStarted;
            EventManager.Instance.OnGamePaused -= OnGamePaused;
            EventManager.Instance.OnTutorialCompleted -= OnTutorialCompleted;
            EventManager.Instance.OnScoreChanged -= OnScoreChanged;
            EventManager.Instance.OnAchievementCompleted -= OnAchievementCompleted;
        }

        private void OnGameStarted()
        {
            startScore = 0;
            UpdateUI(1);
        }

        private void OnGamePaused()
        {
            spotlights.SetActive(false);
        }

        private void OnTutorialCompleted()
        {
            HideSimpleScoreUI(transitionDuration);
            // The ranks panel appears 11.1 seconds after the tutorial ends, after the plain score
            // has faded out.
            Timing.CallDelayed(11.1f, ShowRanksUI);
        }

        private void OnAchievementCompleted(string achievement)
        {
            if (newRankMessage != null)
            {
                newRankMessage.SetActive(false);
            }
        }

        private void OnScoreChanged(int score, int previous)
        {
            // Each score change starts its own coroutine, so changes that arrive close together
            // step at the same time.
            Timing.RunCoroutine(_SequentiallyChangeScore(previous, score));
        }
        #endregion

        #region UI Transition
        /// <summary>
        /// Returns early during a rank-up or when there is no score text. If the ranks panel is
        /// visible but there is no next rank, it switches to the plain score instead.
        /// </summary>
        private void UpdateUI(int score)
        {
            if (isRankingUp || ScoreComponent == null)
                return;
            
            ScoreComponent.text = $"{score}";

            if (IsShowingRanksUI)
            {
                if (!RanksManager.HasNextRank)
                {
                    ShowSimpleScoreUI();
                    return;
                }

                // Example: startScore 100, goal 500 and score 300 give progress 0.5.
                // previousProgress uses the score minus one, so the near-rank sound plays only on
                // the step that first crosses spotlightsMinProgress.
                float progress = 1f * (score - startScore) / (RanksManager.NextRank.goal - startScore);
                float previousProgress = 1f * (score - 1 - startScore) / (RanksManager.NextRank.goal - startScore);

                progressBar.fillAmount = progress;
                progressBarTip.transform.localPosition = Vector3.Lerp(progressBarTipStartPos, progressBarTipEndPos, progress);

                nextRankGoal.text = $"{RanksManager.NextRank.goal}";
                nextRankName.text = RanksManager.NextRankName;

                spotlights.SetActive(progress >= spotlightsMinProgress);
                if (progress >= spotlightsMinProgress && previousProgress < spotlightsMinProgress)
                    SFX.OnNearNextRank();

                // A score that lands on the goal or passes it ranks up.
                if (progress >= 1)
                {
                    // The flag and the new startScore are set first. Calls that arrive during the
                    // delay are then ignored, and the next bar segment starts from this goal.
                    isRankingUp = true;
                    startScore = RanksManager.NextRank.goal;
                    rankUpAnimator.enabled = true;
                    HighscoreParticles.Instance.Play(withAudio: false);

                    // Two timers share the same delay: one stops the highscore particles and the
                    // other finishes the rank-up.
                    Timing.CallDelayed(rankUpDuration, () =>
                    {
                        HighscoreParticles.Instance.Stop();
                    });

                    // The rank-up message and sound are skipped when the achievement unlock UI is
                    // showing or when the rank being reached is marked as an achievement.
                    if (!AchievementsManager.IsShowingUnlockedUI && !RanksManager.NextRank.isAchievement)
                    {
                        if (newRankMessage != null)
                        {
                            // Hide game messages that could be shown simultaneously with this
                            InGameMenu.ClearGameplayMessages(activeOnly: true);
                            
                            // Show the message
                            newRankMessage.SetActive(true);
                            newRankMessageRankName.text = RanksManager.NextRankName;

                            // Hide the highscore message
                            if (InGameMenu.Instance != null && InGameMenu.Instance.highscoreMessageText != null)
                                InGameMenu.Instance.highscoreMessageText.SetActive(false);
                        }

                        SFX.OnRankedUp();
                    }

                    rankUpParticles.Play();

                    // If no rank follows the one being reached, this is the last rank, so the
                    // achievement sound and highscore particles play as well.
                    if (!RanksManager.HasNextRank)
                    {
                        SFX.OnAchievementUnlocked();
                        HighscoreParticles.Instance.Play(withAudio: false);
                    }

                    Timing.CallDelayed(rankUpDuration, () =>
                    {
                        // RanksManager advances only here, after the delay, so NextRank still
                        // refers to the rank being reached during the animation. The UI is then
                        // redrawn with the same score against the new goal.
                        EventManager.Trigger_OnRankedUp(RanksManager.RankUp());
                        DynamicGradient.StopTransition();

                        if (rankUpAnimator != null)
                            rankUpAnimator.enabled = false;
                        if (newRankMessage != null)
                            newRankMessage.SetActive(false);

                        isRankingUp = false;

                        // If that score also reaches the new goal, this call starts another
                        // rank-up at once.
                        UpdateUI(score);
                    });
                    return;
                }
            }
        }

        /// <summary>
        /// Steps from "from" to "to" by at most scorePerBlock at a time, redrawing and popping the
        /// score text on each step and waiting scoreChangeInterval between steps. From 0 to 25 with
        /// 10 per block it shows 10, 20 and then 25. Decreases step down the same way, and a change
        /// of 0 shows nothing.
        /// </summary>
        private IEnumerator<float> _SequentiallyChangeScore(int from, int to)
        {
            if (progress == null)
                yield break;

            int change = to - from;
            int current = from;

            for (var i = 0; i < Math.Abs(change); i += GamePieceSettings.Instance.scorePerBlock)
            {
                current += change < 0 ? Mathf.Max(to - current, -GamePieceSettings.Instance.scorePerBlock) : Mathf.Min(to - current, GamePieceSettings.Instance.scorePerBlock);
                UpdateUI(current);
                ScoreComponent.transform.localScale = IsShowingRanksUI ? _progressScale : _simpleScoreUIScale;
                InAnimator.Instance.CloseUp(ScoreComponent.gameObject, .15f, .15f);

                yield return Timing.WaitForSeconds(scoreChangeInterval);

                // Ends the coroutine if the component was destroyed during the wait.
                if (this == null)
                    yield break;
            }
        }

        [ContextMenu("Show Ranks UI")]
        private void ShowRanksUI()
        {
            if (!RanksManager.HasNextRank)
            {
                ShowSimpleScoreUI();
                return;
            }

            // Fades the plain score out first, then activates or fades in the ranks panel and
            // redraws it with the board score.
            HideSimpleScoreUI(transitionDuration, () =>
            {
                if (ranksUI && ranksUI.gameObject)
                {
                    if (!ranksUI.gameObject.activeInHierarchy)
                    {
                        ranksUI.gameObject.SetActive(true);
                        InAnimator.Instance.FadeIn(ranksUI, transitionDuration, 1);
                    }
                    else if (ranksUI.alpha < 1)
                    {
                        InAnimator.Instance.FadeIn(ranksUI, transitionDuration, 1);
                    }
                }
                UpdateUI(Board.instance.Score);
            });
        }

        /// <summary>
        /// Turns the spotlights off in every case. onCompleted runs after the fade, or at once when
        /// the panel is not showing.
        /// </summary>
        private void HideRanksUI(float transitionDuration = 0.65f, Action onCompleted = null)
        {
            spotlights.SetActive(false);
            if (IsShowingRanksUI)
            {
                InAnimator.Instance.FadeOut(ranksUI, transitionDuration, () =>
                {
                    ranksUI.gameObject.SetActive(false);
                    onCompleted?.Invoke();
                });
                return;
            }
            onCompleted?.Invoke();
        }

        [ContextMenu("Show Score UI")]
        private void ShowSimpleScoreUI()
        {
            // Fades the ranks panel out first, then activates or fades in the plain score and
            // redraws it with the board score.
            HideRanksUI(transitionDuration, () =>
            {
                if (!simpleScoreUI.gameObject.activeInHierarchy)
                {
                    simpleScoreUI.gameObject.SetActive(true);
                    InAnimator.Instance.FadeIn(simpleScoreUI.gameObject, transitionDuration, 1);
                }
                else if (simpleScoreUI.color.a < 1)
                {
                    InAnimator.Instance.FadeIn(simpleScoreUI.gameObject, transitionDuration, 1);
                }  
                UpdateUI(Board.instance.Score);
            });
        }

        private void HideSimpleScoreUI(float transitionDuration = 0.65f, Action onCompleted = null)
        {
            if (IsShowingSimpleScoreUI)
            {
                InAnimator.Instance.FadeOut(simpleScoreUI.gameObject, transitionDuration, () =>
                {
                    simpleScoreUI.gameObject.SetActive(false);
                    onCompleted?.Invoke();
                });
                return;
            }
            onCompleted?.Invoke();
        }
        #endregion
    }
}

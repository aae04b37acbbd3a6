/*
 * Runs the rewind power-up: a button with limited charges that plays back the recorded moves of
 * every RewindTracker under the board's pieces and then returns the launching piece to the
 * launcher. Game and launcher events drive it: a release start captures the launching piece,
 * landings start the hint or unlock detection coroutines, and each game start refills the charge
 * count kept in the player data. LateUpdate recomputes availability every frame, and each change
 * schedules a tinted UI transition. The unlock sequence grants one charge over capacity, and its
 * UI stays until the first activation removes it.
 */
using Firebase.Analytics;
using Fennevo;
using Fennevo.Audio;
using MEC;
using System;
using System.Collections;
using System.Collections.Generic;
using Object = UnityEngine.Object;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;

namespace DropnUp
{
    public class RewindPowerup : MonoBehaviour
    {
        [FoldoutGroup("Moment Detection")]
        [Range(0, 180)]
        [LabelText("Min Rotation")]
        [Tooltip("The minimum rotation that the landed piece needs to have (to left or right) in order to count as a potential rewind moment")]
        public int potentialMomentMinRotation = 20;

        [FoldoutGroup("Moment Detection")]
        [Range(0, 180)]
        [LabelText("Max Rotation")]
        [Tooltip("The maximum rotation that the landed piece needs to have (to left or right) in order to count as a potential rewind moment.")]
        public int potentialMomentMaxRotation = 70;

        [FoldoutGroup("Moment Detection")]
        [Range(0, 3)]
        [Tooltip("The amount of seconds to wait to detect if it's a potential rewind moment, after a piece has landed.")]
        public float potentialMomentWaitTimeAfterLanded = 1.4f;

        [FoldoutGroup("Moment Detection")]
        [Range(0, 1)]
        [Tooltip("The interval of seconds between each potential rewind moment detection.")]
        public float potentialMomentDetectionInterval = 0.1f;

        [FoldoutGroup("Charges")]
        [Tooltip("The maximum number of rewinds the player can have available to use")]
        public int _capacity = 5;

        /// <summary>
        /// Caps how many ad-based refills one game allows. With the default of 1, only the first
        /// Refill of a game counts, because HasRefillAvailable compares refillsReceived against
        /// this and Start zeroes the counter each game.
        /// </summary>
        [MinValue(0)]
        public int maxRefillsPerGame = 1;

        [FoldoutGroup("Stats")]
        [MinValue(0)]
        [Tooltip("The minimum amount of moves to rewind in order to count as a rewind for the stats (analytics, achievements, ...)")]
        public int minRelevantMoves = 7;

        [FoldoutGroup("Activation Effect")]
        [Required]
        [LabelText("Particles")]
        [Tooltip("The particles to play while rewinding.")]
        public ParticleSystem activationParticles;

        [FoldoutGroup("Activation Effect")]
        [Range(0, 3)]
        [LabelText("    Speed")]
        [Tooltip("The particles speed while rewinding pieces.")]
        public float activationParticlesSpeed = 1.5f;

        [FoldoutGroup("Activation Effect")]
        [Range(0, 20)]
        [Tooltip("The chromatic aberration amount to smoothly apply while rewinding.")]
        public float chromaticAberration = 9f;

        [FoldoutGroup("Hints")]
        [Range(0, 1)]
        [LabelText("Detection Start Delay")]
        [Tooltip("The amount of time to wait to start the hint detection since the moment a piece lands.")]
        public float hintDetectionStartDelay = 0.35f;

        [FoldoutGroup("Hints")]
        [Range(0, 1)]
        [LabelText("Detection Interval")]
        [Tooltip("The interval between each verification of if it as good moment to hint for a rewind.")]
        public float hintDetectionInterval = 0.1f;

        [FoldoutGroup("Hints")]
        [Range(0, 3)]
        [LabelText("Effect Speed")]
        [Tooltip("The particles speed when a potential rewind moment is detected.")]
        public float activationParticlesHintSpeed = 0.35f;

        /// <summary>
        /// Pick whether the Animator runs once a UI transition settles. _UpdateUI and the _Show
        /// fade callback use the flag that matches the current availability.
        /// </summary>
        public bool animateWhenAvailable = true;
        public bool animateWhenUnavailable = false;
        /// <summary>
        /// Looped for the whole rewind: _RewindAllMoves starts it with a loop argument of -1 and
        /// fades it out when all trackers report completion.
        /// </summary>
        public Sound sound;

        [FoldoutGroup("Unlocked UI")]
        [LabelText("Game Object")]
        [Required]
        [Tooltip("The UI to show when the power-up gets unlocked.")]
        public GameObject unlockedUI;

        [FoldoutGroup("Unlocked UI")]
        [LabelText("Badge Animator")]
        [Required]
        public Animator unlockedBadgeAnimator;

        [FoldoutGroup("Unlocked UI")]
        [Required]
        public Text instruction;

        [FoldoutGroup("Unlocked UI")]
        [LabelText("Particles")]
        [Required]
        public ParticleSystem unlockedParticles;

        [FoldoutGroup("Unlocked UI")]
        [Range(0, 3)]
        [LabelText("Activation Particles Speed")]
        [Tooltip("The rewind activation particles speed when the power-up has been unlocked and is waiting for user action.")]
        public float activationParticlesUnlockSpeed = 0.5f;

        [FoldoutGroup("Unlocked UI")]
        [LabelText("Power-up Animator")]
        [Tooltip("The animator controller to enable while playing the unlocked animation.")]
        [Required]
        public RuntimeAnimatorController unlockedAnimatorController;

        [FoldoutGroup("References")]
        [Required]
        [Tooltip("The UI to show when a refill is requested.")]
        public RewindRefillUI refillUI;

        [FoldoutGroup("References")]
        [Tooltip("The independent canvas group of the rewind power-up")]
        [Required]
        public CanvasGroup canvasGroup;

        [FoldoutGroup("References")]
        [Tooltip("The elements that can be faded in/out")]
        [Required]
        public CanvasGroup transitionableCanvas;

        [FoldoutGroup("References")]
        [Tooltip("The UI text that shows how many rewinds the player has available")]
        [Required]
        public Text rewindsAvailable;

        [FoldoutGroup("References")]
        [Tooltip("The UI text that shows when the player has no rewinds available")]
        [Required]
        public Text rewindsUnavailable;

        [FoldoutGroup("References")]
        [Tooltip("The UI that shows how many rewinds the player has available")]
        [Required]
        public GameObject rewindsAvailableUI;

        [FoldoutGroup("References")]
        [Required]
        public AmbientTint rewindsAvailableShapeTint;

        [FoldoutGroup("References")]
        [Required]
        public Button button;

        [FoldoutGroup("References")]
        [Required]
        public AmbientTint buttonTint;

        [FoldoutGroup("References")]
        [Required]
        public AmbientTint timerTint;

        [FoldoutGroup("References")]
        [Tooltip("The image used to show how much time is left to receive a rewind")]
        [Required]
        public Image timer;

        [FoldoutGroup("References")]
        [Tooltip("The spotlights of the rewind button")]
        [Required]
        public GameObject spotlights;

        [FoldoutGroup("References")]
        [Tooltip("The shadow around the rewind button")]
        [Required]
        public GameObject shadow;

        [FoldoutGroup("References")]
        [Required]
        public Animator animator;

        [FoldoutGroup("References")]
        [Required]
        public RuntimeAnimatorController defaultAnimatorController;

        [FoldoutGroup("Coloring")]
        [Range(0, 1)]
        [Tooltip("How much ambient coloring to apply when the power-up is available to use")]
        public float availableAmbientMix = 0.1f;

        [FoldoutGroup("Coloring")]
        [Range(0, 1)]
        [Tooltip("How much ambient coloring to apply when the power-up is unavailable to use")]
        public float unavailableAmbientMix = 0.75f;

        /// <summary>
        /// Backing field for IsAvailable. It starts true, so the first frame in which LateUpdate
        /// finds nothing to rewind counts as a change and triggers a UI update.
        /// </summary>
        private bool _isAvailable = true;
        /// <summary>
        /// True from Unlock until its delayed 1.75 second callback finishes. OnClick ignores
        /// presses while it is set, so the unlock animation cannot be interrupted by an activation.
        /// </summary>
        private bool isUnlocking = false;

        /// <summary>
        /// Refills taken in the current game. Refill increments it and Start zeroes it.
        /// </summary>
        private int refillsReceived = 0;
        /// <summary>
        /// Handle of the running tint transition, kept so that UpdateUI can kill the previous
        /// transition before starting a new one.
        /// </summary>
        private CoroutineHandle __UITransitioner;

        /// <summary>
        /// Parent of the launching piece at release time. _RewindAllMoves puts the piece back under
        /// it before rewinding, so the piece returns to the launcher hierarchy rather than staying
        /// under the board.
        /// </summary>
        private Transform pieceParent;

        /// <summary>
        /// Set in Awake. The static Show and the IsShowing check both go through it.
        /// </summary>
        public static RewindPowerup Instance { get; private set; }
        /// <summary>
        /// The power-up counts as showing whenever its canvas has any opacity. Hide sets the alpha
        /// to 0, and _Show and Unlock set it to 1.
        /// </summary>
        public static bool IsShowing => Instance != null && Instance.canvasGroup.alpha > 0f;
        public int rewindsUsedUntilHintsStop => RemoteConfig.GetInt("powerUps_rewind_usesUntilHintsStop");
        public bool IsAvailable
        {
            get => _isAvailable;
            set
            {
                if (_isAvailable == value) return;
                _isAvailable = value;
                Timing.CallDelayed(0.1f, UpdateUI);
            }
        }
        public bool IsRewinding { get; private set; } = false;
        public bool IsUnlocked => Player.Instance.data.hasPowerUps;
        /// <summary>
        /// The Score test sits outside the parentheses, so a score of 40 or more alone makes this
        /// true. OnPieceLanded only reads it when the power-up is still locked.
        /// </summary>
        public bool IsUnlockable => (!IsUnlocked && Player.Instance.data.hasCompletedTutorial && !GameIntro.IsShowing && !GameTip.IsShowing && GameTip.HasShownGameplayTips && Player.Instance.data.gamesPlayed > 0) || Board.instance.Score >= 40;
        /// <summary>
        /// With maxRefillsPerGame at 1, this is true until the first Refill of the game and false
        /// afterwards. It is also false if no refill UI is assigned.
        /// </summary>
        public bool HasRefillAvailable => refillsReceived < maxRefillsPerGame && refillUI != null;
        public RewindTracker LaunchingPiece { get; private set; }
        /// <summary>
        /// A rewind needs a captured launching piece whose tracker reports that it is rewindable.
        /// OnReleaseStart sets the piece and Reset clears it.
        /// </summary>
        public bool HasPieceToRewind => LaunchingPiece != null && LaunchingPiece.IsRewindable;
        /// <summary>
        /// A count kept statically on RewindTracker, so it covers the moves of all tracked pieces
        /// rather than one piece.
        /// </summary>
        public bool HasMovesToRewind => RewindTracker.movesTracked > 0;
        /// <summary>
        /// The charge count lives in the player data. The setter also updates the refill timestamp,
        /// the lifetime usage total and the counter text as side effects.
        /// </summary>
        public int Rewinds
        {
            get => Player.Instance.data.rewinds;
            set
            {
                // A gain, whether from Start, Refill or Unlock, restarts the time measured since
                // the last rewind was received.
                if (value > Player.Instance.data.rewinds)
                {
                    Player.Instance.data.LastRewindReceivedTime = DateTime.Now;
                }
                if (value < Player.Instance.data.rewinds)
                {
                    // Adds the full amount of the drop to the lifetime total. Activate lowers the
                    // count by one at a time, so each press adds one.
                    Player.Instance.data.totalRewindsUsed += Player.Instance.data.rewinds - value;

                    if (value == Capacity - 1)
                    {
                        //we just spent the last rewind so update the timer on the rewind timer
                        Player.Instance.data.LastRewindReceivedTime = DateTime.Now;
                    }
                }
                
                // The count text only appears for a positive count. At zero a "+" takes its place,
                // and a press then offers a refill instead of a rewind.
                if (value > 0)
                {
                    rewindsAvailable.text = $"{value}";
                    rewindsAvailable.gameObject.SetActive(true);
                    rewindsUnavailable.gameObject.SetActive(false);
                } else
                {
                    rewindsUnavailable.text = "+";
                    rewindsUnavailable.gameObject.SetActive(true);
                    rewindsAvailable.gameObject.SetActive(false);
                }

                Player.Instance.data.rewinds = value;
            }
        }
        public int Capacity => _capacity;
        /// <summary>
        /// Three or more descended lines turn on both the button shadow and the tower fade.
        /// </summary>
        private bool ShouldShowShadow => Board.instance.LinesDescended >= 3;
        public float RefreshRate => RemoteConfig.GetFloat("powerUps_rewind_refreshRate");

        private void Awake()
        {
            // Last writer wins: the static Instance points at whichever power-up woke most
            // recently.
            Instance = this;
        }

        private void OnEnable()
        {
            // A locked power-up starts invisible until Unlock shows it. Once unlocked, the unlock
            // presentation is never needed again, so it is destroyed at enable time.
            if (!Player.Instance.data.hasPowerUps)
            {
                canvasGroup.alpha = 0f;
            }
            else
            {
                Destroy(unlockedUI);
            }

            // Start is also hooked to game start, so every new game refills the charges, clears
            // the refill count and hides the button.
            EventManager.Instance.OnGameStarted += Start;
            EventManager.Instance.OnGamePaused += OnGamePaused;
            EventManager.Instance.OnGameResumed += OnGameResumed;
            EventManager.Instance.OnGameCompleted += OnGameCompleted;
            EventManager.Instance.OnPerfectLine += OnPerfectLine;
            EventManager.Instance.OnPieceLanded += OnPieceLanded;
            PieceLauncher.onReleaseStart += OnReleaseStart;
            PreGameMenu.onShow += _Show;
            InGameMenu.onShow += _Show;
            InGameMenu.onHide += Hide;
        }

        private void OnDisable()
        {
            // Removes exactly the handlers added in OnEnable, so a disabled power-up receives no
            // game, launcher or menu events.
            EventManager.Instance.OnGameStarted -= Start;
            EventManager.Instance.OnGamePaused -= OnGamePaused;
            EventManager.Instance.OnGameResumed -= OnGameResumed;
            EventManager.Instance.OnGameCompleted -= OnGameCompleted;
            EventManager.Instance.OnPerfectLine -= OnPerfectLine;
            EventManager.Instance.OnPieceLanded -= OnPieceLanded;
            PieceLauncher.onReleaseStart -= OnReleaseStart;
            PreGameMenu.onShow -= _Show;
            InGameMenu.onShow -= _Show;
            InGameMenu.onHide -= Hide;
        }

        private void Start()
        {
            // Goes through the Rewinds setter, so the count text and the player data are updated
            // together with the value.
            Rewinds = Capacity;
            refillsReceived = 0;
            Hide();
            shadow.SetActive(false);
        }

        private void LateUpdate()
        {
            // Setting the property each frame is cheap because its setter returns early unless the
            // value changed. A UI update is scheduled only on a change.
            IsAvailable = HasMovesToRewind && HasPieceToRewind;
        }

        private void OnReleaseStart()
        {
            // Clears the previous launch first, which also ends any rewind still running, before a
            // new piece is captured.
            Reset();
            
            LaunchingPiece = PieceLauncher.instance.currentPiece.GetComponent<RewindTracker>();
            pieceParent = LaunchingPiece.transform.parent;
        }

        private void OnPieceLanded(GamePiece piece, int[] lines)
        {
            if (IsUnlocked)
            {
                if (!IsShowing) return;

                // Once three lines have descended, the tower fade is shown and this handler
                // unsubscribes itself. Later landings in the session then skip hint and unlock
                // detection.
                if (ShouldShowShadow)
                {
                    TowerFade.Show(-1f);
                    EventManager.Instance.OnPieceLanded -= OnPieceLanded;
                }

                // Hints only run while the charges are full and the player has used fewer lifetime
                // rewinds than the remote-config threshold.
                if (IsAvailable && Rewinds == Capacity && Player.Instance.data.totalRewindsUsed < rewindsUsedUntilHintsStop)
                {
                    StartHintDetection(piece);
                }
            } else if (IsAvailable && IsUnlockable) Timing.RunCoroutine(_DetectUnlockMoment(piece, potentialMomentWaitTimeAfterLanded).CancelWith(gameObject));
        }

        private void OnPerfectLine(int line)
        {
            // A piece that completes a perfect line is dropped as the launching piece.
            // HasPieceToRewind then turns false and the button becomes unavailable.
            if (LaunchingPiece != null && LaunchingPiece.piece.IsAtLine(line))
            {
                Reset();
            }
        }

        private void OnGamePaused()
        {
            StopActivationParticles();
        }

        private void OnGameResumed()
        {
            // Moves the timestamp forward by the paused time, so a pause does not count toward
            // earning the next rewind.
            Player.Instance.data.LastRewindReceivedTime = Player.Instance.data.LastRewindReceivedTime.AddSeconds(Board.instance.timePaused);
        }

        private void OnGameCompleted(int score, int lineReached, float gameDuration)
        {
            Reset();
        }

        /// <summary>
        /// Returns the power-up to idle. Calling it mid-rewind restores the controls, hands the
        /// launching piece back to the launcher, resets the music volume and the shadow, and ends
        /// the rewind animation. Otherwise it only re-evaluates availability. Both paths then
        /// forget the launching piece and stop the particles.
        /// </summary>
        private void Reset()
        {
            if (IsRewinding)
            {
                Board.instance.controls.enabled = true;
                if (LaunchingPiece != null) PieceLauncher.instance.SetPieceForLaunch(LaunchingPiece.piece, -1);
                Music.Instance.VolumeFactor = 1f;
                shadow.SetActive(ShouldShowShadow);
                animator.SetBool("isRewinding", false);
                IsRewinding = false;
            }
            else IsAvailable = HasMovesToRewind && HasPieceToRewind;
            LaunchingPiece = null;
            pieceParent = null;
            StopActivationParticles();
        }

        public void OnClick()
        {
            // The checks run in a fixed order. A hidden button ignores presses silently, and an
            // unavailable one plays the invalid-click sound. A busy state (rewinding, unlocking,
            // locked, not running or paused) returns without sound. With zero charges the refill
            // path is tried, and only otherwise does Activate run.
            if (!IsShowing)
            {
                return;
            }
            else if (!IsAvailable)
            {
                Fennevo.Audio.SFX.Play(Fennevo.Audio.SFX.Global.InvalidClick);
                return;
            } else if (IsRewinding || isUnlocking || !IsUnlocked || !Board.instance.isRunning || Board.instance.isPaused)
            {
                return;
            } else if (Rewinds == 0)
            {
                // A refill is offered only if a rewarded ad is loaded, this game still has a
                // refill left, and the refill UI is neither open nor already waiting on a reward.
                if (!AdsManager.Instance.HasRewardedAd || !HasRefillAvailable || refillUI.gameObject.activeInHierarchy || refillUI.HasRequestedReward)
                {
                    Fennevo.Audio.SFX.Play(Fennevo.Audio.SFX.Global.InvalidClick);
                    return;
                }

                refillUI.Show();
            } else
            {
                Activate();
            }
        }

        private void UpdateUI()
        {
            // The call arrives 0.1 s after the change through Timing.CallDelayed, so the component
            // or the board may already be destroyed. The Unity null check covers that case.
            if (this == null || Board.instance == null) return;
            // The button looks available only if a rewind is possible and it can act: either a
            // charge remains or a refill can still be offered.
            var isAvailable = IsAvailable && (Rewinds > 0 || HasRefillAvailable);
            
            Timing.KillCoroutines(__UITransitioner);
            // With an empty board the change applies at once. Otherwise it fades over 0.3 s when
            // becoming available or 0.15 s when becoming unavailable.
            __UITransitioner = Timing.RunCoroutine(_UpdateUI(isAvailable, Board.instance.PiecesCount == 0 ? 0 : isAvailable ? 0.3f : 0.15f).CancelWith(gameObject));
        }

        private IEnumerator<float> _UpdateUI(bool isAvailable, float transitionDuration)
        {
            animator.enabled = isAvailable ? animateWhenAvailable : animateWhenUnavailable;
            timerTint.enabled = !isAvailable;
            float timeElapsed = 0f;
            // Blends from the opposite state's mix to the target. Becoming available with the
            // defaults, the button mix goes from 0.75 to 0.1 and the count shape mix from 0.9 to
            // 0.75. Becoming unavailable runs the same ranges in reverse.
            Action<float> Apply = progress =>
            {
                buttonTint.mix = Mathf.Lerp(isAvailable ? unavailableAmbientMix : availableAmbientMix, isAvailable ? availableAmbientMix : unavailableAmbientMix, progress);
                buttonTint.Apply();
                rewindsAvailableShapeTint.mix = Mathf.Lerp(isAvailable ? 0.9f : 0.75f, isAvailable ? 0.75f : 0.9f, progress);
                rewindsAvailableShapeTint.Apply();
            };

            // With a zero duration the loop is skipped and only the final Apply(1) runs.
            while (timeElapsed < transitionDuration)
            {
                Apply(timeElapsed / transitionDuration);
                yield return 0;
                timeElapsed += Timing.DeltaTime;
            }
            Apply(1f);
        }

        public void ShowSpotlights(float transitionDuration = 0.35f)
        {
            spotlights.SetActive(true);
            // A zero duration only activates the object. Otherwise it grows from zero scale back
            // to the scale it had before.
            if (transitionDuration == 0) return;
            var originalScale = spotlights.transform.localScale;
            spotlights.transform.localScale = Vector3.zero;
            InAnimator.Instance.Scale(spotlights, transitionDuration, originalScale);
        }

        public void HideSpotlights(float transitionDuration = 0.35f)
        {
            if (transitionDuration == 0)
            {
                spotlights.SetActive(false);
                return;
            }
            var originalScale = spotlights.transform.localScale;
            // The scale is restored after the object is deactivated, so the next ShowSpotlights
            // reads the full size as its target.
            InAnimator.Instance.Scale(spotlights, transitionDuration, Vector3.zero, () =>
            {
                spotlights.SetActive(false);
                spotlights.transform.localScale = originalScale;
            });
        }

        private void StartHintDetection(GamePiece piece)
        {
            Timing.RunCoroutine(_DetectHintMoments(piece));
        }

        /// <summary>
        /// Waits for the start delay after landing. Then, at each interval, it shows the hint
        /// particles while the piece rests at an imperfect angle or sticks out of the board, and
        /// clears them otherwise. It stops once rewinding is unavailable or a different piece is
        /// launching.
        /// </summary>
        private IEnumerator<float> _DetectHintMoments(GamePiece piece)
        {
            yield return Timing.WaitForSeconds(hintDetectionStartDelay);

            while (IsAvailable && IsLaunchingPiece(piece))
            {
                if ((!piece.isMoving && !piece.isRotating && !piece.IsPerfectlyRotated) || !piece.IsCompletelyWithinBoard)
                {
                    ShowHint();
                }
                else
                {
                    StopActivationParticles();
                }

                yield return Timing.WaitForSeconds(hintDetectionInterval);
            }
        }

        private void ShowHint()
        {
            // Starts the particles only when they are stopped, so the speed of an effect already
            // playing, such as the unlock or rewind effect, is not overwritten.
            if (!activationParticles.isPlaying)
            {
                PlayActivationParticles(activationParticlesHintSpeed);
            }
        }

        private void PlayActivationParticles(float speed)
        {
            if (!IsShowing) return;
            activationParticles.Play();
            var main = activationParticles.main;
            // The speed is set on the particle system's main module after Play. Hints, unlock and
            // rewind each pass their own speed.
            main.simulationSpeed = speed;
        }

        private void StopActivationParticles()
        {
            if (!activationParticles.isPlaying) return;
            activationParticles.Stop();
            // Clear removes particles already emitted, so the effect vanishes at once instead of
            // fading out.
            activationParticles.Clear();
        }

        public bool IsLaunchingPiece(GamePiece piece)
        {
            // Pieces are matched by name. With no launching piece, the comparison is against null
            // and yields false, which ends both detection loops.
            if (piece != null) return piece.name.Equals(LaunchingPiece?.name);
            return false;
        }

        private IEnumerator<float> _DetectUnlockMoment(GamePiece piece, float startDelay)
        {
            yield return Timing.WaitForSeconds(startDelay);
            while (IsAvailable && IsLaunchingPiece(piece) && Board.instance.isRunning)
            {
                // Rotation.z is treated as degrees, and the angle is tested in both directions.
                // With the defaults of 20 and 70, z = 30 matches directly and z = 330 matches
                // through 360 - 330 = 30, while z = 10 matches neither.
                var detectMoment = piece.Rotation.z.IsBetween(potentialMomentMinRotation, potentialMomentMaxRotation) || (360 - piece.Rotation.z).IsBetween(potentialMomentMinRotation, potentialMomentMaxRotation);
                if (!piece.isMoving && !piece.isRotating && detectMoment)
                {
                    // The first matching check unlocks the power-up and raises the game-paused
                    // event, which also stops the activation particles through OnGamePaused. The
                    // coroutine then ends.
                    Unlock();
                    EventManager.Trigger_OnGamePaused();
                    yield break;
                }
                else
                {
                    yield return Timing.WaitForSeconds(potentialMomentDetectionInterval);
                }
            }
        }

        [ContextMenu("Unlock")]
        public void Unlock()
        {
            // The sequence is timed. Right away it removes the launching piece, marks power-ups as
            // owned, grants Capacity + 1 charges (6 with the default capacity) and hides the count
            // UI. After 0.585 s the camera blurs and the power-up appears with the unlock
            // animator. Particles follow 0.2 s later. After a further 1.75 s the badge animates,
            // the default animator returns, the instruction fades in and presses are accepted
            // again.
            isUnlocking = true;
            Music.Instance.VolumeFactor = 0.25f;
            PieceLauncher.instance.RemoveLaunchingPiece(true);
            Player.Instance.data.hasPowerUps = true;
            Rewinds = Capacity + 1;
            DropnUpAnalytics.SendGameEvent("unlock_rewind");
            shadow.SetActive(false);
            rewindsAvailableUI.SetActive(false);
            rewindsAvailable.gameObject.SetActive(false);
            button.enabled = true;

            unlockedUI.SetActive(true);
            instruction.gameObject.SetActive(false);
            unlockedBadgeAnimator.speed = 0;

            Timing.CallDelayed(0.585f, () => {
                CameraManager.Instance.SetBlur(true, false);
                canvasGroup.alpha = 1f;
                transitionableCanvas.alpha = 1f;
                animator.runtimeAnimatorController = unlockedAnimatorController;
                Timing.CallDelayed(0.2f, () => unlockedParticles.Play());
                Timing.CallDelayed(1.75f, () => {
                    unlockedBadgeAnimator.speed = 1;
                    animator.runtimeAnimatorController = defaultAnimatorController;
                    PlayActivationParticles(activationParticlesUnlockSpeed);
                    
                    instruction.gameObject.SetActive(true);
                    InAnimator.Instance.FadeIn(instruction.gameObject, 0.35f, 1f);
                    isUnlocking = false;
                });
            });
        }

        public void Refill()
        {
            // Goes through the Rewinds setter, so the refill restarts the timestamp and updates
            // the count text.
            Rewinds = Capacity;
            refillsReceived++;
        }

        public void Activate()
        {
            // Only the first press after an unlock in this session still finds the unlock UI,
            // because OnEnable destroys it whenever power-ups are already owned. That press
            // removes the blur and the unlock overlay and restores the shadow and the count
            // display.
            if (unlockedUI != null)
            {
                CameraManager.Instance.SetBlur(false, true);
                shadow.SetActive(true);
                rewindsAvailableUI.SetActive(true);
                rewindsAvailable.gameObject.SetActive(true);
                Destroy(unlockedUI);
            }

            // The unlock teardown above runs even when nothing is rewound. Charges are spent only
            // once a launching piece exists and at least one charge remains.
            if (!LaunchingPiece || Rewinds <= 0)
            {
                return;
            }

            Rewinds--;
            Board.instance.rewindsUsed++;

            RewindAllMoves();
        }

        /// <summary>
        /// Skips the charge check and leaves both the charge count and the board's rewindsUsed
        /// unchanged.
        /// </summary>
        public void ActivateForFree()
        {
            RewindAllMoves();
        }

        public static void Show()
        {
            Instance?._Show();
        }

        private void _Show()
        {
            // Returns early if already fully shown, or if the power-up is still locked and its
            // unlock UI is not active.
            if (canvasGroup.alpha == 1f || (!Player.Instance.data.hasPowerUps && !unlockedUI.activeInHierarchy))
            {
                return;
            }
            canvasGroup.alpha = 1f;
            button.enabled = true;
            StopActivationParticles();
            // The animator stays off during the one-second fade and is turned back on afterwards
            // only if the setting for the current availability allows it.
            animator.enabled = false;
            InAnimator.Instance.FadeIn(transitionableCanvas, 1f, 1f, () =>
            {
                if (IsAvailable ? animateWhenAvailable : animateWhenUnavailable) animator.enabled = true;
            });
        }

        public void Hide()
        {
            canvasGroup.alpha = 0f;
            button.enabled = false;
        }

        private void RewindAllMoves()
        {
            // IsRewinding is set before the coroutine starts, so OnClick rejects further presses
            // and Reset knows it must undo the rewind state.
            IsRewinding = true;
            animator.SetBool("isRewinding", true);
            Timing.RunCoroutine(_RewindAllMoves().CancelWith(gameObject));
        }

        private IEnumerator<float> _RewindAllMoves()
        {
            var soundSource = Fennevo.Audio.SFX.Play(sound, -1);
            PlayActivationParticles(activationParticlesSpeed);

            Board.instance.controls.enabled = false;
            // If the launcher already holds a different piece than the captured one, that newer
            // piece is removed so the captured piece can be handed back by Reset.
            if (LaunchingPiece && PieceLauncher.instance.currentPiece && !LaunchingPiece.name.Equals(PieceLauncher.instance.currentPiece.name))
            {
                PieceLauncher.instance.RemoveLaunchingPiece(true);
            }

            // The trackers are collected before the launching piece is moved back under its
            // launcher parent.
            var trackers = Board.instance.Pieces.GetComponentsInChildren<RewindTracker>();
            int rewindsCompleted = 0;

            for (var i = 0; i < trackers.Length; i++)
            {
                // Each tracker's completion callback increments the counter, and the wait below
                // depends on those calls.
                trackers[i].RewindAllMoves(_ => { }, () => rewindsCompleted++);
            }
            
            if (LaunchingPiece != null)
            {
                LaunchingPiece.transform.parent = pieceParent;
                // The decrement means the launching piece's own completion callback must also
                // fire: the wait below needs trackers.Length + 1 callbacks in total.
                rewindsCompleted--;
                // The score the launching piece earned is removed from the board score.
                Board.instance.Score -= LaunchingPiece.piece.ScoreValue;
                LaunchingPiece.RewindAllMoves(progress =>
                {
                    if (chromaticAberration == 0) return;
                    // Doubling the progress splits the rewind into a rise and a fall. At progress
                    // 0.25 the aberration eases up toward the maximum (9 by default) from 0 using
                    // SmoothStopCubic(0.5). At progress 0.75 it eases back down to 0 using
                    // SmoothStartCubic(0.5).
                    progress *= 2;
                    if (progress <= 1)
                    {
                        CameraManager.Instance.SetChromaticAberration(Mathf.Lerp(0, chromaticAberration, progress.SmoothStopCubic()));
                    } else CameraManager.Instance.SetChromaticAberration(Mathf.Lerp(chromaticAberration, 0, (progress - 1).SmoothStartCubic()));
                }, () =>
                {
                    rewindsCompleted++;
                    // Eases any leftover aberration to zero over 0.35 s. The piece is then made
                    // kinematic so physics does not move it before it is relaunched.
                    CameraManager.Instance.SetChromaticAberration(0, 0.35f);
                    if (LaunchingPiece && LaunchingPiece.piece)
                    {
                        LaunchingPiece.piece.IsKinematic = true;
                    }
                });
            }

            // Yields one frame before polling the counter, then checks it every frame until every
            // tracker has reported completion.
            yield return 0;

            while (rewindsCompleted < trackers.Length)
            {
                yield return 0;
            }

            // The per-tracker finish runs only after every piece has finished rewinding, and the
            // launching piece is handled last.
            for (var i = 0; i < trackers.Length; i++)
            {
                trackers[i].OnAllPiecesRewinded();
            }

            if (LaunchingPiece != null)
            {
                LaunchingPiece.OnAllPiecesRewinded();
            }

            if (soundSource) InAnimator.Instance.FadeOut(soundSource, 0.15f, () => soundSource?.Stop());
            EventManager.Trigger_OnRewindUsed();    
            // Reset sees IsRewinding still true, so it restores the controls and relaunches the
            // piece. This happens after the rewind-used event has been triggered.
            Reset();
        }
    }
}

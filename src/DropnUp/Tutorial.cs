/*
 * Runs the first-run tutorial as a sequence of StepDetails, each giving the piece to launch, the
 * line it must land on and the hints, tips and messages around it. The component only lives while
 * the player has not finished the tutorial: Awake destroys it otherwise, and OnTutorialCompleted
 * sets the player flag and destroys it at the end of a delayed message sequence. Game events move
 * currentStep forward: a released piece is judged once it stops moving, and a perfect line or a
 * fallen piece can also complete a step. A failure rewinds the launch for free. Reaching the last
 * entry ends the tutorial, so that entry only supplies the closing tip.
 */
using System.Collections;
using System.Collections.Generic;
using Firebase.Analytics;
using Fennevo;
using Fennevo.Audio;
using MEC;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;

namespace DropnUp
{
    public class Tutorial : MonoBehaviour
    {
        /// <summary>
        /// Inspector settings for one step; the entry at index i + 1 also supplies the piece size,
        /// launcher direction, hint and tip used right after step i completes.
        /// </summary>
        [global::System.Serializable]
        public struct StepDetails
        {
            [Space(24)]
            [MinMax(1, 3)]
            [Tooltip("The size of the piece presented in this tutorial step.")]
            public int pieceSize;

            [Tooltip("The line where the piece should land.")]
            [MinValue(1)]
            public int landingLine;

            [ValueDropdown("LauncherDirections")]
            public int launcherStartDirection;

            public bool shouldMakePerfectLine;

            [HideIf("shouldMakePerfectLine", true)]
            [Tooltip("The message to show on the center of the screen when the step is successfully completed.")]
            public string completionMessage;
            /// <summary>
            /// True only for a non-null, non-empty term ID; OnStepCompleted skips the center
            /// message and its sound when this is false.
            /// </summary>
            public bool HasCompletionMessage => completionMessage != null && completionMessage.Length > 0;

            [HideIf("shouldMakePerfectLine", true)]
            [LabelText("    Blinks")]
            [Range(0, 3)]
            [Tooltip("The number of time to apply a blink effect on the tutorial step completion message.")]
            public int completionMessageBlinks;

            [HideIf("shouldMakePerfectLine", true)]
            [LabelText("    Play Sound")]
            [Tooltip("Whether to play a sound when the step is successfully completed.")]
            public bool playCompletionSound;

            [Range(0, 5)]
            [Tooltip("The duration of the slow motion effect when completing each of the tutorial steps.")]
            public float slowMotionDuration;

            [FoldoutGroup("Hint")]
            [LabelText("Position")]
            [SuffixLabel("Local")]
            [Tooltip("The position for the launch hint text.")]
            public Vector3 hintPosition;

            [FoldoutGroup("Hint/Text")]
            [LabelText("Text")]
            [Tooltip("The translation term ID for the launch hint text.")]
            public string hint;

            [FoldoutGroup("Hint/Text")]
            [LabelText("Alignment")]
            [EnumToggleButtons]
            [Tooltip("The position for the launch hint text.")]
            public TextAlignment hintAlignment;

            [FoldoutGroup("Hint/Text")]
            [LabelText("Offset X")]
            [Tooltip("The X position offset for the launch hint text.")]
            public float hintOffsetX;

            [FoldoutGroup("Hint/Drop Zone")]
            [LabelText("Position")]
            [SuffixLabel("Local")]
            public Vector3 dropZonePosition;

            [FoldoutGroup("Hint/Drop Zone")]
            [LabelText("Scale")]
            [SuffixLabel("Local")]
            public Vector3 dropZoneScale;

            [FoldoutGroup("Tip")]
            [LabelText("Enable")]
            [ToggleLeft]
            public bool enableTip;

            [FoldoutGroup("Tip")]
            [ShowIf("enableTip", true)]
            [LabelText("Title")]
            [Tooltip("The translation term ID for the tip title.")]
            public string tipTitle;

            [FoldoutGroup("Tip")]
            [ShowIf("enableTip", true)]
            [LabelText("Description")]
            [Tooltip("The translation term ID for the tip description.")]
            public string tipDescription;

            /// <summary>
            /// Values for launcherStartDirection: 0 leaves the launcher's current direction
            /// untouched, because OnStepCompleted only assigns non-zero values.
            /// </summary>
            static IEnumerable LauncherDirections = new ValueDropdownList<int>()
            {
                { "Auto", 0 },
                { "Left", -1 },
                { "Right", 1 }
            };
        }

        [Tooltip("Whether to show sky particles when the tutorial is completed.")]
        public bool showParticlesOnCompletion = true;
        
        [Tooltip("The hint to show when a launch has failed.")]
        public string failureHint = "Tutorial/Failure Hint";

        [MinValue(0)]
        [Tooltip("The score to assign when the tutorial is completed.")]
        public int completionScore = 10;

        [Tooltip("Whether to lock the controls during the seconds of transition between steps (when the screen is blurred).")]
        public bool lockControlsOnStepTransitions = true;

        /// <summary>
        /// The last entry is never played as a step; reaching its index completes the tutorial, and
        /// its tip becomes the closing tip.
        /// </summary>
        [Tooltip("The details of each tutorial step.")]
        public StepDetails[] steps = new StepDetails[3];

        [FoldoutGroup("References")]
        [Tooltip("The hint to show for each piece launch during the tutorial.")]
        [Required]
        public GameObject launchHint;

        [FoldoutGroup("References")]
        [LabelText("    Text")]
        [Tooltip("The text to show the hint for each piece launch during the tutorial.")]
        [Required]
        public Text launchHintText;

        [FoldoutGroup("References")]
        [LabelText("    Drop Zone")]
        [Required]
        [SceneObjectsOnly]
        public GameObject dropZone;

        int currentStep;
        /// <summary>
        /// Failures on the current step, reset on each completion; OnPieceFell switches from the
        /// life-lost tip to the first step's tip once this reaches 2.
        /// </summary>
        int currentStepAttempts;

        void Awake()
        {
            if (Player.Instance.data.hasCompletedTutorial)
                Destroy(gameObject);
        }

        void OnEnable()
        {
            // Controls stay off until Show runs, 2.5 seconds after the game starts.
            Board.instance.controls.enabled = false;
            EventManager.Instance.OnGameStarted += OnGameStarted;
            EventManager.Instance.OnGamePaused += OnGamePaused;
            EventManager.Instance.OnGameResumed += OnGameResumed;
            EventManager.Instance.OnGameRestarted += OnGameRestarted;
            EventManager.Instance.OnPieceReleased += OnPieceReleased;
            EventManager.Instance.OnPieceFell += OnPieceFell;
            EventManager.Instance.OnPerfectLine += OnPerfectLine;
        }

        void OnDisable()
        {
            EventManager.Instance.OnGameStarted -= OnGameStarted;
            EventManager.Instance.OnGamePaused -= OnGamePaused;
            EventManager.Instance.OnGameResumed -= OnGameResumed;
            EventManager.Instance.OnGameRestarted -= OnGameRestarted;
            EventManager.Instance.OnPieceReleased -= OnPieceReleased;
            EventManager.Instance.OnPieceFell -= OnPieceFell;
            EventManager.Instance.OnPerfectLine -= OnPerfectLine;
        }

        void OnGameStarted()
        {
            Timing.CallDelayed(2.5f, Show);
        }

        void OnGamePaused()
        {
            // The last index is the completion entry, which has no launch hint of its own to hide
            // or restore.
            if (currentStep < steps.Length - 1)
                HideLaunchHint();
        }

        void OnGameResumed()
        {
            if (currentStep < steps.Length - 1)
                ShowLaunchHint(steps[currentStep].hint, steps[currentStep]);
        }

        void OnGameRestarted()
        {
            if (!Player.Instance.data.hasCompletedTutorial)
                Player.Instance.data.perfectLines = 0; // reset perfect lines count every new game
        }

        void OnPieceReleased(GamePiece piece)
        {
            // Copied so that the delayed check judges the step active at release, even if
            // currentStep changes before the piece stops moving.
            int step = currentStep;
            Board.instance.controls.enabled = false; // force the player to wait for the drop

            // The outcome is decided only once the piece stops moving; lines are recalculated
            // first so that lines[0] reflects where it settled.
            piece.ExecuteWhenStopMoving(0.5f, () =>
            {
                if (Board.instance == null || Board.instance.Pieces == null) // in case a restart happens
                    return;

                piece.CalculateLines();

                // Step 3 only needs the piece to settle on a line above 1.
                if (step == 3)
                {
                    if (piece.lines[0] > 1)
                        OnStepCompleted(3);
                    else
                        OnStepFailed();
                }
                else if (step == 2 && !piece.HasFell)
                    OnStepFailed();
                else if (piece.isPerfectlyPlaced && piece.lines[0] == steps[step].landingLine)
                {
                    // Steps that require a perfect line are completed by OnPerfectLine instead, so
                    // a perfectly placed piece on such a step does nothing here.
                    if (!steps[step].shouldMakePerfectLine)
                    {
                        // A step 2 piece must also end left of x = -4.85 in the board's local
                        // space.
                        if (step == 2 && piece.transform.localPosition.x > -4.85f)
                            OnStepFailed();
                        else
                            OnStepCompleted(step);
                    }
                }
                else if (step == 2)
                    currentStep++;
                else
                    OnStepFailed();
            });

            // Runs at release, before the delayed check: a step 2 piece already left of -4.83 is
            // moved to -4.88, past the -4.85 limit checked above.
            if (step == 2 && piece.transform.localPosition.x < -4.83f)
                piece.SetX(-4.88f);
        }

        void OnPieceFell(GamePiece piece)
        {
            // On step 2 a falling piece is the goal, so it completes the step; the decrement
            // undoes the increment made by OnStepCompleted, and the release handler can advance
            // currentStep afterwards.
            if (currentStep == 2)
            {
                OnStepCompleted(2);
                currentStep--;
            }
            else if (currentStepAttempts < 2)
                GameTip.ShowLifeLostTip();
            else
                ShowTip(0, GameTip.ShowMode.Alert);
        }

        void OnPerfectLine(int line)
        {
            // Only the step being played can be completed this way, and only by a perfect line on
            // its landingLine.
            if (steps[currentStep].shouldMakePerfectLine && steps[currentStep].landingLine == line)
                OnStepCompleted(currentStep);
        }

        /// <summary>
        /// The launcher's upcoming piece and the next-piece indicator are set from steps[1], the
        /// size that is presented when step 0 completes.
        /// </summary>
        void Show()
        {
            currentStep = 0;
            ShowLaunchHint(steps[0].hint, steps[0]);
            ShowTip(0, GameTip.ShowMode.Default);

            PieceLauncher.instance.upcomingPieceScale = steps[1].pieceSize;
            PieceLauncher.instance.nextPieceIndicator.Display(steps[1].pieceSize);

            Board.instance.controls.enabled = true;
        }

        void OnStepCompleted(int step)
        {
            if (!steps[step].shouldMakePerfectLine && steps[step].HasCompletionMessage)
            {
                ShowCenterMessage(step);

                if (steps[step].playCompletionSound)
                    SFX.Play(Board.instance.perfectLineSound.clip, Board.instance.perfectLineSound.output, Board.instance.perfectLineSound.volume, Board.instance.perfectLineSound.pitch + Board.instance.perfectLinePitchChangePerStreak);
            }

            // With three entries, completing step 0 presents a steps[1]-sized piece now and shows
            // steps[2]'s size in the next-piece indicator two seconds later.
            PieceLauncher.instance.PresentNewPiece(steps[step + 1].pieceSize);

            Timing.CallDelayed(2, () =>
            {
                if (step + 2 < steps.Length)
                    PieceLauncher.instance.nextPieceIndicator.Display(steps[step + 2].pieceSize);
            });

            if (steps[step + 1].launcherStartDirection != 0)
                PieceLauncher.instance.currentDirection = steps[step + 1].launcherStartDirection;

            // The current hint is hidden at once and the next entry's hint appears two seconds
            // later, while the next tip follows after 0.175 seconds.
            HideLaunchHint();

            Timing.CallDelayed(2.0f, () =>
                ShowLaunchHint(steps[step + 1].hint, steps[step + 1])
            );

            GameTip.Instance?.Hide();

            Timing.CallDelayed(0.175f, () =>
            {
                ShowTip(step + 1, GameTip.ShowMode.Alert);
            });

            // The event name is 1-based: completing step 0 sends tutorial_step1_complete.
            DropnUpAnalytics.SendEvent("tutorial_step" + (step + 1) + "_complete", new Parameter("attemps", currentStepAttempts));

            Board.instance.controls.enabled = true;

            currentStep++;
            currentStepAttempts = 0;

            // With three entries, completing step 1 moves currentStep to 2 and ends the tutorial,
            // while completing step 0 only starts the transition effect.
            if (currentStep == steps.Length - 1)
                OnTutorialCompleted();
            else
            {
                CameraManager.Instance.SetBlur(true, true);
                // The transition blurs the camera and halves the time scale; both are restored
                // after the completed step's slowMotionDuration, and locked controls come back
                // after 0.5 seconds.
                Time.timeScale = 0.5f;

                if (lockControlsOnStepTransitions)
                    Board.instance.controls.enabled = false;

                Timing.CallDelayed(0.5f, () =>
                {
                    Board.instance.controls.enabled = true;
                });

                Timing.CallDelayed(steps[step].slowMotionDuration, () =>
                {
                    Time.timeScale = 1;
                    CameraManager.Instance.SetBlur(false, true);
                });
            }
        }

        void OnStepFailed()
        {
            currentStepAttempts++;
            // Each failure rewinds the launch at no cost and shows the failure hint for two
            // seconds before the step's own hint returns.
            RewindPowerup.Instance.ActivateForFree();

            if (RewindPowerup.Instance.LaunchingPiece != null && !RewindPowerup.Instance.LaunchingPiece.piece.HasFell)
                ShowTip(0, GameTip.ShowMode.Alert);

            ShowLaunchHint(failureHint, steps[currentStep]);

            // currentStep is read when the delay ends, so the hint shown is that of the step
            // active at that moment.
            Timing.CallDelayed(2.0f, () => 
                ShowLaunchHint(steps[currentStep].hint, steps[currentStep])
            );

            // Only step 0 slows the launcher, by 7.5% per failure while the factor is above 0.69:
            // starting at 1.0 it goes 0.925, 0.856, 0.791, 0.732 and stops at about 0.677.
            if (currentStep == 0 && PieceLauncher.instance.SpeedFactor > 0.69f)
                PieceLauncher.instance.SpeedFactor *= 0.925f;

            Board.instance.controls.enabled = true;
        }

        void OnTutorialCompleted()
        {
            Debug.Log("Completing tutorial");

            if (launchHint != null)
                Destroy(launchHint);

            // Only the release and perfect-line handlers are dropped here; the others stay
            // subscribed until OnDisable, so pauses and fallen pieces still reach this object
            // during the closing sequence.
            EventManager.Instance.OnPieceReleased -= OnPieceReleased;
            EventManager.Instance.OnPerfectLine -= OnPerfectLine;
            // With this flag set, the next Awake destroys the tutorial and TowerPreBuilder picks a
            // random tower instead of tutorialTower.
            Player.Instance.data.hasCompletedTutorial = true;
            
            if (GameTip.Instance != null)
                GameTip.Instance.Hide();

            Debug.Log("Scheduling tutorial complete messages");
            
            // After 2.1 seconds come the completion sound, two seconds of particles, the last
            // entry's tip and then the completion messages; the score becomes completionScore only
            // after those messages end.
            Timing.CallDelayed(2.1f, () =>
            {
                SFX.Play(SFX.Global.TutorialCompleted);

                if (showParticlesOnCompletion && HighscoreParticles.Instance)
                {
                    HighscoreParticles.Instance.Play();
                    Timing.CallDelayed(2.0f, () =>
                    {
                        if (HighscoreParticles.Instance)
                            HighscoreParticles.Instance.Stop();
                    });
                }

                Debug.Log("Showing tutorial completion tip");
                ShowTip(steps.Length - 1, GameTip.ShowMode.Beat);

                Debug.Log("Showing tutorial completion messages");
                GameIntro.Show(new GameIntro.Message[]
                {
                    new GameIntro.Message(I2.Loc.ScriptLocalization.Tutorial_Complete.Message, 21, 2.0f),
                    new GameIntro.Message(I2.Loc.ScriptLocalization.Tutorial_Complete.Message, 21, 2.0f)
                },
                () =>
                {
                    Debug.Log("Tutorial completion messages shown");
                    Board.instance.Score = completionScore;

                    Timing.CallDelayed(0.35f, () =>
                    {
                        // 0.35 seconds after the score is set, the next-goal and Go messages play,
                        // and 0.25 seconds after they end the object destroys itself.
                        GameIntro.Show(new GameIntro.Message[]
                        {
                            new GameIntro.Message(I2.Loc.ScriptLocalization.Tutorial_Complete.Next_Goal, 21, 2.75f),
                            new GameIntro.Message(I2.Loc.ScriptLocalization.Message.Go, 35)
                        },
                        () =>
                        {
                            Timing.CallDelayed(0.25f, () =>
                            {
                                Debug.Log("Next goals on tutorial completion shown");
                                
                                // The tip is hidden only if it still shows the closing tip's
                                // title, so a tip shown by other code in the meantime stays up.
                                if (GameTip.Instance != null && GameTip.IsShowing && GameTip.Instance.title.text.Equals(I2.Loc.LocalizationManager.GetTranslation(steps[steps.Length - 1].tipTitle)))
                                    GameTip.Instance.Hide();
                                
                                Destroy(gameObject);
                            });
                        });
                    });
                });
            });

            // Fired immediately, before any part of the delayed closing sequence runs.
            EventManager.Trigger_OnTutorialCompleted();
        }

        void ShowTip(int step, GameTip.ShowMode mode)
        {
            // Entries with enableTip off show nothing; tipTitle and tipDescription are translation
            // term IDs.
            if (steps[step].enableTip)
                GameTip.Show(I2.Loc.LocalizationManager.GetTranslation(steps[step].tipTitle), I2.Loc.LocalizationManager.GetTranslation(steps[step].tipDescription), mode);
        }

        void ShowCenterMessage(int step)
        {
            // With no blinks the message is shown once for the step's slowMotionDuration;
            // otherwise blinks + 1 messages split that duration, so 2 blinks over 1.5 seconds give
            // three 0.5 second messages.
            if (steps[step].completionMessageBlinks == 0)
                InGameMenu.ShowTextAt(I2.Loc.LocalizationManager.GetTranslation(steps[step].completionMessage), Board.instance.CenteredMessagePosition, 21, true, steps[step].slowMotionDuration, 0.0f, 1.1f);
            else
            {
                int messageCount = steps[step].completionMessageBlinks + 1;
                float messageDuration = steps[step].slowMotionDuration / messageCount;
                GameIntro.Message[] messages = new GameIntro.Message[messageCount];

                for (int i = 0; i < messageCount; i++)
                    messages[i] = new GameIntro.Message(I2.Loc.LocalizationManager.GetTranslation(steps[step].completionMessage), 21, messageDuration);

                GameIntro.Show(messages);
            }
        }

        /// <summary>
        /// Each reference is checked on its own, so missing ones are skipped; Left and Right map to
        /// the middle-left and middle-right anchors, and any other alignment maps to middle-center.
        /// </summary>
        public void ShowLaunchHint(string textTermID, StepDetails details)
        {
            if (launchHint != null)
            {
                launchHint.SetActive(true);
                launchHint.transform.localPosition = details.hintPosition;
            }

            if (launchHintText != null)
            {
                launchHintText.text = I2.Loc.LocalizationManager.GetTranslation(textTermID);

                switch (details.hintAlignment)
                {
                    case TextAlignment.Left: launchHintText.alignment = TextAnchor.MiddleLeft; break;
                    case TextAlignment.Right: launchHintText.alignment = TextAnchor.MiddleRight; break;
                    default: launchHintText.alignment = TextAnchor.MiddleCenter; break;
                }

                ObjectManager.SetX(launchHintText.gameObject, details.hintOffsetX);
            }

            if (dropZone != null)
            {
                dropZone.transform.localPosition = details.dropZonePosition;
                dropZone.transform.localScale = details.dropZoneScale;
            }
        }

        public void HideLaunchHint()
        {
            if (launchHint != null)
                launchHint.SetActive(false);
        }
    }
}

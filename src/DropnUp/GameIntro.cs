/*
 * Plays the intro messages at the start of each game. When the game starts, the "Pre-Game Menu"
 * scene is loaded additively. Once it has loaded, the intro runs only if the tutorial is complete
 * and either no game has been played this session or the session best is below showUntilScore.
 * Show starts the _TransitionMessages coroutine, which hides the pre-game UI, builds default
 * messages if none are set, and fades in a copy of messageTemplate for each message. Afterwards it
 * invokes the callback, fires the intro-ended event and marks the tutorial as shown.
 * releaseStarted records whether a piece was launched during the intro, and the completion
 * callback uses it to choose which menu to restore.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Sirenix.OdinInspector;
using UnityEngine.SceneManagement;
using I2.Loc;
using MEC;
using Fennevo;

namespace DropnUp
{
    public class GameIntro : MonoBehaviour
    {
        public static GameIntro Instance { get; private set; }
        /// <summary>
        /// True while the message sequence runs. Cleared when the sequence finishes or when
        /// OnGameStarted skips the instructions.
        /// </summary>
        public static bool IsShowing { get; private set; }

        #region Designer Variables
        [TooltipAttribute("The session score to keep showing the tutorial until reached")]
        [MinValue(0)]
        public int showUntilScore = 10;
        [Range(-1f, 1f)]
        public float intervalPerInstruction = -0.25f;
        [Required]
        public Text messageTemplate;
        [TooltipAttribute("The list of messages to show as the game intro."), HideInInspector]
        public Message[] messages;
        #endregion

        bool ShowInstructions =>
            (Session.Instance.data.gamesPlayed == 0 || Session.Instance.data.bestScore < showUntilScore) &&
            Player.Instance.data.hasCompletedTutorial;

        RawImage Shadow =>
            InGameMenu.Instance != null ? InGameMenu.Instance.gameplayMessageShadow : null;

        #region Private Variables
        NextPieceIndicator nextPieceIndicator;
        /// <summary>
        /// The indicator size captured before the intro sets it to 0, so it can be restored
        /// afterwards.
        /// </summary>
        int nextPieceSize;

        bool releaseStarted;
        #endregion

        void Awake()
        {
            Instance = this;
        }

        void OnEnable()
        {
            EventManager.Instance.OnGameStarted += OnGameStarted;
            PieceLauncher.onReleaseStart += OnReleaseStart;
        }

        void OnDisable()
        {
            EventManager.Instance.OnGameStarted -= OnGameStarted;
            PieceLauncher.onReleaseStart -= OnReleaseStart;
        }

        void OnGameStarted()
        {
            releaseStarted = false;
            // The indicator lookup runs only while the cached reference is null. The rest of the
            // logic waits for the additive scene load to finish.
            SceneManager.LoadSceneAsync("Pre-Game Menu", LoadSceneMode.Additive).completed += (async) => {
                nextPieceIndicator = nextPieceIndicator ?? FindObjectOfType<NextPieceIndicator>();
                nextPieceSize = nextPieceIndicator.displayingSize;

                if (ShowInstructions)
                {
                    Show(onCompleted: () => {
                        // If a piece was launched during the intro, the in-game menu is shown.
                        // Otherwise the pre-game UI and the saved indicator size are restored.
                        if (!releaseStarted)
                        {
                            nextPieceIndicator.Display(nextPieceSize);
                            PreGameMenu.Instance.ShowUI();
                        }
                        else
                        {
                            InGameMenu.Show();
                        }

                        // Controls are re-enabled on both branches once the intro ends.
                        Board.instance.controls.enabled = true;
                    });
                }
                else
                {
                    InGameMenu.Hide(true);
                    PreGameMenu.Instance.ShowUI();
                    nextPieceIndicator.Display(nextPieceSize);

                    IsShowing = false;
                }
            };
        }

        void OnReleaseStart()
        {
            releaseStarted = true;
        }

        public static void Show(Message[] messages = null, Action onCompleted = null)
        {
            if (Instance == null)
            {
                // Without an instance the callback still runs at once, so callers proceed.
                onCompleted?.Invoke();
                return;
            }

            // A null argument keeps the messages shown before.
            if (messages != null)
                Instance.messages = messages;

            // CancelWith stops the sequence together with this GameObject.
            Timing.RunCoroutine(Instance._TransitionMessages(onCompleted).CancelWith(Instance.gameObject));
        }

        IEnumerator<float> _TransitionMessages(Action onCompleted)
        {
            // A board that is not running ends the sequence without invoking the callback.
            if (!Board.instance.isRunning)
                yield break;

            IsShowing = true;

            if (PreGameMenu.Instance != null)
            {
                PreGameMenu.HideUI();
                // The indicator is set to size 0 for the intro. OnGameStarted restores the
                // captured size.
                nextPieceIndicator.Display(0);
            }

            if (messages == null || messages.Length == 0)
            {
                var smallAchievement = Player.Instance.data.achievements.warmingUp;

                // Until the warming-up achievement is complete and the best score has reached its
                // goal, the intro asks for that goal. After that it points to the next rank.
                if (!smallAchievement.isCompleted || Player.Instance.data.score.best < smallAchievement.goal)
                {
                    messages = new Message[]
                    {
                        new Message(ScriptLocalization.Message.Earn_N_Points
                            .Replace("{[points]}", $"{smallAchievement.goal}"), 21),
                        new Message(ScriptLocalization.Message.In_a_single_game, 21),
                        new Message(ScriptLocalization.Message.Go, 35),
                    };
                }
                else
                {
                    messages = new Message[]
                    {
                        new Message(ScriptLocalization.Intro_Next_Rank.Message_1.Replace("{[name]}", RanksManager.NextRankName ?? ""), 21),
                        new Message(ScriptLocalization.Intro_Next_Rank.Message_2.Replace("{[goal]}", $"{RanksManager.NextRank.goal}"), 21),
                        new Message(ScriptLocalization.Message.Go, 35),
                    };
                }
            }

            for (var a = 0; a < messages.Length; a++)
            {
                if (!Board.instance.isRunning || messageTemplate == null)
                    yield break;

                // Each message is a new copy of the template under the template's parent, so the
                // template itself is never changed.
                var message = Instantiate(
                    messageTemplate,
                    Board.instance.CenteredMessagePosition,
                    Quaternion.identity,
                    messageTemplate.transform.parent
                );
                message.name = $"Message #{a}";
                message.tag = "Gameplay Message";
                message.text = messages[a].text;
                message.fontSize = messages[a].size;
                InAnimator.Instance.FadeInOut(message.gameObject, messages[a].duration, onTransitionEnd: () => {
                    Destroy(message.gameObject);
                });

                if (Shadow != null)
                {
                    Shadow.gameObject.SetActive(true);
                    // The shadow fades back to its own current alpha and is hidden when its fade
                    // ends.
                    InAnimator.Instance.FadeInOut(Shadow.gameObject, messages[a].duration, Shadow.color.a, () => {
                        Shadow.gameObject.SetActive(false);
                    });
                }

                yield return Timing.WaitForSeconds(messages[a].duration + intervalPerInstruction);
            }

            // The callback runs first, then the event, then the session flag, and only then is
            // IsShowing cleared.
            onCompleted?.Invoke();

            EventManager.Trigger_OnGameIntroEnded();
            Session.Instance.HasShownTutorial();

            IsShowing = false;
        }

        [Serializable]
        public struct Message
        {
            public string text;
            public int size;
            [Range(0, 5)]
            public float duration;

            /// <summary>
            /// The duration defaults to 2 seconds, which is what every built-in message uses.
            /// </summary>
            public Message(string text, int size, float duration = 2)
            {
                this.text = text;
                this.size = size;
                this.duration = duration;
            }
        }
    }
}

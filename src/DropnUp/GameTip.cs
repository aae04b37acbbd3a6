/*
 * Shows one animated tip panel with a localized title and description. Show defers its work to the
 * next frame. It hides the rewind powerup and remembers to bring it back, then places the panel
 * according to how far the board has descended. It fires the show trigger and, for Alert or Beat,
 * an emphasis trigger. A tip is hidden on pause, on a board descent once it has been visible long
 * enough, or after a given number of piece releases. Game completion deactivates the panel. Seen
 * tips are added to the player's tipsSeen list, and the extra-life and theme handlers unsubscribe
 * after they first fire.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Sirenix.OdinInspector;
using MEC;
using I2.Loc;
using Fennevo;

namespace DropnUp
{
    [RequireComponent(typeof(Animator))]
    public class GameTip : MonoBehaviour
    {
        public static GameTip Instance { get; private set; }
        public static bool IsShowing { get; private set; }
        /// <summary>
        /// Returns the player's list itself, so the Add calls below change the saved player data.
        /// </summary>
        public static List<Tip> TipsShown => Player.Instance.data.tipsSeen;
        public static bool HasShownTip(Tip tip) { return TipsShown.Contains(tip); }

        /// <summary>
        /// Depends only on the theme-unlocked tip having been seen.
        /// </summary>
        public static bool HasShownGameplayTips => HasShownTip(Tip.ThemeUnlocked);

        #region Designer Variables
        [FoldoutGroup("References")]
        [Required]
        public Text title;
        [FoldoutGroup("References")]
        [Required]
        public Text description;
        [FoldoutGroup("References"), Required]
        public GameObject background;
        [FoldoutGroup("Life Lost")]
        [LabelText("Title"), TooltipAttribute("The translation term ID for the life lost tip title.")]
        public string lifeLostTitle = "Title/Careful";
        [FoldoutGroup("Life Lost")]
        [LabelText("Description"), TooltipAttribute("The translation term ID for the life lost tip description.")]
        public string lifeLostDescription = "Tip/Life Lost";
        [FoldoutGroup("Extra Life")]
        [LabelText("Title"), TooltipAttribute("The translation term ID for the extra life tip title.")]
        public string extraLifeTitle = "Title/Extra Life Tip";
        [FoldoutGroup("Extra Life")]
        [LabelText("Description"), TooltipAttribute("The translation term ID for the extra life tip description.")]
        public string extraLifeDescription = "Tip/Extra Life";
        [FoldoutGroup("Theme Unlocked")]
        [LabelText("Title"), TooltipAttribute("The translation term ID for the unlocked theme tip title.")]
        public string themeUnlockedTitle = "Message/Amazing";
        [FoldoutGroup("Theme Unlocked")]
        [LabelText("Description"), TooltipAttribute("The translation term ID for the unlocked theme tip description.")]
        public string themeUnlockedDescription = "Tip/Theme Unlocked";
        [TooltipAttribute("The default Y position of the tip.")]
        public float defaultPosition = -217f;
        [TooltipAttribute("The Y position of the tip after the board has descended.")]
        public float positionAfterBoardDescends = -260.75f;
        [TooltipAttribute("Whether to automatically hide any visible tip if the board descends.")]
        public bool hideOnBoardDescend = true;
        [ShowIf("hideOnBoardDescend")]
        [LabelText("    Min Time Visible"), TooltipAttribute("The minimum time to elapse after showing the tip to allow to automatically hide when the board descends.")]
        public float minHideOnBoardDescendTime = 2.5f;
        #endregion

        /// <summary>
        /// Zero while hidden, because Hide resets showTime. Uses scaled Time.time.
        /// </summary>
        public float TimeVisible => showTime != 0 ? Time.time - showTime : 0;

        Animator animator;
        float showTime;
        /// <summary>
        /// Records whether the rewind powerup was visible when the tip appeared. Hide uses it to
        /// decide whether to show the powerup again.
        /// </summary>
        bool showPowerupsOnHide;
        /// <summary>
        /// Count of remaining piece releases. OnPieceReleased hides the tip when it reaches zero.
        /// </summary>
        int piecesLeftToHide;

        void Awake()
        {
            Instance = this;
        }

        void Start()
        {
            animator = GetComponent<Animator>();
        }

        #region MonoBehaviour
        void OnEnable()
        {
            EventManager.Instance.OnGamePaused += OnGamePaused;
            EventManager.Instance.OnGameCompleted += OnGameCompleted;
            EventManager.Instance.OnBoardMoved += OnBoardMoved;
            // Tips already seen are never subscribed, so each of these fires at most once per
            // player.
            if (!HasShownTip(Tip.ThemeUnlocked))
            {
                EventManager.Instance.OnAchievementCompleted += OnAchievementCompleted;
            }
            if (!HasShownTip(Tip.ExtraLife))
            {
                EventManager.Instance.OnExtraLife += OnExtraLife;
            }
        }

        void OnDisable()
        {
            EventManager.Instance.OnGamePaused -= OnGamePaused;
            EventManager.Instance.OnGameCompleted -= OnGameCompleted;
            EventManager.Instance.OnBoardMoved -= OnBoardMoved;
            // Removed here even though it is added only by HideOnPieceRelease.
            EventManager.Instance.OnPieceReleased -= OnPieceReleased;
            EventManager.Instance.OnAchievementCompleted -= OnAchievementCompleted;
            EventManager.Instance.OnExtraLife -= OnExtraLife;
        }

        void OnGamePaused()
        {
            Hide();
        }

        void OnGameCompleted(int score, int lineReached, float gameDuration)
        {
            // Checks whether the Unity object still exists before touching it, because the handler
            // can run after destruction.
            if (this != null)
                gameObject.SetActive(false);
        }

        void OnBoardMoved(float changeY)
        {
            // Only downward moves count. With a 2.5 s minimum, a tip shown 1 s earlier stays
            // visible.
            if (hideOnBoardDescend && changeY < 0 && TimeVisible >= minHideOnBoardDescendTime)
            {
                Hide();
            }
        }
        #endregion


        #region Tips Triggers
        void OnExtraLife()
        {
            Show(
                LocalizationManager.GetTranslation(extraLifeTitle),
                LocalizationManager.GetTranslation(extraLifeDescription),
                mode: ShowMode.Beat
            );
            Player.Instance.data.tipsSeen.Add(Tip.ExtraLife);
            EventManager.Instance.OnExtraLife -= OnExtraLife;
            // Besides the usual pause and descent rules, this tip hides after two more piece
            // releases.
            HideOnPieceRelease(2);
        }

        void OnPieceReleased(GamePiece piece)
        {
            // Hides exactly when the count reaches zero, then unsubscribes so further releases
            // stop decrementing.
            piecesLeftToHide--;

            if (piecesLeftToHide == 0)
            {
                Hide();
                EventManager.Instance.OnPieceReleased -= OnPieceReleased;
            }
        }

        void OnAchievementCompleted(string achievement)
        {
            Show(
                LocalizationManager.GetTranslation(themeUnlockedTitle),
                LocalizationManager.GetTranslation(themeUnlockedDescription),
                mode: ShowMode.Beat
            );
            Player.Instance.data.tipsSeen.Add(Tip.ThemeUnlocked);
            // No piece-release hiding is set up here, so this tip stays until a pause or a descent
            // hides it.
            EventManager.Instance.OnAchievementCompleted -= OnAchievementCompleted;
        }

        public enum Tip
        {
            LifeLost, ExtraLife, ThemeUnlocked, MainMenu
        }
        #endregion


        #region Public Methods
        public enum ShowMode
        {
            Default, Alert, Beat
        }

        public static void Show(string title, string description, ShowMode mode, float position = -1)
        {
            // Everything, including setting IsShowing, happens one frame later. Code that checks
            // IsShowing right after calling Show still sees the old value.
            System.RunOnNextFrame(() => {
                if (Instance == null)
                    return;

                Instance.showPowerupsOnHide = RewindPowerup.IsShowing;
                if (RewindPowerup.IsShowing)
                {
                    RewindPowerup.Instance.Hide();
                }

                // A position of -1 means automatic placement. With exactly one line descended, the
                // panel moves by half the gap: from -217 toward -260.75, the portion is -43.75 and
                // -21.875 is passed to MoveY.
                if (position != -1)
                {
                    Instance.gameObject.SetY(position);
                }
                else if (Board.instance != null && Board.instance.LinesDescended > 1)
                {
                    Instance.gameObject.SetY(Instance.positionAfterBoardDescends);
                }
                else if (Board.instance != null && Board.instance.LinesDescended > 0)
                {
                    var portion = Mathf.Abs(Instance.transform.localPosition.y) - Mathf.Abs(Instance.positionAfterBoardDescends);
                    Instance.gameObject.MoveY(portion / 2f);
                }
                else
                {
                    Instance.gameObject.SetY(Instance.defaultPosition);
                }

                Instance.title.text = title;
                Instance.description.text = description;
                // The text is replaced even while a tip is showing, but the show animation only
                // starts from hidden.
                if (!IsShowing)
                {
                    Instance.animator.SetTrigger("show");

                    // The background appears only with no board or after more than one line has
                    // descended. It fades in after 0.4 s if the tip is still showing.
                    if (Board.instance == null || Board.instance.LinesDescended > 1)
                    {
                        Timing.CallDelayed(0.4f, () => {
                            if (IsShowing)
                            {
                                Instance.background.SetActive(true);
                                InAnimator.Instance.FadeIn(Instance.background, duration: 0.35f);
                            }
                        });
                    }
                }

                if (!mode.Equals(ShowMode.Default))
                {
                    // IsShowing still holds its value from before this call. An already visible
                    // panel gets the trigger immediately, and a new one waits 0.4 s for the show
                    // animation.
                    Timing.CallDelayed(IsShowing ? 0 : 0.4f, () => {
                        if (IsShowing && Instance != null)
                        {
                            Instance.animator.SetTrigger(mode.Equals(ShowMode.Alert) ? "alert" : "beat");
                        }
                    });
                }

                // Set before the delayed callbacks run, so their checks pass unless Hide runs in
                // between.
                IsShowing = true;
                Instance.showTime = Time.time;
            });
        }

        [ButtonGroup("Hide", 1), Button("Hide", ButtonSizes.Medium)]
        public void Hide()
        {
            // Also skips when the Unity object has been destroyed.
            if (gameObject == null || !IsShowing)
                return;

            IsShowing = false;
            showTime = 0;
            background.SetActive(false);
            animator.SetTrigger("hide");

            if (showPowerupsOnHide)
            {
                // The powerup returns after the 0.4 s hide animation.
                Timing.CallDelayed(0.4f, RewindPowerup.Show);
            }
        }

        public void HideOnPieceRelease(int piecesToRelease)
        {
            if (Instance == null)
                return;
            // A new call resets the count. Removing before adding keeps the handler subscribed
            // only once.
            piecesLeftToHide = piecesToRelease;

            EventManager.Instance.OnPieceReleased -= OnPieceReleased;
            EventManager.Instance.OnPieceReleased += OnPieceReleased;
        }

        public static void ShowLifeLostTip()
        {
            if (Instance == null)
                return;

            Show(
                LocalizationManager.GetTranslation(Instance.lifeLostTitle),
                LocalizationManager.GetTranslation(Instance.lifeLostDescription),
                mode: ShowMode.Alert
            );
            // Shown and timed on every call, but recorded as seen only the first time.
            Instance.HideOnPieceRelease(2);

            if (!HasShownTip(Tip.LifeLost))
            {
                Player.Instance.data.tipsSeen.Add(Tip.LifeLost);
            }
        }

        public static void Alert()
        {
            // Does nothing unless a tip is visible.
            if (IsShowing)
                Instance.animator.SetTrigger("alert");
        }
        #endregion
    }
}

/*
 * Runs the pre-game menu, loaded as an additive scene with a single Instance. Start hides the
 * instructions that don't fit the player's progress, shows the background hint once, and starts
 * the background colour transition. The first piece release stops the transition, shows the
 * in-game menu unless the intro is showing, and closes this menu. Show reuses the existing
 * instance or loads the scene. Close shows the banner again one second later.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Fennevo;
using System;
using MEC;
using Sirenix.OdinInspector;

namespace DropnUp
{
    public class PreGameMenu : Menu
    {
        public static PreGameMenu Instance;

        /// <summary>
        /// The empty handler lets onShow be invoked with no subscribers.
        /// </summary>
        public static event Action onShow = () => { };

        [FoldoutGroup("Theme")]
        [ToggleLeft] public bool enableBackgroundTransition = true;
        [FoldoutGroup("Theme")]
        [Range (0.034f, 1f)]
        [ShowIf("enableBackgroundTransition", true)]
        [Tooltip("The number of seconds between each background transition step.")]
        public float backgroundSpeed = 0.034f;

        [FoldoutGroup("References")]
        [Required]
        public CanvasGroup canvasGroup;
        [FoldoutGroup("References")]
        [Required]
        public GameObject backgroundHint;
        [FoldoutGroup("References")]
        [Required]
        public GameObject backgroundInstruction;
        [FoldoutGroup("References")]
        [Required]
        public GameObject rewindInstruction;
        [FoldoutGroup("References")]
        [Required]
        public GameObject rotateInstruction;

        public override string MenuName { get { return "Pre-Game Menu"; } }

        void Awake()
        {
            Instance = this;

        }

        void Start ()
        {
            Initialize ("Camera - After");

            // Rotate and rewind instructions show only once the tutorial is done or power-ups are
            // owned.
            if (!Player.Instance.data.hasCompletedTutorial) { rotateInstruction.SetActive (false); }
            if (!Player.Instance.data.hasPowerUps) { rewindInstruction.SetActive (false); }

            // The hint replaces the instruction only until the player-prefs key
            // "usedBackgroundButton" exists, and only after the tutorial.
            if (!PlayerPrefs.HasKey ("usedBackgroundButton") && Player.Instance.data.hasCompletedTutorial)
            {
                backgroundHint.SetActive (true);
                backgroundInstruction.SetActive (false);

            }

            // The UI starts invisible until ShowUI fades it in.
            canvasGroup.alpha = 0f;
            OnShow();
        }

        protected void OnEnable()
        {
            base.OnEnable ();
            PieceLauncher.onReleaseStart += OnReleaseStart;
            
        }

        protected void OnDisable()
        {
            base.OnDisable();
            PieceLauncher.onReleaseStart -= OnReleaseStart;
        }

        void OnDestroy()
        {
            Instance = null;
        }

        public void ShowUI()
        {
            // Fades in over 0.35 seconds to full alpha and hides the banner while the menu shows.
            InAnimator.Instance.FadeIn(canvasGroup, 0.35f, 1f);
            AdsManager.Instance.HideBanner();
            onShow();
        }

        public static void HideUI()
        {
            if (Instance == null || Instance.canvasGroup == null)
            {
                return;
            }

            Instance.canvasGroup.alpha = 0f;
        }

        void OnShow ()
        {
            if (Player.Instance.data.hasCompletedTutorial)
            {
                // The predicate stops the transition once this component is destroyed, which
                // Unity's null check reports, or once the transition is turned off.
                DynamicGradient.TransitionBackground (backgroundSpeed, 0.45f, () => this == null || !enableBackgroundTransition);
            }

        }
            

        void OnReleaseStart ()
        {
            // Clearing this flag makes the background transition's stop predicate true.
            enableBackgroundTransition = false;

            if (!GameIntro.IsShowing)
            {
                InGameMenu.Show();
            }
                
            // The handler removes itself so a later release cannot close the menu again.
            PieceLauncher.onReleaseStart -= OnReleaseStart;

            Close (); 
        }

        public static void Show ()
        {
            if (Instance != null)
            {
                Instance.fadeInOutCanvas.alpha = 1f;
                Instance.enableBackgroundTransition = true;
                Instance.OnShow();
                // Calling OnEnable by hand subscribes to the release event again for a reused
                // instance.
                Instance.OnEnable();
            }
            else
            {
                // Loading the scene creates a new instance, whose Awake sets Instance and whose
                // Start shows the menu.
                SceneManager.LoadSceneAsync ("Pre-Game Menu", LoadSceneMode.Additive);
            }
        }

        public static void Close ()
        {
            // The banner is scheduled even when no instance exists.
            MEC.Timing.CallDelayed(1f, () =>
            {
                AdsManager.Instance.ShowBanner();
                
            });

            if (Instance == null)
            {
                return;
            }
            
            // Calls the inherited instance Close(bool), not this static method.
            Instance.Close(true);
        }
    }
}

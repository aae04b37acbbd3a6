/*
 * Acts as the game's central singleton. It exposes the build version and the three cameras, and
 * runs a queue of delayed actions one at a time in Update. Start authenticates game services, and
 * the auth callback loads the game scene. First-time players start a game straight away. Other
 * players get a splashscreen that limits what the cameras render and fades a canvas in and out
 * while the main menu loads additively. The menu is revealed only after both finish.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MEC;
using System;
using Fennevo;
using Sirenix.OdinInspector;
using CodeStage.AntiCheat.Detectors;
using UnityEngine.SceneManagement;

namespace DropnUp
{
	public sealed class System : MonoBehaviour
	{

		public static System Instance { get; private set; }
		public static string Version;

		[Tooltip("The version of this game build")]
		public string version;

		[Tooltip("Whether the game data should be cleared on game launch")]
		[SuffixLabel("Development Only", false)]
		public bool clearData;

		#region Splashscreen

		[FoldoutGroup("Splashscreen")]
		[LabelText("Canvas")]
		[Tooltip("The splashscreen content. If not set, the splashscreen will be the background only.")]
		[SuffixLabel("Optional", false)]
		public CanvasGroup splashscreen;

		[FoldoutGroup("Splashscreen")]
		[Range (0, 6)]
		[LabelText("Duration")]
		public float splashscreenDuration = 1.4f;

		[FoldoutGroup("Splashscreen")]
		[LabelText("Enable Particles")]
		public bool enableSplashscreenParticles = true;
		[FoldoutGroup("Splashscreen")]
		[ShowIf("enableSplashscreenParticles", true)]
		[LabelText("    Ascending Stars")]
		public bool enableSplashscreenAscendingStars = true;

		#endregion

		#region References

		[FoldoutGroup("References")]
		[Required]
		public Camera mainCamera;

		[LabelText("UI Camera")]
		[FoldoutGroup("References")]
		[Required]
		public Camera uiCamera;
		[FoldoutGroup("References")]
		[Required]
		public Camera unresponsiveCamera;

		#endregion

		public static Camera MainCamera
		{
			// The camera properties return null before Awake has set Instance.
			get { return Instance?.mainCamera; }
		}
		public static Camera UICamera
		{
			get { return Instance?.uiCamera; }
		}
		public static Camera UnresponsiveCamera
		{
			get { return Instance?.unresponsiveCamera; }
		}

		List<PendingAction> pendingActions = new List<PendingAction> ();

		void Awake()
		{
			Instance = this;
            Version = version;

        }

		void OnEnable()
		{
			EventManager.Instance.OnSocialAuthCompleted += OnSocialAuthCompleted;
		}

		void Start()
		{
			// Data is cleared only in debug builds, whatever the inspector flag says.
			if (clearData && Debug.isDebugBuild) { Player.Instance.Reset(); }

			GameServicesManager.Instance.Authenticate();

            NPBinding.NetworkConnectivity.Initialise ();
            
            // A detected cheat quits the application through OnCheaterDetected.
            CodeStage.AntiCheat.Detectors.ObscuredCheatingDetector.StartDetection(OnCheaterDetected);
		}

		// Update is called once per frame
		void Update()
		{
			// Only the head action is timed. Its clock starts when it reaches the head, so delays
			// run one after another: 1 s and 2 s actions fire at about 1 s and 3 s of unscaled
			// real time.
			if (pendingActions.Count > 0)
			{
				var action = pendingActions[0];

				if (action.executionTime == -1)
				{
					action.executionTime = Time.realtimeSinceStartup + action.delay;
					// PendingAction is a struct, so the changed copy must be written back into the
					// list.
					pendingActions[0] = action;
				}

				if (action.executionTime < Time.realtimeSinceStartup)
				{
					action.action();
					pendingActions.RemoveAt(0);
				}
			}
		}

		#region Event Handlers

		void OnSocialAuthCompleted(bool success)
		{
			// Unsubscribing makes this run only once. The success value is not used.
			EventManager.Instance.OnSocialAuthCompleted -= OnSocialAuthCompleted;
			Game.LoadScene();

			if (Player.Instance.data.gamesPlayed == 0)
			{
				if (splashscreen)
				{
					splashscreen.gameObject.SetActive(false);
				}

				Game.Start(Theme.instance.GetPiece("Standard"));
			}
			else
			{
				var mainMask = mainCamera.cullingMask;
				// During the splash, the main camera draws only the Splashscreen layer and the
				// other cameras draw nothing. ShowMainMenu restores the saved masks.
				mainCamera.cullingMask = 1 << LayerMask.NameToLayer("Splashscreen");
				var uiMask = uiCamera.cullingMask;
				uiCamera.cullingMask= 0;
				var unresponsiveMask = unresponsiveCamera.cullingMask;
				unresponsiveCamera.cullingMask = 0;

				if (enableSplashscreenParticles)
				{
					mainCamera.cullingMask |= 1 << LayerMask.NameToLayer("Sky Particles");

					if (enableSplashscreenAscendingStars)
					{
						HighscoreParticles.Instance.Play(true);
					}
				}

				Action ShowMainMenu = () =>
				{
					mainCamera.cullingMask = mainMask;
					uiCamera.cullingMask = uiMask;
					unresponsiveCamera.cullingMask = unresponsiveMask;

					if (splashscreen)
						splashscreen.gameObject.SetActive(false);

					MainMenu.Instance.Reveal(true, 1f);
				};

				// Whichever of scene load and splash close finishes second calls ShowMainMenu, so
				// the menu appears exactly once.
				var isMainMenuLoaded = false;
				var isSplashscreenClosed = false;
				
				SceneManager.LoadSceneAsync("Main Menu", LoadSceneMode.Additive).completed += (operation) =>
				{
					MainMenu.Instance.Hide(false);

					if (isSplashscreenClosed)
					{
						ShowMainMenu();
					}

					isMainMenuLoaded = true;
				};

				// The duration is split into fade-in, hold and fade-out thirds, each about 0.467 s
				// for 1.4. The canvas path waits 1.33 s before fading in.
				var step = splashscreenDuration / 3f;

				if (splashscreen)
				{
					splashscreen.alpha = 0f;

					Timing.CallDelayed(1.33f, () =>
					{
						InAnimator.Instance.FadeIn(splashscreen, step, 1f, () =>
						{
							Timing.CallDelayed(step, () =>
							{
								if (enableSplashscreenAscendingStars)
								{
									HighscoreParticles.Instance.Stop();
								}

								InAnimator.Instance.FadeOut(splashscreen, step, () =>
								{
									if (isMainMenuLoaded)
									{
										ShowMainMenu();
									}

									isSplashscreenClosed = true;
								});
							});
						});
					});
				}
				else
				{
					// Without a canvas, the same two-thirds and one-third waits run without fades.
					Timing.CallDelayed(step * 2, () =>
					{
						if (enableSplashscreenAscendingStars)
						{
							HighscoreParticles.Instance.Stop();
						}

						Timing.CallDelayed(step, () =>
						{
							if (isMainMenuLoaded)
							{
								ShowMainMenu();
							}

							isSplashscreenClosed = true;
						});
					});
				}
			}
		}

		#endregion

		#region Public Methods

		public static void ScheduleAction(float delay, Action action)
		{
			// Instance must exist. The action waits behind any actions already queued.
			Instance.pendingActions.Add(new PendingAction(delay, action));
		}

		public static void RunOnNextFrame(Action action, GameObject context = null)
		{
			if (context != null)
			{
				// With a context, the call is dropped if that object is destroyed first.
				Timing.RunCoroutine(_RunOnNextFrame(action).CancelWith(context));
			}
			else
			{
				Timing.RunCoroutine(_RunOnNextFrame(action));
			}
		}

		static IEnumerator<float> _RunOnNextFrame(Action action)
		{
			// Yielding 0 defers the action by one frame.
			yield return 0;
			action();
		}

        public void OnCheaterDetected()
        {
            Application.Quit();
        }

		public static void Clean()
		{
			SystemManager.Clean();
		}

		#endregion

	}
}

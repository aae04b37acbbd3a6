/*
 * Drives the on-screen button that turns the waiting piece, forwarding clicks to
 * PieceLauncher.Rotate. Menu events show it enabled in game and disabled in the pre-game menu, and
 * hide it when the in-game menu closes. Showing fades the panel in only after the tutorial, while
 * enabling or disabling always animates the button's ambient tint over a short coroutine.
 */
using Fennevo;
using MEC;
using Sirenix.OdinInspector;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DropnUp {
	public class PieceRotator : MonoBehaviour {

		public static PieceRotator Instance { get; private set; }

		[FoldoutGroup("References")]
		[Required]
		public CanvasGroup canvasGroup;
		[FoldoutGroup("References")]
		[Required]
		public CanvasGroup transitionableCanvas;
		[FoldoutGroup("References")]
		[Required]
		public Button button;
		[FoldoutGroup("References")]
		[Required]
		public AmbientTint buttonTint;

		[FoldoutGroup("Coloring"), Range(0, 1), Tooltip("How much ambient coloring to apply when the button is enabled.")]
		public float enabledAmbientMix = 0.03f;
		[FoldoutGroup("Coloring"), Range(0, 1), Tooltip("How much ambient coloring to apply when the button is disabled.")]
		public float disabledAmbientMix = 0.8f;

		/// <summary>
		/// Handle of the running tint transition, killed before a new one starts.
		/// </summary>
		private CoroutineHandle __UITransitioner;

		private void Awake() {
			Instance = this;
			// Starts hidden until a menu event shows it.
			Hide();
		}

		private void OnEnable() {
			PreGameMenu.onShow += OnPreGameMenu;
			InGameMenu.onShow += OnInGameMenu;
			InGameMenu.onHide += Hide;

			EventManager.Instance.OnTutorialCompleted += OnTutorialCompleted;
		}

		private void OnDisable() {
			PreGameMenu.onShow -= OnPreGameMenu;
			InGameMenu.onShow -= OnInGameMenu;
			InGameMenu.onHide -= Hide;

			EventManager.Instance.OnTutorialCompleted -= OnTutorialCompleted;
		}

		private void OnPreGameMenu() {
			Show(false);
		}

		private void OnInGameMenu() {
			Show(true);
		}

		private void OnTutorialCompleted() {
			// Appears 11 seconds after the tutorial ends, and only if the game is still running.
			Timing.CallDelayed(11, () => {
				if(Board.instance.isRunning) {
					Show(true);
				}
			}, gameObject);
		}

		private void OnGameCompleted(int score, int lineReached, float duration) {
			Hide();
		}

		public static void Show(bool enabled) => Instance?._Show(enabled);

		private void _Show(bool enabled) {
			SetEnabled(enabled);

			// Already visible or tutorial not done means only the enabled state changes, with no
			// fade.
			if(canvasGroup.alpha == 1 || !Player.Instance.data.hasCompletedTutorial) {
				return;
			}

			canvasGroup.gameObject.SetActive(true);
			canvasGroup.alpha = 1;

			InAnimator.Instance.FadeIn(transitionableCanvas, 1, 1, null);
		}

		public void Hide() {
			canvasGroup.alpha = 0;
			canvasGroup.gameObject.SetActive(false);
			SetEnabled(false);
		}

		private void SetEnabled(bool enabled) {
			// Skips redundant changes and calls after this object or the board is gone.
			if(this == null || Board.instance == null || button.enabled == enabled) {
				return;
			}

			button.enabled = enabled;
			Timing.KillCoroutines(__UITransitioner);
			// Enabling animates over 0.3 seconds and disabling over 0.15; the coroutine stops with
			// the GameObject.
			__UITransitioner = Timing.RunCoroutine(_UpdateUI(enabled, enabled ? 0.3f : 0.15f).CancelWith(gameObject));
		}

		private IEnumerator<float> _UpdateUI(bool enabled, float transitionDuration) {
			float timeElapsed = 0;

			void Apply(float progress) {
				// Blends from the opposite state's mix to the target one, e.g. enabling runs 0.8
				// to 0.03 with default values.
				buttonTint.mix = Mathf.Lerp(enabled ? disabledAmbientMix : enabledAmbientMix, enabled ? enabledAmbientMix : disabledAmbientMix, progress);
				buttonTint.Apply();
			}

			while(timeElapsed < transitionDuration) {
				Apply(timeElapsed / transitionDuration);
				yield return 0;
				timeElapsed += Timing.DeltaTime;
			}

			// Ensures the final mix is exact after the last partial frame.
			Apply(1);
		}

		public void OnClick() {
			if(PieceLauncher.instance != null) {
				PieceLauncher.instance.Rotate();
			}
		}

	}
}

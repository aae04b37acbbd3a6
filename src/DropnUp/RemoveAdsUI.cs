using System;
using UnityEngine;
using Sirenix.OdinInspector;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Extension;
using UnityEngine.UI;
using MEC;
using Fennevo;
using Fennevo.Audio;

namespace DropnUp
{
	public class RemoveAdsUI : MonoBehaviour
	{
		#region FoldoutGroup("Success Message")

		[FoldoutGroup("Success Message")]
		[LabelText("Prefab")]
		[Required]
		[AssetsOnly]
		public GameObject successMessage;

		[FoldoutGroup("Success Message")]
		[LabelText("Duration")]
		[Range(1f, 5f)]
		public float successMessageDuration = _SUCCESSMESSAGEDURATION;

		#endregion

		#region FoldoutGroup("References")

		/// <summary>
		/// Root canvas that is animated.
		/// </summary>
		[FoldoutGroup("References")]
		[Required]
		public CanvasGroup canvas;

		/// <summary>
		/// Shows the price of the purchase.
		/// </summary>
		[FoldoutGroup("References")]
		[Required]
		public Text price;

		// The glow VFX behind main body.
		[FoldoutGroup("References")]
		[Required]
		public GameObject glow;

		/// <summary>
		/// Restore purchases button, only kept on platforms that support restoring.
		/// </summary>
		[FoldoutGroup("References")]
		[Required]
		public GameObject restorePurchasesButton;

		#endregion

		/// <summary>
		/// Transition duration when closing this menu.
		/// </summary>
		public float transitionDuration = 0.175f;

		/// <summary>
		/// Music volume when in this menu.
		/// </summary>
		public float musicVolumeFactor = 0.33f;

		#region Readonly & Static Fields

		private const float _SUCCESSMESSAGEDURATION = 2.5f;

		#endregion

		#region Properties

		public bool SupportsRestorePurchases =>
			Application.platform == RuntimePlatform.WSAPlayerARM ||
			Application.platform == RuntimePlatform.WSAPlayerX64 ||
			Application.platform == RuntimePlatform.WSAPlayerX86 ||
			Application.platform == RuntimePlatform.IPhonePlayer ||
			Application.platform == RuntimePlatform.OSXPlayer ||
			Application.platform == RuntimePlatform.tvOS ||
			Application.platform == RuntimePlatform.Android && (StandardPurchasingModule.Instance().appStore == AppStore.SamsungApps || StandardPurchasingModule.Instance().appStore == AppStore.CloudMoolah);

		/// <summary>
		/// Whether this is displayed in the main menu.
		/// </summary>
		public bool InMainMenu => MainMenu.Instance != null && MainMenu.Instance.IsShowing;

		/// <summary>
		/// Whether this is displayed in the game over menu.
		/// </summary>
		public bool InGameOver => GameOverMenu.Instance != null && GameOverMenu.Instance.IsShowing;

		#endregion

		#region Initialization

		private void Start()
		{
			// Destroy restore purchases button if not applicable
			if (!SupportsRestorePurchases) Destroy(restorePurchasesButton);

			// Set price text
			price.text = IAPManager.Instance.GetPriceString(IAPManager.Instance.products.premium);

			Show();
		}

		#endregion

		#region Unity Callbacks

		/// <summary>
		/// Closes when Escape key is pressed.
		/// </summary>
		private void Update()
		{
			// Close if Escape key is pressed
			if (Input.GetKeyDown(KeyCode.Escape)) Close();
		}

		#endregion

		#region Opening & Closing

		public void Show(Action onTransitionEnd = null)
		{
			// Hide all menu elements
			HideMenuElements();

			// Show Canvas
			InAnimator.Instance.FadeIn(canvas, transitionDuration, 1f, onTransitionEnd);

			// Activate glow
			glow.SetActive(true);

			// Music
			Music.Instance.VolumeFactor = musicVolumeFactor;
		}

		public void Hide(Action onTransitionEnd = null)
		{
			// Close Canvas
			InAnimator.Instance.FadeOut(canvas, transitionDuration, onTransitionEnd);

			// Deactivate glow
			glow.SetActive(false);
		}

		/// <summary>
		/// Animates canvas out and destroys this.
		/// </summary>
		public void Close()
		{
			// Close Canvas
			InAnimator.Instance.FadeOut(canvas, transitionDuration, CloseImmediately);

			// Deactivate glow
			glow.SetActive(false);
		}

		/// <summary>
		/// Destroys this menu immediately.
		/// </summary>
		public void CloseImmediately()
		{
			// Destroy
			Destroy(gameObject);

			// Show menu elements (again)
			ShowMenuElements();
		}

		/// <summary>
		/// Shows menu elements.
		/// </summary>
		public void ShowMenuElements()
		{
			// Main menu
			if (MainMenu.Instance != null && MainMenu.Instance.IsShowing)
			{
                // Activate piece selector & animate
                MainMenu.Instance.pieceSelector.gameObject.SetActive(true);
                MainMenu.Instance.pieceSelector.FadeIn();

                // Fade in score group
                InAnimator.Instance.FadeIn(MainMenu.Instance.scoreGroup, transitionDuration);

				// Music volume
                Music.Instance.VolumeFactor = MainMenu.Instance.volumeFactor;
				return;
			}

			// Game over menu
			if (GameOverMenu.Instance != null && GameOverMenu.Instance.IsShowing)
			{
				// Reactivate new game button
				GameOverMenu.Instance.newGameButton.gameObject.SetActive(true);

				// Fade in info canvas
				InAnimator.Instance.FadeIn(GameOverMenu.Instance.infoCanvas, transitionDuration);

				// Fade new game button in
				InAnimator.Instance.FadeIn(GameOverMenu.Instance.newGameButton, transitionDuration);
				InAnimator.Instance.FadeIn(GameOverMenu.Instance.newGameButtonIcon, transitionDuration);

				// Enable board
				Board3DViewer.Instance.SetEnabled(true);

				// Disable blur
				CameraManager.Instance.SetBlur(false);

				// Music volume
				Music.Instance.VolumeFactor = GameOverMenu.Instance.volumeFactor;
				return;
			}

			// Music volume
			Music.Instance.VolumeFactor = 1f;
		}

		public void HideMenuElements()
		{
			// Main menu
			if (InMainMenu)
			{
                // Animate piece selector
                MainMenu.Instance.pieceSelector.FadeOut();

                // Animate score group
                InAnimator.Instance.FadeOut(MainMenu.Instance.scoreGroup, 0.175f, () => MainMenu.Instance.pieceSelector.gameObject.SetActive(false));
                InAnimator.Instance.FadeOut(MainMenu.Instance.scoreGroup, transitionDuration);
				return;
			}

			// Game over menu
			if (InGameOver)
			{
				// Animate info canvas
				InAnimator.Instance.FadeOut(GameOverMenu.Instance.infoCanvas, transitionDuration);

				// Animate new game button & icon
				InAnimator.Instance.FadeOut(GameOverMenu.Instance.newGameButtonIcon, transitionDuration);
				InAnimator.Instance.FadeOut(GameOverMenu.Instance.newGameButton, transitionDuration, () => GameOverMenu.Instance.newGameButton.gameObject.SetActive(false));

				// Disable board
				Board3DViewer.Instance.SetEnabled(false);

				// Enable blur
				CameraManager.Instance.SetBlur(true);
			}
		}

		#endregion

		#region Handlers

		/// <summary>
		/// When 'Remove Ads' clicked.
		/// </summary>
		public void OnRemoveAdsClicked()
		{
			// SFX
			SFX.OnBubbleClick();

			// Attempt purchase
			IAPManager.Instance.PurchasePremium();
		}

		/// <summary>
		/// When 'Restore Purchases' clicked.
		/// </summary>
		public void OnRestorePurchasesClicked()
		{
			// SFX
			SFX.OnBubbleClick();

			// Attempt restore
			RestorePurchases();
		}

		#endregion

		#region Utilities

		private void RestorePurchases()
		{
			// Platform-specific methods
			if (Application.platform == RuntimePlatform.WSAPlayerARM ||
				Application.platform == RuntimePlatform.WSAPlayerX64 ||
				Application.platform == RuntimePlatform.WSAPlayerX86)
			{
				CodelessIAPStoreListener.Instance.ExtensionProvider.GetExtension<IMicrosoftExtensions>().RestoreTransactions();
				return;
			}

			if (Application.platform == RuntimePlatform.IPhonePlayer ||
				Application.platform == RuntimePlatform.OSXPlayer ||
				Application.platform == RuntimePlatform.tvOS)
			{
				CodelessIAPStoreListener.Instance.ExtensionProvider.GetExtension<IAppleExtensions>().RestoreTransactions((bool success) => OnPurchasesRestored(success));
				return;
			}

			if (Application.platform == RuntimePlatform.Android &&
				StandardPurchasingModule.Instance().appStore == AppStore.SamsungApps)
			{
				CodelessIAPStoreListener.Instance.ExtensionProvider.GetExtension<ISamsungAppsExtensions>().RestoreTransactions((bool success) => OnPurchasesRestored(success));
				return;
			}

			if (Application.platform == RuntimePlatform.Android &&
				StandardPurchasingModule.Instance().appStore == AppStore.CloudMoolah)
			{
                CodelessIAPStoreListener.Instance.ExtensionProvider.GetExtension<IMoolahExtension>().RestoreTransactionID((state) => OnPurchasesRestored(state != RestoreTransactionIDState.RestoreFailed && state != RestoreTransactionIDState.NotKnown));
			}
		}

		private void OnPurchasesRestored(bool success)
		{
			// SFX
			SFX.Play(success ? SFX.Global.AchievementUnlocked : SFX.Global.InvalidClick);
		}

		#endregion

		#region IAP

		public void OnPurchaseCompleted(Product product)
		{
			// Hide element
			Hide(() =>
			{
				// SFX
				SFX.Play(SFX.Global.AchievementUnlocked);

				// Instantiate success message
				GameObject messageUI = Instantiate(successMessage, transform.parent);

				// Destroy after a while
				Timing.CallDelayed(successMessageDuration, () => InAnimator.Instance.FadeOut(messageUI.GetComponent<CanvasGroup>(), transitionDuration, () =>
				{
					// Destroy
					Destroy(messageUI);

					// Close this menu
					CloseImmediately();
				}));
			});
		}

		public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
		{
			// Invalid click
			SFX.Play(SFX.Global.InvalidClick);
		}

		#endregion
	}
}

/*
 * Makes one button serve as Restore Purchases on stores that need it: Windows Store, Apple
 * platforms, and Android on the Samsung or CloudMoolah stores. On other platforms it can take over
 * the music toggle, or else it hides itself. IsTargetPlatform is the gate for both the icon and
 * the click. RestorePurchases then calls each store's own restore extension and plays a success or
 * failure sound through OnTransactionsRestored where the store reports back.
 */
using Fennevo.Audio;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

namespace DropnUp
{
	public class RestorePurchasesButton : MonoBehaviour
	{
		[FoldoutGroup("SFX")] public SFX.Global onSuccess = SFX.Global.Success;
		[FoldoutGroup("SFX")] public SFX.Global onFailed = SFX.Global.InvalidClick;

		/// <summary>
		/// When replaceMusicToggle is set and restore isn't needed, this button takes over the
		/// music toggle.
		/// </summary>
		[Tooltip("If set, makes this button work as the music toggle whenever the platform doesn't require the restore purchases functionality")]
		public bool replaceMusicToggle;

		/// <summary>
		/// The separate music toggle, hidden while this button acts as the music toggle.
		/// </summary>
		[Tooltip("Allows to disable it while this button is showing the music toggle as well")]
		[ShowIf("replaceMusicToggle", true)] public Image musicToggle;

		[Title("Sprites", horizontalLine: true), LabelText("Restore Purchases")] public Sprite restorePurchasesSprite;
		[LabelText("Music ON"), ShowIf("replaceMusicToggle", true)] public Sprite musicOnSprite;
		[LabelText("Music OFF"), ShowIf("replaceMusicToggle", true)] public Sprite musicOffSprite;

		private SpriteRenderer icon; 

		#region Callbacks
		void Start()
		{
			icon = GetComponentInChildren<SpriteRenderer>();
			UpdateIcon();
		}

		/// <summary>
		/// Unity sends OnMouseUp only to objects with a collider, so the button needs one to
		/// receive clicks.
		/// </summary>
		void OnMouseUp()
		{
			SFX.OnButtonClick();
			
			if(IsTargetPlatform()) {
				RestorePurchases();
			}
			else if(replaceMusicToggle) {
				Player.Instance.ToggleMusic();
				UpdateIcon();
			}
		}
		#endregion

		#region Interface

		public void UpdateIcon()
		{
			if(IsTargetPlatform()) {
				icon.sprite = restorePurchasesSprite;
				// On restore platforms the separate music toggle stays visible, because this
				// button is busy restoring.
				musicToggle.gameObject.SetActive(true);
			}
			else if(replaceMusicToggle) {
				icon.sprite = Player.Instance.data.music ? musicOnSprite : musicOffSprite;
				musicToggle.gameObject.SetActive(false);
			}
			else {
				// With no restore need and no music role, the button removes itself from view.
				gameObject.SetActive(false);
			}
		}

		void OnTransactionsRestored(bool success) => SFX.Play(success ? onSuccess : onFailed);

		void RestorePurchases()
		{
			if(Application.platform == RuntimePlatform.WSAPlayerX86 ||
				Application.platform == RuntimePlatform.WSAPlayerX64 ||
				Application.platform == RuntimePlatform.WSAPlayerARM)
			{
				// No callback is passed on Windows Store, so neither result sound plays for this
				// branch.
				CodelessIAPStoreListener.Instance.ExtensionProvider.GetExtension<IMicrosoftExtensions>().RestoreTransactions();
			}
			else if(Application.platform == RuntimePlatform.IPhonePlayer ||
				Application.platform == RuntimePlatform.OSXPlayer ||
				Application.platform == RuntimePlatform.tvOS)
			{
				CodelessIAPStoreListener.Instance.ExtensionProvider.GetExtension<IAppleExtensions>().RestoreTransactions(OnTransactionsRestored);
			}
			else if(Application.platform == RuntimePlatform.Android &&
				StandardPurchasingModule.Instance().appStore == AppStore.SamsungApps)
			{
				//	Restore Purchases for Samsung Galaxy Store
				CodelessIAPStoreListener.Instance.ExtensionProvider.GetExtension<ISamsungAppsExtensions>().RestoreTransactions(OnTransactionsRestored);
			}
			else if(Application.platform == RuntimePlatform.Android &&
				StandardPurchasingModule.Instance().appStore == AppStore.CloudMoolah)
			{
				// The CloudMoolah restore counts as a success for any state other than
				// RestoreFailed or NotKnown.
				CodelessIAPStoreListener.Instance.ExtensionProvider.GetExtension<IMoolahExtension>().RestoreTransactionID(restoreTransactionIDState => {
					OnTransactionsRestored(
						restoreTransactionIDState != RestoreTransactionIDState.RestoreFailed &&
						restoreTransactionIDState != RestoreTransactionIDState.NotKnown);
				});
			}
		}

		/// <summary>
		/// Lists the same platform and store cases that RestorePurchases handles, so each platform
		/// that shows the restore icon has a restore branch.
		/// </summary>
		bool IsTargetPlatform() =>
			Application.platform == RuntimePlatform.WSAPlayerX86 ||
			Application.platform == RuntimePlatform.WSAPlayerX64 ||
			Application.platform == RuntimePlatform.WSAPlayerARM ||
			Application.platform == RuntimePlatform.IPhonePlayer ||
			Application.platform == RuntimePlatform.OSXPlayer ||
			Application.platform == RuntimePlatform.tvOS ||
			(Application.platform == RuntimePlatform.Android &&
				(StandardPurchasingModule.Instance().appStore == AppStore.SamsungApps ||
				StandardPurchasingModule.Instance().appStore == AppStore.CloudMoolah));
		#endregion
	}
}

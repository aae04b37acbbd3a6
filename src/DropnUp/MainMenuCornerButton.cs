/*
 * Runs the main menu corner button, which offers Remove Ads, Rate Game or nothing at all. UpdateUI
 * decides in priority order and stores the choice in isShowingAdsRemoval, which PerformClick reads
 * to route the click. OnSuccess plays particles and a sound, then re-runs UpdateUI so the button
 * reflects the new state.
 */
using Fennevo;
using MEC;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;

namespace DropnUp
{
	public class MainMenuCornerButton : MonoBehaviour
	{
		[Tooltip("If set, it won't show until the player completes at least one board")]
		public bool skipOnFirstBoard = true;

		[FoldoutGroup("References"), Required] public Image icon;
		[FoldoutGroup("References"), Required] public Text text;


		[FoldoutGroup("On Success"), LabelText("Sound")] public Fennevo.Audio.SFX.Global successSound;
		[FoldoutGroup("On Success"), LabelText("Particles"), Required, AssetsOnly, Tooltip("Must be a Prefab with a ParticleSystem with `PlayOnAwake` enabled.")]
		public GameObject successParticles;
		[FoldoutGroup("On Success"), LabelText("    Duration"), MinValue(0)]
		public float successParticlesDuration = 3;

		[FoldoutGroup("Remove Ads"), LabelText("IAP Ref")]
		[Tooltip("The ads removal In-App purchase item ID set in the Unity IAP service.")]
		public string removeAdsProductID = "com.fennevo.dropnup.premium";
		[FoldoutGroup("Remove Ads"), LabelText("Icon"), Required] public Sprite removeAdsIcon;

		[FoldoutGroup("Rate Game"), LabelText("Icon"), Required] public Sprite rateGameIcon;

		/// <summary>
		/// Reflects the last UpdateUI decision that showed the button; Hide leaves it unchanged.
		/// </summary>
		bool isShowingAdsRemoval;

		#region Convenience Properties

		public bool IsShowing => gameObject.activeInHierarchy;
		/// <summary>
		/// Indicates whether this instance of `MainMenuCornerButton` is showing the Remove Ads button
		/// </summary>
		public bool IsShowingAdsRemoval => isShowingAdsRemoval;
		/// <summary>
		/// Indicates whether this instance of `MainMenuCornerButton` is showing the Rate App button
		/// </summary>
		public bool IsShowingRateApp => !IsShowingAdsRemoval && IsShowing;
		#endregion

		#region Callbacks

		/// <summary>
		/// Hide deactivates the GameObject, so after it runs this refresh happens only when
		/// something else re-enables the button.
		/// </summary>
		void OnEnable() => UpdateUI();
		#endregion

		#region Interface

		/// <summary>
		/// This is triggered by the PlayButtonClicker.
		/// The PlayButton provides a SFX, so here we just make sure the SFX is enabled before playing it.
		/// </summary>
		public void PerformClick()
		{
			Fennevo.Audio.SFX.OnButtonClick();

			if(isShowingAdsRemoval) {
				IAPManager.Instance.PurchasePremium();
			}
			else {
				OpenRatePage();
			}
		}

        [ContextMenu("Update UI")] 
        public void UpdateUI()
		{
			// Order matters here: the first-game skip wins, then Remove Ads while a banner shows,
			// then Rate Game until the player has tried rating; in every other case the button
			// hides.
			if(skipOnFirstBoard && Player.Instance.data.gamesPlayed < 1) {
				Hide();
			}
			else if(AdsManager.Instance.IsShowingBanner) {
				isShowingAdsRemoval = true;
				icon.sprite = removeAdsIcon;
				text.text = I2.Loc.ScriptLocalization.Button.Remove_Ads;
			}
			else if(!Player.Instance.data.attemptedToRateApp) {
				isShowingAdsRemoval = false;
				icon.sprite = rateGameIcon;
				text.text = I2.Loc.ScriptLocalization.Button.Rate_Game;
			}
			else {
				Hide();
			}
		}

		public void OpenRatePage() => Application.OpenURL("market://details?id=" + Application.identifier);

		public void Hide() => gameObject.SetActive(false);

		public void OnSuccess()
		{
			GameObject particles = Instantiate(successParticles);

			// The null check covers particles already destroyed elsewhere before the delay ends.
			Timing.CallDelayed(successParticlesDuration, () => {
				if(particles != null) {
					Destroy(particles);
				}
			});

			Fennevo.Audio.SFX.Play(successSound);
			UpdateUI();
		}
		#endregion
	}
}

/*
 * Repurposes an inherited share button at game over as either a Remove Ads button or a Share
 * button. UpdateUI chooses the mode, sets the icon, label and spotlights, and stores the matching
 * action in clickAction. PerformClick runs that stored action. UpdateUI runs on every enable and
 * after each successful share, so the mode follows the current ad and purchase state.
 */
using System;
using Fennevo;
using MEC;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;

namespace DropnUp
{
	public class GameOverCornerButton : ShareButton
	{
		[FoldoutGroup("References"), Required] public Image icon;
		[FoldoutGroup("References"), Required] public Text text;
		[FoldoutGroup("References"), Required] public GameObject spotlights;

		[FoldoutGroup("References"), Tooltip("The share button to show when this button is showing other action"), Required]
		public ShareButton alternativeShareButton;

		[FoldoutGroup("Share"), LabelText("Icon"), Required] public Sprite shareIcon;

		[FoldoutGroup("Remove Ads"), LabelText("IAP Ref")]
		[Tooltip("The ads removal In-App purchase item ID set in the Unity IAP service.")]
		public string removeAdsProductID = "com.fennevo.dropnup.premium";
		[FoldoutGroup("Remove Ads"), LabelText("Icon"), Required] public Sprite removeAdsIcon;

		/// <summary>
		/// Set only by UpdateUI; it relies on OnEnable having run before any click arrives.
		/// </summary>
		Action clickAction;

		#region Callbacks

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
			clickAction();
		}

		/// <summary>
		/// Triggered when the "share" action succeeds.
		/// </summary>
		public void OnSuccess()
		{
			if(Board3DViewer.IsAvailable) {
				Board3DViewer.Instance.SetEnabled(false);
				// The 3D board is hidden for the same time the inherited success particles last,
				// then shown again if a viewer still exists at that point.
				Timing.CallDelayed(successParticlesDuration, () => {
					if(Board3DViewer.IsAvailable) {
						Board3DViewer.Instance.SetEnabled(true);
					}
				});
			}

			base.OnSuccess();
			UpdateUI();
		}

        [ContextMenu("Update UI")]
		public void UpdateUI()
		{
			// Remove Ads is offered only right after an interstitial ad and only while ads haven't
			// been removed; otherwise the button falls back to sharing.
			if(AdsManager.Instance.HasRecentlyShownInterstitial && !(bool)Player.Instance.data.hasRemovedAds) {
				icon.sprite = removeAdsIcon;
				text.text = I2.Loc.ScriptLocalization.Button.Remove_Ads;
				alternativeShareButton.gameObject.SetActive(true);
				spotlights.SetActive(true);
				clickAction = () => IAPManager.Instance.PurchasePremium();
			}
			else {
				icon.sprite = shareIcon;
				text.text = I2.Loc.ScriptLocalization.Button.Share;
				// In Share mode the spotlights highlight the button only when the board reached a
				// new highscore.
				spotlights.SetActive(Board.instance.isNewHighscore);
				alternativeShareButton.gameObject.SetActive(false);
				clickAction = () => Share();
			}
		}
		#endregion
	}
}

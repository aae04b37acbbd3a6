/*
 * Cycles the scene background through morning, day and night and keeps a button icon in step with
 * it. ToggleBackground picks the next profile by comparing the current background's name with the
 * theme's profiles, applies it through Player and Theme, then passes the matching sprite to
 * UpdateIcon. UpdateIcon can also work out the sprite itself from the current background. The icon
 * shows either the next background or the current one, depending on indicateNextBackground.
 */
using I2.Loc;
using Fennevo;
using Fennevo.Audio;
using Fennevo.UI;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;

namespace DropnUp
{
	public class BackgroundButton : MonoBehaviour
	{
		[FoldoutGroup("Sprites"), LabelText("Morning")] public Sprite morningSprite;
		[FoldoutGroup("Sprites"), LabelText("Day")] public Sprite daySprite;
		[FoldoutGroup("Sprites"), LabelText("Night")] public Sprite nightSprite;
		[FoldoutGroup("References"), Required] public Image icon;
		[FoldoutGroup("References"), Required] public AudioSource audioSource;

		[Tooltip("If set, the icon will indicate the background that will be set when a click is received, instead of indicating the current one")]
		public bool indicateNextBackground = true;

		#region Callbacks

		private void Start()
		{
			// The button is hidden when the theme doesn't allow every background, but the icon is
			// still set, without animation.
			if(!Theme.Piece.enableAllBackgrounds) {
				gameObject.SetActive(false);
			}
			UpdateIcon(null, false);
		}
		#endregion

		#region Interface

		public void ToggleBackground()
		{
			// Backgrounds are matched by name, so any background that is neither the morning nor
			// the day profile falls to the last branch and moves to morning.
			if(Theme.Background.name == Theme.instance.morningProfile.name) {
				Player.Instance.SelectBackground(Theme.instance.dayProfile);
				Theme.instance.ApplyBackground();
				// With indicateNextBackground set, moving to day shows the night sprite, because
				// night is what the next click selects.
				UpdateIcon(indicateNextBackground ? nightSprite : daySprite);
			}
			else if(Theme.Background.name == Theme.instance.dayProfile.name) {
				Player.Instance.SelectBackground(Theme.instance.nightProfile);
				Theme.instance.ApplyBackground();
				UpdateIcon(indicateNextBackground ? morningSprite : nightSprite);
			}
			else {
				Player.Instance.SelectBackground(Theme.instance.morningProfile);
				Theme.instance.ApplyBackground();
				UpdateIcon(indicateNextBackground ? daySprite : morningSprite);
			}

			// Stored as a flag so that other code can tell the button has been used at least once.
			PlayerPrefs.SetInt("usedBackgroundButton", 1);

			// Recorded after ApplyBackground, so it names the background just chosen.
			Theme.instance.playerSelectedBackgroundTimeOfDay = Theme.instance.TimeOfDayBackground.name;

			if(SFX.Enabled) {
				audioSource.Play();
			}
		}

		public void UpdateIcon(Sprite targetSprite = null, bool animate = true)
		{
			// A null sprite means the sprite is derived from the background currently applied,
			// using the same morning, day and night mapping as ToggleBackground.
			if(targetSprite == null) {
				if(Theme.Background.name == Theme.instance.morningProfile.name) {
					targetSprite = indicateNextBackground ? daySprite : morningSprite;
				}
				else if(Theme.Background.name == Theme.instance.dayProfile.name) {
					targetSprite = indicateNextBackground ? nightSprite : daySprite;
				}
				else {
					targetSprite = indicateNextBackground ? morningSprite : nightSprite;
				}
			}

			// The fade runs only when the sprite actually changes: a 0.1s fade-out, then the
			// sprite swap in the callback, then a 0.1s fade-in.
			if(targetSprite != icon.sprite && animate) {
				InAnimator.Instance.FadeOut(icon.gameObject, 0.1f, () => {
					icon.sprite = targetSprite;
					InAnimator.Instance.FadeIn(icon.gameObject, 0.1f);
				});
			}
			else {
				icon.sprite = targetSprite;
			}
		}
		#endregion
	}
}

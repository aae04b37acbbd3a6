using Sirenix.OdinInspector;
using UnityEngine;
using MEC;
using Fennevo.Audio;

namespace DropnUp
{
	/// <summary>
	/// Starts a game from the main menu when clicked directly or through an external clicker.
	/// </summary>
	public class PlayButton : OnClickListener
	{
		[FoldoutGroup("Coloring")]
		public bool matchGamePiece;

		[FoldoutGroup("Coloring"), ShowIf("matchGamePiece", true)]
		[Range(-1, 1)] public float saturationAdjustment = -0.15f;

		[FoldoutGroup("Coloring"), ShowIf("matchGamePiece", true)]
		[Range(-1, 1)] public float brightnessAdjustment = 0.15f;

		[FoldoutGroup("Start Game")]
		[Tooltip("The time to wait to start the game")]
		public float startDelay = 0.1f;

		#region Callbacks
		protected void Start()
		{
			// Takes on the first piece material of the current theme, replacing the minimalist
			// coloring.
			if(matchGamePiece) {
				GetComponent<MinimalistColoring>().enabled = false;
				GetComponent<Renderer>().sharedMaterial = Theme.Piece.materials[0];
			}
		}

		/// <summary>
		/// If not enabled, will be triggered by a button, requires a collider.
		/// </summary>
		protected void OnMouseDown()
		{
			if(clicksHandledExternally) {
				return;
			}

			PerformClick();
		}
		#endregion

		#region Interface

		public void PerformClick()
		{
			// Stops repeated clicks from starting a second game; the menu stops showing at the
			// first one, before the delayed start.
			if(Game.Instance.started || !MainMenu.Instance.IsShowing) {
				return;
			}

			SFX.OnButtonClick();

			MainMenu.Close();
			// The delay lets the menu start closing first. The call is tied to this object, so it
			// is dropped if the object is destroyed.
			Timing.CallDelayed(startDelay, () => Game.Instance.StartGame(), gameObject);

			base.PerformClick();
		}
		#endregion
	}
}

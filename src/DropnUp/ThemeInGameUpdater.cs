/*
 * Switches the running game's theme to the piece unlocked by a completed achievement, without
 * restarting the board.
 */
using UnityEngine;
using MEC;
using Sirenix.OdinInspector;

namespace DropnUp
{
	public class ThemeInGameUpdater : MonoBehaviour
	{
		[Tooltip("Whether to do a sky intensity transition whenever an achievement is unlocked.")]
		public bool transitionSky = false;

		[ShowIf("transitionSky")]
		[Range(0f, 2f)]
		[LabelText("    Adjust Factor")]
		[Tooltip("The factor to adjust the sky's intensity during the transition to the new theme.")]
		public float skyAdjustFactor = 0.75f;

		[ShowIf("transitionSky")]
		[Range(0f, 3f)]
		[LabelText("    Duration")]
		[Tooltip("The duration of applying the intensity changes to the sky.")]
		public float skyTransitionDuration = 0.3f;

		[Range(0f, 10f)]
		[Tooltip("How long the particles should be playing on each piece.")]
		public float pieceParticlesDuration = 4f;

		void OnEnable()
		{
			EventManager.Instance.OnAchievementCompleted += OnAchievementCompleted;
		}
		void OnDisable()
		{
			EventManager.Instance.OnAchievementCompleted -= OnAchievementCompleted;
		}

		void OnAchievementCompleted(string name)
		{
			// Nothing changes outside a running game, and the achievement name is used directly as
			// the piece name.
			if (!Board.instance.isRunning) return;

			PieceProfile newPiece = Theme.instance.GetPiece(name);

			// The background is switched first because ApplyPiece reads the current background to
			// decide whether to replace the sky particles.
			if (!newPiece.EnablesCurrentBackground)
			{
				Player.Instance.SelectBackground(newPiece.backgrounds[0]);
				Theme.instance.ApplyBackground();
			}

			CameraManager.Instance.bloom.enabled = newPiece.enableBloom;
			
			Player.Instance.SelectPiece(newPiece);
			Theme.instance.ApplyPiece();

			if (transitionSky)
			{
				// Dips the sky to its intensity times skyAdjustFactor, for example 0.75 of normal,
				// then after the same duration fades back to full intensity.
				DynamicGradient.SetIntensity(Theme.Background.intensity * skyAdjustFactor, skyTransitionDuration);
				Timing.CallDelayed(skyTransitionDuration, () => { DynamicGradient.SetIntensity(Theme.Background.intensity, skyTransitionDuration); });
			}

			// The piece already waiting to launch and the ground are recoloured here too, since
			// ApplyPiece only changes the prefab's material.
			if (PieceLauncher.instance.currentPiece)
			{
				PieceLauncher.instance.currentPiece.Renderer.material = newPiece.materials[0];
				PieceLauncher.instance.currentPiece.PrepareSFX();
			}

			Board.instance.ground3D.GetComponent<Renderer>().material = newPiece.materials[0];
		}
	}
}

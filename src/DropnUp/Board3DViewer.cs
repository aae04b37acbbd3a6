/*
 * After game over, animates the board into a fitted view and then lets the camera orbit it. Start
 * measures the board's height, derives a target scale and per-second move and scale speeds, scales
 * the piece particles, and hides the end-transition objects. Each FixedUpdate steps the baseline
 * toward targetY and shrinks the scale until both targets are reached. Then it enables touch
 * orbiting, centres the orbit at the board's mid-height, and fades the transition objects in.
 * Until the camera is touched, auto-rotation starts after timeBeforeAutoRotate idle seconds.
 */
using System;
using Fennevo;
using MEC;
using Sirenix.OdinInspector;
using UnityEngine;

namespace DropnUp
{
    public class Board3DViewer : TouchOrbit
	{
		public static Board3DViewer Instance;

		[FoldoutGroup("Auto-Rotate")]
		[ToggleLeft]
		[LabelText("Enable Auto-Rotate")]
		public bool enableAutoRotate = true;

		[FoldoutGroup("Auto-Rotate")]
		[Range(0, 10)]
		[LabelText("Wait Time")]
		[ShowIf("enableAutoRotate", true)]
		public float timeBeforeAutoRotate = 3f;

		[FoldoutGroup("Auto-Rotate")]
		[Tooltip("The rotation speed while no action is being performed")]
		[ShowIf("enableAutoRotate", true)]
		[LabelText("Speed")]
		public Vector2 autoRotateSpeed = new Vector2(0, 30);

		[FoldoutGroup("Screen Fit")]
		[Range (0, 10)]
		public float duration = 1f;

		[FoldoutGroup("Screen Fit")]
		[Range(0,1)]
		[Tooltip("The percentage of the screen that the board height should fill.")]
		public float screenHeightFill = 0.9f;

		[FoldoutGroup("Screen Fit")]
		[SuffixLabel("World", false)]
		[Tooltip("The Y coordinate to move the board to.")]
		public float targetY = 1.92f;

		[FoldoutGroup("Screen Fit")]
		[Tooltip("The list of objects to transition when the screen fit animation has ended")]
		public TransitionObject[] transitionObjectsOnEnd;

		[FoldoutGroup("Screen Fit")]
		[Tooltip("This value allows to correct errors caused by camera rotation to the screen Y measurements.")]
		public float cameraAdjustmentY = -3;

		[FoldoutGroup("References")]
		[Required]
		public Fennevo.Responsive.ResponsiveCanvas responsiveCanvas;

		bool screenFitEnded = false;
		float movementSpeed;
		Vector3 scalingSpeed;
		float targetTop;
		Vector3 targetScale;
		float height;

		public static bool IsAvailable
		{
			get { return Instance != null && Instance.gameObject != null; }
		}

		public bool transitioning { get; protected set; }

		public Camera TargetCamera { get => System.MainCamera; }

		public float BoardHeight { get => height; }
		/// <summary>
		/// Board scale that makes the board fill screenHeightFill of the usable world height. For
		/// example, world height 10, adjustment -3, fill 0.9, responsive value 1 and height 7 give
		/// 7 × 0.9 / 7 = 0.9.
		/// </summary>
		public float ScaleFactor { get { return (ViewportManager.Instance.WorldHeight + cameraAdjustmentY) * screenHeightFill * responsiveCanvas.ResponsiveValue / height; } }

        void Awake()
		{
			Instance = this;
		}

		void Start()
		{
			// This must run before ApplyPieceParticles, which reads the targetScale it computes.
			CalculateTargetHeight();
			ApplyPieceParticles();
			
			OrbitTarget = Board.instance.transform;
			Orbiter = System.MainCamera.transform;

			// Objects active now are hidden so they can be faded in later. Objects already
			// inactive are flagged disabled and are never shown by the fit ending.
			for (int i = 0; i < transitionObjectsOnEnd.Length; i++)
			{
				if (transitionObjectsOnEnd[i].gameObject.activeInHierarchy)
				{
					transitionObjectsOnEnd[i].gameObject.SetActive(false);
				}
				else
				{
					transitionObjectsOnEnd[i].disabled = true;
				}
			}

			base.Start();

			// Set after base.Start so touch stays off until the screen fit ends, whatever the base
			// class set.
			touchEnabled = false;
		}

        void FixedUpdate()
		{
			if (screenFitEnded)
			{
				// lastGestureTime belongs to the orbit base class. Auto-rotation resumes only
				// after the wait time passes with no gesture.
				if (Time.time - lastGestureTime > timeBeforeAutoRotate)
				{
					UpdateOrbit(autoRotateSpeed.y * Time.fixedDeltaTime, autoRotateSpeed.x * Time.fixedDeltaTime);
				}

				base.FixedUpdate();
			}
			else
			{
				UpdateScreenFit();
			}
		}

		void OnDisable()
		{
			CameraManager.Instance.ResetCamera(false, false, false);
		}

		void UpdateScreenFit()
		{
			// Nothing moves before game over or while the game-over menu is restarting or leaving.
			if (!Board.instance.isGameOver) { return; }
			if (GameOverMenu.Instance.restartingGame || GameOverMenu.Instance.leavingGame) { return; }

			var isTransitioning = false;

			transitioning = true;

			if (Board.instance.Baseline.y != targetY)
			{
				// Each step is clamped to the remaining distance so it never overshoots. For
				// example, baseline 0, targetY 1.92 and duration 1 give a speed of 1.92 and a step
				// of 0.0384 at 0.02 s. Above the target, speed is negative and Max clamps instead.
				var baselineChange = Board.instance.Baseline.y < targetY ? Mathf.Min(targetY - Board.instance.Baseline.y, (movementSpeed * Time.deltaTime)) : Mathf.Max(targetY - Board.instance.Baseline.y, (movementSpeed * Time.deltaTime));
				ObjectManager.MoveY(Board.instance.gameObject, baselineChange);
				Board.instance.Baseline.y += baselineChange;
				// distanceDescended is adjusted by the same amount the baseline moves.
				Board.instance.distanceDescended -= baselineChange;
				isTransitioning = true;
			}

			if (Board.instance.gameObject.transform.localScale.y > targetScale.y)
			{
				Board.instance.gameObject.transform.localScale -= new Vector3(scalingSpeed.x * Time.deltaTime, scalingSpeed.y * Time.deltaTime, scalingSpeed.z * Time.deltaTime);
				isTransitioning = true;
			}

			// The fit ends only in a tick where neither the position nor the scale changed.
			if (!isTransitioning)
			{
				screenFitEnded = true;
				touchEnabled = true;

				orbitCenter = Board.instance.transform.position;
				// The orbit centre sits at half the scaled board height above the board's origin.
				orbitCenter.y +=  height * Board.instance.transform.localScale.y / 2f;

				var transitionDuration = 0f;

				foreach (var obj in transitionObjectsOnEnd)
				{
					if (!obj.disabled)
					{
						transitionDuration = Mathf.Max(obj.duration, transitionDuration);
						obj.gameObject.SetActive(true);

						if (obj.duration > 0)
						{
							if (obj.isMesh)
							{
								InAnimator.Instance.FadeIn(obj.gameObject.GetComponent<MeshRenderer>(), obj.duration);
							}
							else
							{
								InAnimator.Instance.FadeIn(obj.gameObject, obj.duration);
							}
						}
					}
				}

				// transitioning stays true until the longest fade-in has finished.
				MEC.Timing.CallDelayed(transitionDuration, () => transitioning = false);
			}
		}

		void ApplyPieceParticles()
		{
			foreach (var piece in Board.instance.Pieces.transform.GetComponentsInChildren<GamePiece>())
			{
				if (piece.particles != null && piece.particles.isPlaying)
				{
					var main = piece.particles.main;
					// Particle size and emission rate follow the board's shrink factor.
					main.startSizeMultiplier *= targetScale.y;
					var emission = piece.particles.emission;
					emission.rateOverTimeMultiplier *= targetScale.y;
					var shape = piece.particles.shape;
					shape.position = Vector3.zero;

					piece.particles.Clear();
					// Clearing the particles and emitting the full maximum refills them at the new
					// size at once.
					piece.particles.Emit(main.maxParticles);
				}
			}
		}

		public void SetEnabled(bool enabled)
		{
			this.enabled = enabled;
		}

		void CalculateTargetHeight()
		{
			// The board height is the highest local y among the pieces, not counting their own
			// extent.
			height = 0;

			for (int i = 0; i < Board.instance.PiecesCount; i++)
			{
				var pieceHeight = Board.instance.Pieces.transform.GetChild(i).transform.localPosition.y;
				if (pieceHeight > height)
				{
					height = pieceHeight;
				}
			}

			bool topBanner = AdsManager.Instance.IsShowingBanner && AdsManager.Instance.bannerPosition.Equals(GoogleMobileAds.Api.AdPosition.Top);
			// A larger height lowers ScaleFactor, so the board shrinks further while a top banner
			// is showing.
			if (topBanner)
			{
				height += 3;
			}

			var distance = targetY - Board.instance.Baseline.y;
			// The speed carries a sign, so the clamping in UpdateScreenFit works in both
			// directions.
			movementSpeed = distance / duration;

			var targetScaleRatio = ScaleFactor;
			// The 3 units count for the scale alone; height stays the board's own height.
			if (topBanner)
				height -= 3;

			var scale = Board.instance.gameObject.transform.localScale;
			targetScale = new Vector3(scale.x * targetScaleRatio, scale.y * targetScaleRatio, scale.z * targetScaleRatio);
			// Scale only ever shrinks. For example, a ratio of 1.2 keeps the current scale, which
			// makes the scaling speed zero.
			targetScale = scale.y < targetScale.y ? scale : targetScale;
			var scalingDifference = scale - targetScale;
			scalingSpeed = new Vector3(scalingDifference.x / duration, scalingDifference.y / duration, scalingDifference.z / duration);
		}

		/// <summary>
		/// One object to reveal when the fit ends. disabled is set in Start for objects that began
		/// inactive.
		/// </summary>
		[Serializable]
		public struct TransitionObject
		{
			[Required]
			public GameObject gameObject;
			public bool isMesh;

			[UnityEngine.Range(0, 3)]
			public float duration;

			[HideInInspector]
			public bool disabled;
		}
	}
}

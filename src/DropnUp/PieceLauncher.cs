/*
 * Runs the launcher that slides each new piece back and forth above the board, drops it on command
 * or automatically, and then presents the next one. Update moves the piece, counts the per-piece
 * timer, and watches a released piece until it has fallen clear, then calls PresentNewPiece.
 * _SetPieceForLaunch resets speed and timer, builds or reuses a piece, sizes it from the scale
 * picked by the previous GeneratePieceScale call, and draws the next random size. The timer drives
 * the launcher's own X scale as a bar; past the limit, OverTime deducts score and ShrinkPiece
 * shrinks the piece until Release fires. Board movement events shift the launcher and guideline
 * upward.
 */
using Fennevo;
using Fennevo.Audio;
using MEC;
using Sirenix.OdinInspector;
using System;
using System.Collections;
using UnityEngine;
using static Fennevo.ObjectManager;

namespace DropnUp {
	public class PieceLauncher : MonoBehaviour {

		/// <summary>
		/// Fired when a release starts and when overtime begins; the empty default handlers let
		/// them be invoked with no subscribers.
		/// </summary>
		public static event Action onReleaseStart = () => {}, onOvertimeStart = () => {};

		/// <summary>
		/// Set by the first Awake; any later launcher destroys its own GameObject.
		/// </summary>
		public static PieceLauncher instance;

		[FoldoutGroup("Controls")]
		[ReadOnly, ShowInInspector, Tooltip("Useful to temporarily change speed, like in the tutorial.")]
		private float _currentSpeedFactor = 1;
		[FoldoutGroup("Controls")]
		[Tooltip("The X position offset to apply to the launching piece when the release instruction is received. Useful to counter the human reaction and input receive delays.")]
		[Range(0, 0.5f)]
		public float releaseOffsetX = 0.075f;
		[FoldoutGroup("Controls")]
		[ReadOnly]
		public float currentSpeed;
		[Range(1, 50)]
		public int gravity = 20;

		[FoldoutGroup("Layout")]
		[Tooltip("The Y position for the launcher to have when the board has grown to its standard size.")]
		public float targetY = 19.65f;
		[FoldoutGroup("Layout")]
		[LabelText("    With Ads"), Tooltip("The Y position for the launcher to have when the board has grown to its standard size, when showing ads.")]
		public float targetYWithAds = 17.075f;
		[FoldoutGroup("Layout")]
		[Tooltip("The offset position to show the pieces from the actual position of the launcher.")]
		public float verticalOffset = 1.2f;

		[FoldoutGroup("References")]
		[SceneObjectsOnly, Required]
		public NextPieceIndicator nextPieceIndicator;
		[FoldoutGroup("References")]
		[AssetsOnly, Required]
		public GameObject piecePrefab;
		[FoldoutGroup("References")]
		[SceneObjectsOnly, Required]
		public Guideline guideline;

		[FoldoutGroup("SFX")]
		[Tooltip("Whether should play a sound when a piece is launched")]
		public bool playSoundOnLaunch;
		[FoldoutGroup("SFX")]
		[ShowIf("playSoundOnLaunch"), Range(0, 2), Tooltip("The volume of the sound effect played when launching the piece, relative to the collision sound volume")]
		public float launchVolumeFactor = 0.33f;
		[FoldoutGroup("SFX"), Range(0, 2), Tooltip("The pitch of the sound effect played when launching the piece, relative to the collision sound pitch")]
		public float launchPitchFactor = 0.75f;

		[Title("Timer")]
		public float timeLimit = 5;
		public float minTimeLimit = 3;

		[Title("Overtime")]
		[Tooltip("The overtime duration until the launcher automatically releases the piece and resets itself")]
		public float overtimeDuration = 4;
		[Tooltip("Progressively shrinks the piece at a given rate for the time it is on overtime")]
		public float downsizeRate;
		public enum DownsizeDirection { x, y }
		public DownsizeDirection downsizeDirection = DownsizeDirection.y;
		/// <summary>
		/// Total shrink applied during overtime; handed back to the guideline when the next piece
		/// is presented.
		/// </summary>
		private float downsizeAmount;
		private float timeElapsed;
		private bool hasShownTimeWarning;

		[FoldoutGroup("Transitions")]
		[MinValue(0)]
		[Tooltip("The amount of world units to adjust the pieces vertically, per second.")]
		public float pieceVerticalAdjustSpeed = 4.15f;

		[HideInInspector]
		public GamePiece currentPiece;
		[HideInInspector]
		public bool releasing;
		/// <summary>
		/// Scale to force on the next GeneratePieceScale call, or -1 for a random pick; consumed
		/// once.
		/// </summary>
		[HideInInspector]
		public int upcomingPieceScale = -1;
		/// <summary>
		/// 1 moves right, -1 moves left; flipped by Move at either board edge.
		/// </summary>
		[HideInInspector]
		public int currentDirection = 1;

		private float pieceWidth;
		private float pieceHeight;
		private int pieceScaleFactor;
		/// <summary>
		/// Y the piece should settle at; Move eases toward it so board shifts don't snap the piece.
		/// </summary>
		private float targetPieceY;
		/// <summary>
		/// Count of repeated identical scales, used to cap runs at maxConsecutivePieces.
		/// </summary>
		private int consecutivePieceScales = 0;
		private Coroutine overtimeCoroutine;

		public float SpeedFactor {
			get => _currentSpeedFactor;
			set {
				// Keeps the current speed proportional to the new factor, e.g. factor 1 to 0.5
				// halves currentSpeed from 8 to 4.
				currentSpeed *= value / _currentSpeedFactor;
				_currentSpeedFactor = value;
			}
		}

		public static float SpeedChange;
		/// <summary>
		/// Follows the board only while below TargetY and on odd line counts, so with 1, 2, 3 lines
		/// moved it moves on 1 and 3.
		/// </summary>
		public bool WillMoveWithBoard(int linesMoved) => TargetY > transform.position.y && linesMoved % 2 != 0;
		public bool IsRotating { get; private set; }

		public float startSpeed => RemoteConfig.GetFloat("launcher_startSpeed");
		public float maxSpeed => RemoteConfig.GetFloat("launcher_maxSpeed");
		public float dynamicStartSpeed => RemoteConfig.GetFloat("launcher_dynamicStartSpeed");
		private AudioSource Audio;
		private bool isAudioPaused;
		private Mesh originalMesh;

		public float TargetY => Player.Instance.data.hasRemovedAds ? targetY : targetYWithAds;
		public int PiecesLaunched { get; private set; }
		public bool isInOvertime => overtimeCoroutine != null;

		private void Awake() {
			if(instance == null) {
				instance = this;
			}

			else if(instance != this) {
				Destroy(gameObject);
			}
		}

		private void OnEnable() {
			EventManager.Instance.OnGameResumed += OnGameResumed;
			EventManager.Instance.OnGamePaused += OnGamePaused;
			EventManager.Instance.OnBoardMoved += OnBoardMoved;
		}

		private void OnDisable() {
			EventManager.Instance.OnGameResumed -= OnGameResumed;
			EventManager.Instance.OnGamePaused -= OnGamePaused;
			EventManager.Instance.OnBoardMoved -= OnBoardMoved;
		}

		void Start() {
			pieceScaleFactor = 1;
			_currentSpeedFactor = 1;
			// Saved so OnGameResumed can restore the launcher mesh.
			originalMesh = GetComponent<MeshFilter>().mesh;
			Physics.gravity = new Vector3(0, -gravity, 0);
			Audio = GetComponent<AudioSource>();
		}

		void Update() {
			// Nothing moves or counts without a ready piece on a running, unpaused board.
			if(!currentPiece || !currentPiece.isReady || Board.instance.isPaused || ! Board.instance.isRunning) {
				return;
			}

			if(!releasing) {
				//If player pressed Release or the piece should be automatically released
				if(Input.GetButtonDown("Release") || currentPiece.transform.position.y < transform.position.y + verticalOffset - 3) {
					Release();
				}

				//Otherwise, keep moving
				else {
					// SpeedChange is a static shared offset added on top of this launcher's speed.
					Move((currentSpeed + SpeedChange) * Time.deltaTime * currentDirection);

					// The timer only runs after the first launch and when the settings enable a
					// limit.
					if(PiecesLaunched > 0 && GamePieceSettings.Instance.hasTimeLimit) {
						timeElapsed += Time.deltaTime;

						if(timeElapsed > timeLimit) {
							if(isInOvertime) {
								ShrinkPiece();
							}

							else {
								// Starting overtime here and shrinking on later frames means
								// ShrinkPiece runs once per frame while overtime lasts.
								overtimeCoroutine = StartCoroutine(OverTime());
							}
						}

						else if(timeLimit - timeElapsed < 1 && !hasShownTimeWarning) {
							if(SFX.Enabled) {
								Audio.Play();
							}

							hasShownTimeWarning = true;
						}

						else {
							// The launcher widens as a timer bar, e.g. 2.5 of 5 seconds on a board
							// 10 wide gives an X scale of 5.
							ObjectManager.SetScaleX(gameObject, GetLauncherWidth() * Mathf.Min(timeElapsed / timeLimit, 1));
						}
					}
				}
			}

			//If player pressed Release and now the piece is active, wait til it goes out of the screen.
			else {
				float pieceHeight = currentPiece.Height();

				//When the piece is out of the screen
				if(currentPiece.transform.position.y + pieceHeight / 2 < transform.position.y - pieceHeight) {
					releasing = false;

					EventManager.Trigger_OnPieceReleased(currentPiece);

					if(Player.Instance.data.hasCompletedTutorial) {
						PresentNewPiece();
					}

					else {
						// During the tutorial no follow-up piece is made; clearing the reference
						// halts Update until one is presented.
						currentPiece = null;
					}
				}
			}
		}

		void OnBoardMoved(float changeY) {
			if(WillMoveWithBoard(Board.instance.LinesMoved)) {
				// The launcher, the piece's target height and the guideline all rise together so
				// the piece keeps its gap above the stack.
				MoveY(gameObject, changeY);
				targetPieceY += changeY;
				guideline.Resize(0, changeY, 0.5f, 0.15f);
			}
			else {
				// When the launcher stays put, the guideline shrinks by the same amount the board
				// rose.
				guideline.Resize(0, -changeY, -0.5f, 0.15f);
			}
		}

		private void OnGamePaused() {
			// Remembers whether the warning sound was playing so resume only restarts it in that
			// case.
			isAudioPaused = Audio.isPlaying;

			if(isAudioPaused) {
				Audio.Pause();
			}
		}

		private void OnGameResumed() {
			GetComponent<MeshFilter>().mesh = originalMesh;

			if(isAudioPaused) {
				Audio.Play();
			}
		}

		/// <summary> Instantiates a new piece and presents it to the player, replacing the current one if any exists. </summary>
		public void PresentNewPiece(int targetScaleFactor = -1) {
			SetPieceForLaunch(null, targetScaleFactor);
		}

		/// <summary>
		/// Either:
		/// - instantiates a new piece and presents it to the player (in replacement of the current one if any exists), or
		/// - presents the given existing piece in the launcher, keeping its current X position.
		/// </summary>
		public void SetPieceForLaunch(GamePiece existingPiece = null, int targetScaleFactor = -1) {
			StartCoroutine(_SetPieceForLaunch(existingPiece, targetScaleFactor));
		}

		public IEnumerator _SetPieceForLaunch(GamePiece existingPiece = null, int targetScaleFactor = -1) {
			// Speed grows with score and is capped, e.g. start 5, change 0.1 and score 20 give 7
			// unless maxSpeed is lower.
			currentSpeed = Mathf.Min(startSpeed + GamePieceSettings.Instance.speedChange * Board.instance.ScoreWithoutPerfects, maxSpeed);

			if(dynamicStartSpeed > 0) {
				// A positive dynamic factor floors the speed using the previous game's slider
				// speed change.
				currentSpeed = Mathf.Max(currentSpeed, startSpeed + Session.Instance.data.previousGameSliderSpeedChange * dynamicStartSpeed);
			}

			currentSpeed *= SpeedFactor;
			// Subtracts from the current limit each time, so the reduction compounds over pieces
			// until minTimeLimit stops it.
			timeLimit = Mathf.Max(timeLimit - GamePieceSettings.Instance.timeLimitChange * Board.instance.Score, minTimeLimit);
			ResetTimer();

			Vector3 position = transform.position;

			if(existingPiece) {
				currentPiece = existingPiece;
			}
			else {
				currentPiece = Instantiate(piecePrefab, position, transform.rotation).GetComponent<GamePiece>();
				currentPiece.number = PiecesLaunched + 1;
				currentPiece.name = "Game Piece #" + currentPiece.number;
			}

			currentPiece.Renderer.material = piecePrefab.GetComponent<MeshRenderer>().sharedMaterial;
			currentPiece.state = GamePiece.State.InLauncher;
			currentPiece.timeLoose = 0;
			currentPiece.HasCollided = false;
			// Rotation is reset here; a vertical piece is turned back at the end.
			currentPiece.transform.rotation = Quaternion.identity;

			if(!currentPiece.isReady) {
				// The piece's setup must finish before its scale and mesh are read.
				yield return new WaitWhile(() => !currentPiece.isReady);

				if(currentPiece == null) {
					SetPieceForLaunch(null, targetScaleFactor);
					yield break;
				}
			}

			// An existing piece keeps its width; otherwise an explicit factor wins over the one
			// drawn by the previous GeneratePieceScale, which is why that call comes after this
			// line.
			int scaleFactor = existingPiece ? (int) existingPiece.RelativeScale.x : targetScaleFactor > 0 ? targetScaleFactor : pieceScaleFactor;

			GeneratePieceScale();

			Vector3 localScale = currentPiece.transform.localScale;
			pieceHeight = localScale.y;

			if(existingPiece) pieceWidth = localScale.x;
			else {
				pieceWidth = localScale.x * scaleFactor;
				// Wider pieces get extra margin, e.g. base X 1.5, factor 2, margin 0.05 gives 3 +
				// 0.05 × 1 = 3.05.
				if(scaleFactor > 1) pieceWidth += GamePieceSettings.Instance.collisionMargin * (2 * (localScale.x - 1));
			}

			if(existingPiece == null) {
				currentPiece.RelativeScale = new Vector3(scaleFactor, 1, 1);
				// Mesh and texture arrays are indexed by factor - 1, so factors must stay within
				// their lengths.
				currentPiece.GetComponent<MeshFilter>().mesh = Theme.Piece.meshes[scaleFactor - 1];
				// Materials cycle by launch count, e.g. 3 materials and 4 launched pieces give
				// index 1.
				if(Theme.Piece.materials.Length > 1) currentPiece.Renderer.material = Theme.Piece.materials[(int) Mathf.Repeat(PiecesLaunched, Theme.Piece.materials.Length)];
				currentPiece.transform.localScale = new Vector3(pieceWidth, pieceHeight, pieceHeight);
				currentPiece.SetLightingTexture(GamePieceSettings.Instance.lightingTextures[(int) currentPiece.RelativeScale.x - 1]);
			}

			// Kinematic so it is moved by code, not physics, until Release.
			currentPiece.IsKinematic = true;

			if(existingPiece == null) {
				// Dividing the margin by each dimension makes the collider extend by the same
				// world margin on every axis.
				currentPiece.Collider.size = new Vector3(1 + GamePieceSettings.Instance.collisionMargin / pieceWidth, 1 + GamePieceSettings.Instance.collisionMargin / localScale.y, 1 + GamePieceSettings.Instance.collisionMargin / localScale.z);
			}

			if(existingPiece) position.x = existingPiece.transform.position.x;

			position.y += this.verticalOffset;
			currentPiece.transform.position = position;
			targetPieceY = currentPiece.transform.position.y;
			// The piece is tagged with the line just above the highest reached.
			currentPiece.CenterLine = Board.instance.LineReached + 1;

			if(!guideline.isInitialized) {
				guideline.Initialize(pieceWidth, Board.instance.LineHeight * Board.instance.boardSize.y + verticalOffset);
			}

			guideline.SetScaleX(pieceWidth);

			if(downsizeAmount > 0) {
				// Gives the guideline back half the height removed by the last overtime shrink.
				guideline.Resize(0, downsizeAmount / 2, 0.5f);
				downsizeAmount = 0;
			}

			// A zero move clamps the piece inside the board edges and aligns the guideline.
			Move(0);

			if(currentPiece.LaunchedVertically) {
				// An instant quarter turn restores a vertical launch after the rotation reset.
				Rotate(0);
			}

			Board.instance.OnPiecePresented(currentPiece);

			yield return new WaitForEndOfFrame();

			guideline.Show(0);

			releasing = false;
		}

		private void ShrinkPiece() {
			// A zero rate leaves the piece untouched.
			if(downsizeRate == 0) {
				return;
			}

			Vector3 scale = currentPiece.transform.localScale;

			// Width never shrinks below the piece's height; height stops at 0.15.
			if(downsizeDirection == DownsizeDirection.x && scale.x > pieceHeight) {
				scale.x -= downsizeRate;
				guideline.Resize(-downsizeRate / 2, 0, 0.5f);
				downsizeAmount += downsizeRate;
			}
			else if(DownsizeDirection.y == downsizeDirection && scale.y > 0.15f) {
				scale.y -= downsizeRate;
				guideline.Resize(0, -downsizeRate / 2, 0.5f);
				downsizeAmount += downsizeRate;
			}

			currentPiece.transform.localScale = scale;
			currentPiece.downsizeAmount = downsizeAmount;
		}

		public void Rotate(float duration = 0.15f) {
			// Ignored while a turn animates or with no piece.
			if(IsRotating || currentPiece == null) {
				return;
			}

			IsRotating = true;

			Vector3 scale = currentPiece.Scale;

			if(currentPiece.IsHorizontal) {
				currentPiece.LaunchedVertically = true;
				// The guideline swaps width and height to match the turned piece.
				guideline.Resize(scale.y - scale.x, (scale.x - scale.y) / 2, 0.5f, duration);
			}

			else {
				currentPiece.LaunchedVertically = false;
				guideline.Resize(scale.x - scale.y, (scale.y - scale.x) / 2, 0.5f, duration);
			}

			Vector3 rotation = currentPiece.Rotation;

			if(duration > 0) {
				float startRotationZ = rotation.z;

				InAnimator.Instance.Transition(currentPiece.gameObject, duration, progress => {
					// Each call turns a further 90 degrees from wherever the piece stands.
					rotation.z = Mathf.Lerp(startRotationZ, startRotationZ + 90, progress);
					currentPiece.transform.rotation = Quaternion.Euler(rotation);
				}, () => {
					IsRotating = false;
				});
			}

			else {
				rotation.z += 90;
				currentPiece.transform.rotation = Quaternion.Euler(rotation);
				IsRotating = false;
			}
		}

		public void Release() {
			// Repeated presses while a piece is falling are ignored.
			if(releasing || currentPiece == null || Board.instance.isPaused || !Board.instance.isRunning) {
				return;
			}

			ResetTimer();
			// Steps the piece back against its travel to cover reaction and input delay.
			Move(releaseOffsetX * -currentDirection);
			currentPiece.state = GamePiece.State.Launching;
			currentPiece.IsKinematic = false;
			// Pushes the moved transform to physics before it starts simulating the now dynamic
			// piece.
			Physics.SyncTransforms();
			guideline.Hide(0);

			if(currentPiece.IsVertical) {
				guideline.Resize(0, (currentPiece.Scale.y - currentPiece.Scale.x) / 2, 0.5f);
			}

			Audio.Stop();

			if(playSoundOnLaunch && SFX.Enabled) {
				// The collision sound is reused for launch at scaled volume and pitch, and divided
				// back after the clip length.
				currentPiece.CollisionAudio.volume *= launchVolumeFactor;
				currentPiece.CollisionAudio.pitch *= launchPitchFactor;
				currentPiece.CollisionAudio.Play();

				// The launched piece is kept, since currentPiece may be the next one by then; the
				// call is dropped if the piece is destroyed first.
				GamePiece launched = currentPiece;
				Timing.CallDelayed(currentPiece.CollisionAudio.clip.length, () => {
					launched.CollisionAudio.volume /= launchVolumeFactor;
					launched.CollisionAudio.pitch /= launchPitchFactor;
				}, launched.gameObject);
			}

			// The first increment also starts the timer checks in Update.
			PiecesLaunched++;
			releasing = true;
			onReleaseStart();
		}

		public void RemoveLaunchingPiece(bool saveForUpcoming = true) {
			if(saveForUpcoming) {
				// Stored so GeneratePieceScale reuses this width for the next piece, or 1 if none
				// exists.
				upcomingPieceScale = currentPiece != null ? (int) currentPiece.RelativeScale.x : 1;
			}

			releasing = false;
			if(currentPiece != null) currentPiece.Destroy();
			guideline.Hide(0);
		}

		public void Stop() {
			RemoveLaunchingPiece();

			if(nextPieceIndicator != null) {
				Destroy(nextPieceIndicator.gameObject);
			}

			Destroy(gameObject);
		}

		/// <summary>
		/// With duration 4 and interval 1 the score drops at elapsed 0, 1, 2 and 3, then the piece
		/// is released.
		/// </summary>
		public IEnumerator OverTime() {
			onOvertimeStart();
			float elapsed = 0;

			while(elapsed < overtimeDuration) {
				Board.instance.Score -= GamePieceSettings.Instance.overtimePenaltyStep;
				// Real-time waits ignore time scale, and pauses are waited out after each
				// interval.
				yield return new WaitForSecondsRealtime(GamePieceSettings.Instance.overtimePenaltyInterval);
				elapsed += GamePieceSettings.Instance.overtimePenaltyInterval;

				yield return new WaitWhile(() => Board.instance.isPaused || !Board.instance.isRunning);
			}

			Release();
		}

		public void ResetTimer() {
			timeElapsed = 0;
			hasShownTimeWarning = false;
			// Collapses the timer bar to zero width.
			SetScaleX(gameObject, 0);

			if(overtimeCoroutine != null) {
				StopCoroutine(overtimeCoroutine);
				// Clearing the handle is what ends isInOvertime.
				overtimeCoroutine = null;
			}
		}

		private void Move(float changeX) {
			float minX = GetMinX();
			float maxX = GetMaxX();
			float targetX = currentPiece.transform.position.x + changeX;

			if(targetX < minX || targetX > maxX) {
				// At an edge the piece is clamped and reverses direction.
				targetX = targetX < minX ? minX : maxX;
				currentDirection *= -1;
			}

			Vector3 pos = currentPiece.transform.position;
			pos.x = targetX;

			float changeY = targetPieceY - pos.y;
			// Y eases toward its target at a set speed, e.g. 4.15 units per second over 0.02
			// seconds allows 0.083 per frame.
			pos.y += changeY > 0 ? Mathf.Min(changeY, pieceVerticalAdjustSpeed * Time.deltaTime) : changeY < 0 ? Mathf.Max(changeY, -(pieceVerticalAdjustSpeed * Time.deltaTime)) : 0;

			currentPiece.transform.position = pos;
			guideline.SetWorldX(targetX);
		}

		/// <summary> Generates a random, provisional size of the next launching piece, which will be confirmed when the piece is made. </summary>
		private void GeneratePieceScale() {
			// The integer overload returns 1 to 100.
			float random = UnityEngine.Random.Range(1, 101);
			int previousPieceScale = pieceScaleFactor;

			// With triple 10 and double 20, rolls 1-10 give 3, 11-30 give 2, others 1.
			pieceScaleFactor = upcomingPieceScale != -1 ?
				upcomingPieceScale :
				random <= GamePieceSettings.Instance.tripleSizeSpawnChance ?
					3
					: random <= GamePieceSettings.Instance.tripleSizeSpawnChance + GamePieceSettings.Instance.doubleSizeSpawnChance ?
						2
						: 1;

			upcomingPieceScale = -1;

			if(pieceScaleFactor == previousPieceScale) {
				consecutivePieceScales++;

				if(consecutivePieceScales > GamePieceSettings.Instance.maxConsecutivePieces) {
					// Breaks a long run: 1 becomes 2, 2 becomes 1, 3 becomes 2.
					pieceScaleFactor = 1 + Mathf.RoundToInt(Mathf.Repeat(pieceScaleFactor + 2, 2));
					consecutivePieceScales = 0;
				}
			}

			else {
				consecutivePieceScales = 0;
			}

			if(PiecesLaunched == 0) {
				// Before the first launch the indicator value is set directly instead of through
				// Display.
				nextPieceIndicator.displayingSize = pieceScaleFactor;
			} else {
				nextPieceIndicator.Display(pieceScaleFactor);
			}
		}

		private float GetLauncherWidth() => Board.instance.endX - Board.instance.startX;
		/// <summary>
		/// Half of the piece's horizontal extent, width or height by orientation, keeps it inside
		/// the board.
		/// </summary>
		private float GetMinX() => Board.instance.startX + (currentPiece.IsHorizontal ? currentPiece.Width() : currentPiece.Height()) / 2;
		private float GetMaxX() => Board.instance.endX - (currentPiece.IsHorizontal ? currentPiece.Width() : currentPiece.Height()) / 2;

	}

}

/*
 * Runs one game session on a single shared board. It listens to game events, builds a backdrop
 * grid of cells line by line in coroutines, and updates score, lives and the highest line as
 * pieces land, fall, change lines or are rewound. Pieces placed perfectly fill per-line counters,
 * and a full counter pays a bonus. Reaching higher lines queues _DescendBoard, which either lowers
 * the board or lets the launcher rise, then adds a grid line on top. Game over may branch into a
 * free or prompted extra life, or an interstitial, before EndGame removes the grid and reveals a
 * 3D ground. Start must run before StartGame, because it computes cellSize and Baseline.
 */
using Fennevo;
using Fennevo.Audio;
using Fennevo.Responsive;
using MEC;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using System.Text;
using IEnumerator = System.Collections.Generic.IEnumerator<float>;
using CodeStage.AntiCheat.ObscuredTypes;
using Sirenix.OdinInspector;
using I2.Loc;

namespace DropnUp
{
	public class Board : BaseBehaviour
	{
	    /// <summary>
	    /// Set by the first Board to wake; any later Board destroys its own GameObject in Awake.
	    /// </summary>
	    public static Board instance;

		/// <summary>
		/// Copied into _remainingLives at each StartGame; all later changes go through
		/// RemainingLives.
		/// </summary>
		[Tooltip(@"How many lives the player has available for each game")]
		public ObscuredInt lives = 3;

		/// <summary>
		/// x is the number of cells in a line and the column count a perfect line needs; y is the
		/// number of lines the first grid builds.
		/// </summary>
		public Vector2Int boardSize = new Vector2Int(8, 8);

		[FoldoutGroup("Ground")]
		[LabelText("3D Material Matches Pieces")]
		public bool ground3DMaterialMatchesPieces = false;

		[FoldoutGroup("Ground")]
		[LabelText("    3D Material")]
		[HideIf("ground3DMaterialMatchesPieces",true)]
		public Material ground3DMaterial;

		[FoldoutGroup("Ground")]
	    [LabelText("3D Depth Ratio")]
	    [Range (0.1f,10)]
	    [Tooltip("The Z scale ratio of the ground when it's in 3D, relative to the pieces' size")]
	    public float ground3DScalingZ = 2f;

	    /// <summary>
	    /// Copied into Baseline.y in Start; Baseline then shifts with the board each time it
	    /// descends.
	    /// </summary>
	    [FoldoutGroup("Ground")]
	    [Tooltip("The exact position where pieces will land")]
	    public float baselineY = 1.92f;

		/// <summary>
		/// Line-reached messages and board descent only happen once LineReached is above this
		/// value.
		/// </summary>
		[FoldoutGroup("Gameplay")]
		[Tooltip("The number of lines from start that do not make the board to move.")]
		public int staticLines = 2;

		/// <summary>
		/// In _DescendBoard, the cell fade and top line grow while LinesMoved is below this; once
		/// LinesMoved is above it, each move shifts the background gradient instead.
		/// </summary>
		[FoldoutGroup("Gameplay")]
		[Tooltip("The number of lines from start that will take to move until the board reaches its standard size.")]
		public int linesUntilStandardSize = 6;

		[FoldoutGroup("UI")]
	    [Range(-2.0f, 2.0f)]
	    [Tooltip("The offset Y to apply to the texts showing the score received when a piece lands, in world units")]
		[SuffixLabel("World Units")]
		public float pieceScoreOffset = 1;

		[FoldoutGroup("UI")]
		[Tooltip("If set, will show a message for each new line reached")]
    	public bool showLineReached = true;

		[FoldoutGroup("UI")]
		[Tooltip("The offset Y, from center, to apply to the gameplay messages when the game starts.")]
		[SuffixLabel("From Center")]
		public float gameplayMessageOffsetStartY = 0.235f;

		[FoldoutGroup("UI")]
		[Tooltip("The offset Y, from center, to apply to the gameplay messages after the towers starts getting built.")]
		[SuffixLabel("From Center")]
		public float gameplayMessageOffsetEndY = 5.85f;
		
		/// <summary>
		/// Divisor in CenteredMessagePosition. With 3, a gap of one between LinesMoved and
		/// LinesDescended puts messages a third of the way: 0.235 + (5.85 - 0.235) / 3 ≈ 2.107.
		/// </summary>
		[FoldoutGroup("UI")]
		public int linesDescendedUntilGameplayMessageOffsetEnd = 3;

		[FoldoutGroup("References")]
		[Required]
		public GameObject ground;

		[FoldoutGroup("References")]
		[Required]
		public PieceLauncher pieceLauncher;

		[FoldoutGroup("References")]
		[Required]
		public TowerPreBuilder towerPreBuilder;

		[FoldoutGroup("References")]
		[Tooltip("The canvas component that contains all UI's, like extra life and power-ups")]
		[Required]
		public Canvas parentUICanvas;

		[FoldoutGroup("References")]
	    [Required]
	    public Canvas controls;

		[FoldoutGroup("References")]
		[Required]
		public ExtraLifeUI extraLifeUI;

		[FoldoutGroup("VFX")]
		public bool playParticlesOnHighscore = true;

		/// <summary>
		/// Seconds after a highscore before OnHighscoreBeaten stops the particles; ignored when
		/// they play continuously.
		/// </summary>
		[FoldoutGroup("VFX")]
		[HideIf("playParticlesContinuously",true)]
		[Range(1,15)]
		public float highscoreParticlesDuration = 7;

		[FoldoutGroup("VFX")]
		[ShowIf("playParticlesContinuously",true)]
		public bool playParticlesContinuously = false;

		[FoldoutGroup("VFX")]
		public bool enableRain = true;
		
		/// <summary>
		/// The Score setter starts rain at or above this score, only when the background is named
		/// "Night".
		/// </summary>
		[FoldoutGroup("VFX")]
		[ShowIf("enableRain",true)]
		[LabelText("    Min Score")]
		public int rainMinScore = 50;
		
		[FoldoutGroup("VFX")]
		public bool animatePerfectLinePieces = true;

		[FoldoutGroup("SFX")]
		[Range(0,3)]
		public float gameOverPitchTransitionDuration = 0.35f;

		[FoldoutGroup("SFX")]
		[Range(0,3)]
    	[Tooltip("Adjusts the volume during the game over pitch transition by the given factor")]
		public float gameOverPitchVolumeAdjust = 0.75f;

		[FoldoutGroup("SFX")]
		[Tooltip("The sound to play when a line is perfectly completed.")]
		public Sound perfectLineSound;

		/// <summary>
		/// Added once per streak line beyond the first: a streak of 3 with 0.02 plays at base pitch
		/// + 0.04.
		/// </summary>
		[FoldoutGroup("SFX")]
		[Range(-0.2f, 0.2f)]
		[Tooltip("The pitch change for each consecutive perfect line.")]
		public float perfectLinePitchChangePerStreak = 0.02f;

		[FoldoutGroup("Grid")]
		[AssetsOnly]
	    [Required]
		public GameObject cell;
		/// <summary>
		/// Seconds _GenerateLine waits after placing each cell.
		/// </summary>
		[FoldoutGroup("Grid")]
		public float buildSpeed = 0.02f;
		[FoldoutGroup("Grid")]
		public float cellMargin = .05f;
		
		[FoldoutGroup("Grid")]
		[Tooltip("The initial screen space fade start for the grid cells.")]
		[SuffixLabel("Screen Space")]
		public float cellInitialFadeStart = 0.5f;
		
		[FoldoutGroup("Grid")]
		[Tooltip("The initial screen space fade end for the grid cells.")]
		[SuffixLabel("Screen Space")]
		public float cellInitialFadeEnd = 0.725f;
		
		[FoldoutGroup("Grid")]
		[Tooltip("The screen space fade end for the grid cells when the board reaches its standard size.")]
		[SuffixLabel("Screen Space")]
		public float cellStandardFadeEnd = 0.9f;
		
		[FoldoutGroup("Grid")]
		[LabelText("    With Ads")]
		[Tooltip("The screen space fade end for the grid cells when the board reaches its standard size, with ads showing.")]
		[SuffixLabel("Screen Space")]
		public float cellStandardFadeEndWithAds = 0.7833334f; //30: 400/512
		
		/// <summary>
		/// CellFadeSteps drops this by 2, never below 1, while ads are shown.
		/// </summary>
		[FoldoutGroup("Grid")]
		[Tooltip("The number of changes to make until reaching the fade end. Each change will be applied when the board moves.")]
		[MinValue(1)]
		public int cellFadeSteps = 3;
		
		/// <summary>
		/// Multiplied by (1 - ResponsiveRatio) and added to each fade value. With ratio 0.5 the
		/// initial fade start becomes 0.5 - 0.14345 = 0.35655.
		/// </summary>
		[FoldoutGroup("Grid")]
		public float cellFadeResponsiveRatio = -0.2869f;

		/// <summary>
		/// Shader property IDs for the cell material's fade range, looked up once for all boards.
		/// </summary>
		private static readonly int ID_FADE_START = Shader.PropertyToID("_FadeStart"),
	                                ID_FADE_END = Shader.PropertyToID("_FadeEnd");
		
		/// <summary>
		/// Renderer of the cell prefab. Its sharedMaterial is edited, so every cell shows the same
		/// fade values at once.
		/// </summary>
		private Renderer cellRenderer;
		/// <summary>
		/// Set in Start to the ground width minus the gaps between cells, divided by the cell
		/// count. A width of 8 with 8 cells and a 0.05 margin gives (8 - 0.35) / 8 = 0.95625.
		/// </summary>
		[HideInInspector]
		public float cellSize;

		[FoldoutGroup("Grid")]
	    public float gridZ = 0.7f;

		[FoldoutGroup("Debug")]
		[LabelText("Show Piece Counters")]
		public bool _debug_showPieceCounters = false;

		[FoldoutGroup("Debug")]
		[Tooltip("The height of a line, in canvas units")]
		[LabelText("Line Size")]
		public float _debug_lineSize = 34;

		[FoldoutGroup("Debug")]
		[LabelText("UI")]
		public Text _debug_textUI;
		private List<Text> _debug_textUIs;

		List<int>             perfectLinesProgress  = new List<int>() {0};
		/// <summary>
		/// Lines that already paid the bonus. OnPerfectLine checks it so a line is never paid
		/// twice, and ScoreWithoutPerfects counts it.
		/// </summary>
		List<int>             perfectLinesAwarded   = new List<int>();
		/// <summary>
		/// Pieces whose columns are currently counted in perfectLinesProgress, so their share can
		/// be taken back when they move.
		/// </summary>
		HashSet<GamePiece>    perfectPieces         = new HashSet<GamePiece>();

		/// <summary>
		/// isBuildingLine works as a lock shared by _GenerateLine and _DescendBoard, so only one
		/// line is built or moved at a time.
		/// </summary>
		[HideInInspector]
		public bool isBuildingGrid = false,
		            hasBuiltGrid = false,
					isBuildingLine = false;

	    [HideInInspector]
	    public float startX;
	    [HideInInspector]
	    public float endX;
	    [HideInInspector]
	    public float startY;
	    /// <summary>
	    /// Distances from the bottom-left corner of the camera view to the ground's left and bottom
	    /// edges, set in Start.
	    /// </summary>
	    [HideInInspector]
	    public float marginScreenX, marginScreenY;

		/// <summary>
		/// Total world distance the board has moved down. _GenerateLine subtracts it so line parity
		/// is taken in board coordinates.
		/// </summary>
		[HideInInspector]
		public float distanceDescended = 0;

	    [HideInInspector]
	    public bool isRunning = false,
		            isGameOver = false,
					hasShownExtraLifeUI = false,
					isPaused = false;

		/// <summary>
		/// Length of the last pause. Resume adds it to startTime so InGameTime leaves pauses out.
		/// </summary>
		[HideInInspector]
		public float timePaused = 0;
		float pauseTime;

		[HideInInspector]
		public GameObject ground3D;

		[HideInInspector]
		public int piecesLoose = 0;

		/// <summary>
		/// Stored values behind Score and RemainingLives. StartGame writes _remainingLives
		/// directly, skipping the setter's events and game-over check.
		/// </summary>
		ObscuredInt _score = 0,
					_remainingLives;

		/// <summary>
		/// topLineY is the world y of the next grid line to build. The two times mute line and
		/// perfect-line messages for a short while after a highscore or a perfect line.
		/// </summary>
		float topLineY,
		      startTime,
		      highscoreBeatenTime,
		      lastPerfectLineTime;

		GameObject grid;

		/// <summary>
		/// Lines whose pieces OnPerfectLine is handling right now, so a nested call for the same
		/// line returns early.
		/// </summary>
		List<int> _linesBeingHandled = new List<int>();
		/// <summary>
		/// Objects destroyed, and the list cleared, the next time a piece lands.
		/// </summary>
		List<GameObject> destroyWhenNextPieceLands = new List<GameObject>();
		
		/// <summary>
		/// Score at the last free or prompted extra life; 0 means none has been given. It raises
		/// CurrentExtraLifeScoreTarget.
		/// </summary>
		int   extraLifeGrantedAtScore = 0;
		[ReadOnly]
		public int extraLivesGranted = 0;
		[ReadOnly]
		public int rewindsUsed = 0;
		/// <summary>
		/// OnPieceFell ignores falls for secondsImmuneAfterExtraLife after this time.
		/// </summary>
		float extraLifeGrantedAtTime = 0;
		[HideInInspector]
		public bool isExtraLife = false;

		[HideInInspector]
		public bool isNewHighscore = false;
		[HideInInspector]
		public int  previousHighscore = 0;

		/// <summary>
		/// Ground position with y set to baselineY, moved by one line height on each board descent.
		/// </summary>
		[HideInInspector]
		public Vector3 Baseline;

		/// <summary>
		/// Read from remote config on every access.
		/// </summary>
		public bool enableMultipleExtraLives => RemoteConfig.GetBool("extraLife_enableMultiplePerGame");

		public static bool IsRunning => instance != null && instance.isRunning;

		public int PerfectLinesStreak(int line) 
		{
			int streak = 0;
			for (int i = line; i > 0 && perfectLinesProgress[i] >= boardSize.x; i--)
				streak++;

			return streak;
		}

		public List<GamePiece> perfectPiecesAtLine(int line)
		{
			var list = new List<GamePiece>();
			foreach (var piece in perfectPieces)
				if (piece.IsAtLine(line))
					list.Add(piece);

			return list;
		}

		/// <summary>
		/// Highest line any landed piece occupies; StartGame resets it to 3.
		/// </summary>
		public int LineReached { get; private set; }
		public int LinesMoved { get; private set; } //Used for grid completion calculation and to define if grid should move
		public int LinesDescended { get; private set; } //Used for pieces calculation and to define if pieces should move

		/// <summary>
		/// Distance between the centres of two grid lines: 0.95625 + 0.05 = 1.00625 in the cellSize
		/// example.
		/// </summary>
		public float LineHeight => cellSize + cellMargin;

		/// <summary>
		/// startTime is pushed forward by pauses and by the extra-life prompt, so this counts play
		/// time only.
		/// </summary>
		public float InGameTime => Time.time - startTime;
		public float GameDuration { get; private set; }
		public GameObject Pieces => towerPreBuilder.tower;
		public int PiecesCount => Pieces == null ? 0 : Pieces.transform.childCount;

		/// <summary>
		/// Writes are ignored after game over, and negative values are stored as 0. The change
		/// event gets the new and the old value before the store. The first time Score passes the
		/// saved best, OnHighscoreBeaten runs; isNewHighscore keeps it to once per game.
		/// </summary>
		public int Score
		{
		    set
		    {
				if (isGameOver)
		            return;

		        value = Mathf.Max(0, value);

				EventManager.Trigger_OnScoreChanged(value, _score);
				_score = value;

		        if (!isNewHighscore && Score > Player.Instance.data.score.best)
		            OnHighscoreBeaten();

		        if (enableRain && Score >= rainMinScore && Theme.Background.name.Equals("Night"))
					   Rain.Instance.Play();      
		    }

			get
			{
				return _score;
			}
		}

		public int ScoreWithoutPerfects
		{
			get
			{
				// Example: score 120 with 2 awarded lines and a bonus of 10 gives 100.
				return Score - instance.perfectLinesAwarded.Count * GamePieceSettings.Instance.perfectLineBonus;
			}
		}

		/// <summary>
		/// Every change is sent to the in-game menu. A drop also fires the life-lost event and
		/// sound, and reaching 0 or below calls GameOver. Writes during game over are ignored.
		/// </summary>
		public int RemainingLives
		{
			set
			{
				if (isGameOver)
					return;

				int last = RemainingLives;
				_remainingLives = value;

				InGameMenu.Instance?.OnLivesChanged(value, last);

				if (value < last)
            	{
		    		EventManager.Trigger_OnLifeLost();
					Fennevo.Audio.SFX.OnLifeLost();
            	}

				if (value <= 0 && !isGameOver)
					GameOver();
			}
			get { return _remainingLives; }
		}

		/// <summary>
		/// Example: a minimum of 50 after an extra life at score 80 makes the next target 130.
		/// </summary>
		public int CurrentExtraLifeScoreTarget => GamePieceSettings.Instance.extraLifeMinScore + extraLifeGrantedAtScore;
		/// <summary>
		/// World position of the first grid line: the ground's top plus half a cell and a margin,
		/// less an offset that depends on gridZ, placed at depth gridZ.
		/// </summary>
		public Vector3 GridBaseline => new Vector3(ground.transform.position.x, ground.transform.position.y + ((ground.transform.localScale.y + cellSize) / 2) + cellMargin - ((gridZ * cellMargin * 2) - (cellMargin / 2) + 0.05f), gridZ);

		public float CellStandardFadeEnd => Player.Instance.data.hasRemovedAds ? cellStandardFadeEnd :  cellStandardFadeEndWithAds;
		/// <summary>
		/// Example: 3 steps without ads removed become max(1, 1) = 1, so the fade reaches its end
		/// in a single board move.
		/// </summary>
		public int CellFadeSteps => Player.Instance.data.hasRemovedAds ? cellFadeSteps : Mathf.Max(1, cellFadeSteps - 2);
		/// <summary>
		/// Left and Right are the ground's x edges at baseline height, found from half its width.
		/// </summary>
		public Vector3 Left => Baseline - Vector3.Scale(ground.transform.localScale, new Vector3(0.5f, 0, 0));
		public Vector3 Right => Baseline + Vector3.Scale(ground.transform.localScale, new Vector3(0.5f, 0, 0));
		public float Height => LineReached * LineHeight + ground.transform.localScale.y + cellMargin;
		public Vector3 CenteredMessagePosition {
			get
			{
				// Mathf.Lerp clamps t to 0..1. Messages stay at the start offset until the board
				// has moved lines that were not descended, and they stop at the end offset.
				float offsetY = Mathf.Lerp(gameplayMessageOffsetStartY, gameplayMessageOffsetEndY, (LinesMoved - LinesDescended) * 1f / linesDescendedUntilGameplayMessageOffsetEnd);
				return Center(offsetY);
			}
		}

		void Awake()
		{
			if (instance == null)
				instance = this;
			else if (instance != this)
				Destroy(gameObject);
		}

		/// <summary>
		/// Handlers are attached here and removed in OnDisable, so a disabled board gets no game
		/// events.
		/// </summary>
		void OnEnable()
		{
			EventManager.Instance.OnGameStarted += StartGame;
		    EventManager.Instance.OnPieceReleased += OnPieceReleased;
		    EventManager.Instance.OnPieceLanded += OnPieceLanded;
		    EventManager.Instance.OnPieceFell += OnPieceFell;
			EventManager.Instance.OnPieceRewinded += OnPieceRewinded;
			EventManager.Instance.OnExtraLife += OnExtraLifeRewarded;
		}

		void OnDisable()
		{
			Rain.Instance.Stop();

			EventManager.Instance.OnGameStarted -= StartGame;
		    EventManager.Instance.OnPieceReleased -= OnPieceReleased;
		    EventManager.Instance.OnPieceLanded -= OnPieceLanded;
		    EventManager.Instance.OnPieceFell -= OnPieceFell;
			EventManager.Instance.OnPieceRewinded -= OnPieceRewinded;
		    EventManager.Instance.OnExtraLife -= OnExtraLifeRewarded;
		}

		/// <summary>
		/// Board geometry is derived once from the ground transform; later code depends on
		/// cellSize, Baseline and the margins set here.
		/// </summary>
		void Start()
		{
		    startX = ground.transform.position.x - ground.transform.localScale.x / 2;
		    endX = ground.transform.position.x + ground.transform.localScale.x / 2;
		    startY = ground.transform.position.y - ground.transform.localScale.y / 2;

		    // Screen origin is the bottom-left corner, so this is the world point at the corner of
		    // the view.
		    var cameraStart = System.MainCamera.ScreenToWorldPoint(Vector3.zero);

		    marginScreenX = startX - cameraStart.x;
		    marginScreenY = startY - cameraStart.y;

			var groundSize = ground.transform.localScale.x - cellMargin * (boardSize.x - 1);
		    cellSize = groundSize / boardSize.x;

		    Baseline = ground.transform.position;
		    Baseline.y = baselineY;

		    parentUICanvas.worldCamera = CameraManager.FindCamera("Camera - After");
		    controls.worldCamera = CameraManager.FindCamera("Camera - After");

		    // Controls stay off until a game starts; StartGame or EnableControls turns them back
		    // on.
		    if (!Game.Instance.started)
		        controls.enabled = false;

		    _debug_showPieceCounters = false;
		}

		/// <summary>
		/// Resets the per-game flags, time and lives, builds the tower, and starts the grid
		/// coroutine. Controls only come on once the tutorial is complete. The previous best is
		/// saved before play can change it.
		/// </summary>
		public void StartGame()
		{
			towerPreBuilder.Create();

			previousHighscore = Player.Instance.data.score.best;
			LineReached = 3; //4 linhas no comeco

			isNewHighscore = false;
		    isRunning = true;
		    isGameOver = false;

			startTime = Time.time;
			_remainingLives = lives;

			extraLivesGranted = 0;
			rewindsUsed = 0;

			if (Player.Instance.data.hasCompletedTutorial)
				EnableControls();

			HighscoreParticles.Instance.StopImmediate();
			pieceLauncher.PresentNewPiece(targetScaleFactor:-1);
			Timing.RunCoroutine(_GenerateGrid());
		}

		/// <summary>
		/// Only works while paused and not over. Pushing startTime forward by the pause length
		/// keeps InGameTime counting play only.
		/// </summary>
		public void Resume()
		{
			if (!isPaused || isGameOver)
				return;

			isPaused = false;
			isRunning = true;

			timePaused = Time.time - pauseTime;
			startTime += timePaused;
			Time.timeScale = 1;

			Music.Play(0.3f);

			PauseMenu.Close();
			InGameMenu.Show();

			EventManager.Trigger_OnGameResumed();

			EnableControls();
		}

		/// <summary>
		/// Returns false when no pause happened: already paused, not running, game over, or no
		/// piece launched yet. A timeScale of 0 freezes physics and scaled coroutines.
		/// </summary>
		public bool Pause()
		{
			if (isPaused || !isRunning || isGameOver || PieceLauncher.instance.PiecesLaunched == 0)
				return false;

			isPaused = true;
			controls.enabled = false;
			EventManager.Trigger_OnGamePaused();

			timePaused = 0;
			Time.timeScale = 0;

			pauseTime = Time.time;
			return true;
		}

		/// <summary>
		/// Has three outcomes. A free extra life goes to a first game, or to every third session
		/// game from the second on (gamesPlayed 2 or 5 qualifies, since 3 and 6 divide by 3), while
		/// both best and score stay below minSpecialScore. A prompt appears once the score reaches
		/// the target. Otherwise EndGame runs.
		/// </summary>
		[ContextMenu("End Game")]
		public void GameOver()
		{
			isGameOver = true;
			isRunning = false;

			InGameMenu.Instance.OnGameStopped();
		    controls.enabled = false;

			InGameMenu.ClearGameplayMessages();
			GameTip.Instance?.Hide();

     		if (extraLivesGranted == 0 && (Player.Instance.data.gamesPlayed == 0 || (Session.Instance.data.gamesPlayed > 1 && ((Session.Instance.data.gamesPlayed + 1) % 3 == 0) ) ) && Player.Instance.data.score.best < GamePieceSettings.Instance.minSpecialScore && Score < GamePieceSettings.Instance.minSpecialScore)
			{
				ExtraLifeUI.GrantFreeExtraLife();
				extraLifeGrantedAtScore = Score;
			}
			else if (CurrentExtraLifeScoreTarget <= Score &&  Player.Instance.data.gamesPlayed > 0 && (enableMultipleExtraLives || extraLifeGrantedAtScore == 0))
			{
				ExtraLifeUI.ShowPrompt();

				extraLifeGrantedAtScore = Score;
				// The prompt's display time is added to startTime so it is not counted in
				// InGameTime.
				startTime += extraLifeUI.prompt.duration;
				
				EventManager.Trigger_OnGamePaused();
			}
     		else EndGame();
		}

		/// <summary>
		/// If a shown interstitial grants a life, the game gets a free extra life instead of
		/// ending. If no ad is shown, the method runs again with allowRewardedInterstitial false
		/// and goes straight to the teardown.
		/// </summary>
		public void EndGame(bool allowRewardedInterstitial = true)
		{
			if (allowRewardedInterstitial && AdsManager.Instance.grantExtraLifeOnInterstitialShown && AdsManager.Instance.WillShowInterstitial(AdMoment.GameOverEnter))
				AdsManager.Instance.ShowInterstitial((bool shownAd) => 
				{
					if(shownAd)
					{
						ExtraLifeUI.GrantFreeExtraLife();
						extraLifeGrantedAtScore = Score;
					}
					else EndGame(false);
				});
			else
			{
				// GameOver may already have set these. This covers direct calls that skip it.
				if(!isGameOver)
      			{
      				isGameOver = true;
      				isRunning = false;
      				InGameMenu.Instance.OnGameStopped();
      			}

				GameDuration = InGameTime;
				
		    	// The music pitch falls to zero before the music pauses.
		    	PlayMusicPitchEffect( () => Music.Pause() );

				EventManager.Trigger_OnGameCompleted(Score, LineReached, GameDuration);

				pieceLauncher.Stop();
				// The flat ground and grid are removed while the 3D ground grows in, both tied to
				// this GameObject's lifetime.
				Destroy(grid);
				ground.SetActive(false);
			    Timing.RunCoroutine(_Reveal3DGround().CancelWith(gameObject));

				InGameMenu.Close();
				AdsManager.Instance.OnGameOverEnter();
				// The menu opens 0.1 s later and is cancelled if this GameObject is destroyed.
				Timing.CallDelayed(0.1f, GameOverMenu.Show, gameObject);
			}
		}

	    /// <summary>
	    /// Clears isGameOver before setting RemainingLives, because the setter ignores writes
	    /// during game over. The menu is then told lives went from 0 to 1, whatever was stored
	    /// before.
	    /// </summary>
	    public void OnExtraLifeRewarded()
	    {
			isRunning = true;
			isGameOver = false;
	    	isExtraLife = true;
	    	extraLivesGranted++;
			extraLifeGrantedAtTime = Time.time;
	        
			RemainingLives = 1;
			InGameMenu.Instance.OnLivesChanged(1, 0);

		    EnableControls();
			Music.Play(2);

		    EventManager.Trigger_OnGameResumed();
		    
		    pieceLauncher.ResetTimer();

			// The piece in the launcher is replaced by a fresh one.
			pieceLauncher.RemoveLaunchingPiece(true);
			pieceLauncher.PresentNewPiece(targetScaleFactor:2);

			// The special piece gets frozen rotation and a special material. When it is released,
			// OnPieceReleased also freezes its x and fixes it after 2 s.
			if (GamePieceSettings.Instance.specialFirstExtraLifePiece)
			{
				pieceLauncher.currentPiece.hasSpecialFeatures = true;
				pieceLauncher.currentPiece.EmitParticles();
				pieceLauncher.currentPiece.Renderer.material = Theme.Piece.specialMaterial;
				pieceLauncher.currentPiece.Collider.material = GamePieceSettings.Instance.extraLifePhysicMaterial;
				pieceLauncher.currentPiece.Rigidbody.constraints |= RigidbodyConstraints.FreezeRotation;
			}
	    }

		public void OnPiecePresented(GamePiece piece)
		{
		    if (isGameOver)
		        return;
		}

	    /// <summary>
	    /// Placing the piece under the tower makes PiecesCount and Create3DGround see it.
	    /// </summary>
	    void OnPieceReleased(GamePiece piece)
	    {
	        if (isGameOver)
	            return;

			piece.transform.SetParent(Pieces.transform);

			if (piece.hasSpecialFeatures && GamePieceSettings.Instance.specialFirstExtraLifePiece)
			{
				piece.Rigidbody.constraints |= RigidbodyConstraints.FreezePositionX;

				Timing.CallDelayed(2, () => 
				{
					piece.Fix();
				}, gameObject);
			}
	    }

	    /// <summary>
	    /// Takes the last entry of lines as the piece's highest line. Early returns cover pause,
	    /// game over and an empty array.
	    /// </summary>
	    public void OnPieceLanded(GamePiece piece, int[] lines)
	    {
	        if (isGameOver || isPaused || !isRunning || lines.Length < 1)
	            return;

	        // Starts the grid if StartGame's build never happened or was lost.
	        if (!hasBuiltGrid && !isBuildingGrid)
				Timing.RunCoroutine(_GenerateGrid());

		    // Created once, after the tower holds a piece, because Create3DGround reads a piece's
		    // depth.
		    if (ground3D == null && PiecesCount > 0)
				Create3DGround();

			int lineReached = lines[lines.Length - 1];

			int linesToMove = Mathf.Max(0, lineReached - LineReached);

			bool lineReachedIncreased = lineReached > LineReached;
			if (lineReachedIncreased)
			{
				LineReached = lineReached;
				// Adds one progress entry for the new top; OnPieceChangedLine pads any further
				// lines it needs.
				perfectLinesProgress.Add(0);
				Music.Instance.Pitch += Theme.Piece.musicPitchChangePerLine;

				if (showLineReached && LineReached > staticLines)
				{
					if(LineReached % 3 == 0 || LineReached > 30 && LineReached <= 33 && Player.Instance.data.linesReached.highest < 33)
						ShowLineReachedMessage();
				}

				// Descent waits until the tutorial is complete.
				if (lineReached > staticLines && Player.Instance.data.hasCompletedTutorial)
					Timing.RunCoroutine(_DescendBoard(linesToMove));
			}

			// During a rewind no points are added here; OnPieceRewinded handles score for rewound
			// falls.
			if (!RewindPowerup.Instance.IsRewinding)
	        	Score += piece.ScoreValue;

	        // linesText lowers the score text by the lines the board is about to move, so it lines
	        // up with the piece after the descent. Example: 5 to 7 past the static lines gives 2,
	        // and 1 if the launcher moves with the board.
	        bool willMoveWithBoard = lineReachedIncreased && pieceLauncher.WillMoveWithBoard(Mathf.Max(0, LinesMoved - linesToMove));
			int linesText = LineReached > staticLines + 1 ? linesToMove : 0;
			if (willMoveWithBoard)
				--linesText;

	        ShowTextAbovePiece(piece, piece.ScoreValue, linesText);

			if (destroyWhenNextPieceLands.Count > 0)
			{
				for (int i = 0; i < destroyWhenNextPieceLands.Count; i++)
					Destroy(destroyWhenNextPieceLands[i]);

				destroyWhenNextPieceLands.Clear();
			}
	    }

		public void OnNewPieceFixed(GamePiece piece, int[] lines)
		{
		    if (isGameOver)
		        return;
		}

		/// <summary>
		/// Moves the piece's perfect-line share from its old lines to its new ones. Horizontal
		/// pieces count RelativeScale.x columns and others count 1. Example: two 4-wide pieces on
		/// one line of an 8-wide board reach exactly 8 and call OnPerfectLine. The equality test
		/// fires only when a line becomes full.
		/// </summary>
		public void OnPieceChangedLine(GamePiece piece, int[] from, int[] to, bool perfectlyPlaced)
		{
		    if (isGameOver)
		        return;

			// Pads the list so the highest target line has an entry.
			if (!piece.IsInLauncher)
				while (to.Length > 0 && to[to.Length - 1] > perfectLinesProgress.Count - 1)
					perfectLinesProgress.Add(0);

			if (perfectPieces.Contains(piece))
				RemovePerfectLinesProgress(piece, from);

			if (perfectlyPlaced && !piece.IsInLauncher)
			{
				perfectPieces.Add(piece);

				foreach (var line in to)
				{
					perfectLinesProgress[line] += piece.IsHorizontal ? (int)piece.RelativeScale.x : 1;
					if (perfectLinesProgress[line] == boardSize.x)
						OnPerfectLine(line, piece);
				}
			}
			else perfectPieces.Remove(piece);
		}

		/// <summary>
		/// Ignored during the immunity after an extra life and while the rewind unlock UI is
		/// visible. Otherwise the piece's points are taken back and one life is lost, which may
		/// call GameOver.
		/// </summary>
		void OnPieceFell(GamePiece piece)
		{
			if (isGameOver || Time.time - extraLifeGrantedAtTime < GamePieceSettings.Instance.secondsImmuneAfterExtraLife || RewindPowerup.Instance.unlockedUI != null && RewindPowerup.Instance.unlockedUI.activeInHierarchy)
				return;

		    int delta = -piece.ScoreValue;
		    Score += delta;

			if (Player.Instance.data.hasCompletedTutorial)
				InGameMenu.ShowTextAt(delta.ToString(), CenteredMessagePosition, fontSize:26, shadow: false, duration:1f, moveSpeed: 13.5f, targetScale: 0.5f);

		    RemainingLives--;
		}

		/// <summary>
		/// Undoes a fall when a fallen piece is rewound to any other state, giving back the life
		/// and the points.
		/// </summary>
		void OnPieceRewinded(RewindTracker tracker)
		{
			if (tracker.piece.HasFell && tracker.TargetState != GamePiece.State.Fell)
			{
				RemainingLives++;
				Score += tracker.piece.ScoreValue;
			}
		}

		/// <summary>
		/// Places the text half a piece height plus pieceScoreOffset above the piece's centre, then
		/// lowers it by linesIncreased line heights. Off-screen positions snap to 1 unit beyond the
		/// ground's side, or 1.5 units below the ground.
		/// </summary>
		public void ShowTextAbovePiece(GamePiece piece, string text, int linesIncreased)
		{
			if (InGameMenu.Instance == null)
				return;
			
		    var transform = piece.transform;
		    var position = transform.position;

		    position.y += transform.localScale.y / 2;
		    position.y += pieceScoreOffset;
			position.y -= linesIncreased * LineHeight;

		    var screenPos = piece.PositionInScreen(System.MainCamera);

		    if (screenPos.x < 0)
		        position.x = ground.transform.position.x - ground.transform.localScale.x / 2 - 1;
		    else if (screenPos.x > Screen.width)
		        position.x = ground.transform.position.x + ground.transform.localScale.x / 2 + 1;

			if (screenPos.y < 0)
		    	position.y = ground.transform.position.y - 1.5f;

			InGameMenu.ShowTextAt(text, position, fontSize:20, shadow: false, duration:1f, moveSpeed: 13.5f, targetScale: 0.5f);
		}

		public void ShowTextAbovePiece(GamePiece piece, int value, int linesIncreased)
		{
			// 5 gives "+5", -5 gives "-5", and 0 gives "+0".
			string text = value < 0 ? value.ToString() : "+" + value;
			ShowTextAbovePiece(piece, text, linesIncreased);
		}

		[ContextMenu("Show Line Reached Message")]
		void ShowLineReachedMessage()
		{
			int? goalTowards = RanksManager.NextRank?.goal - 3; //+1 for the delay on showing the message, + 2 to it becoming a rank 1 from a 0

			// Example: with a next goal of 100, no line messages show from score 97 on. A null
			// goal never blocks them.
			if (goalTowards != null && Score >= goalTowards)
				return;

			Timing.CallDelayed(0.33f, () =>
			{				
				// Checked when the delayed call runs, so a highscore or perfect line in the
				// meantime still hides the message.
				if (Time.time - highscoreBeatenTime < 3 || Time.time - lastPerfectLineTime < 1.5f)
					return;

				if (isRunning && InGameMenu.Instance != null)
				{
					InGameMenu.ShowTextAt(ScriptLocalization.Line + " " + LineReached, CenteredMessagePosition, fontSize:18, shadow: true, duration:1.25f, moveSpeed: 0, targetScale:1.4f);
				}
			});
		}

		void ShowPerfectLineMessage(int line)
		{
			if (InGameMenu.Instance == null)
				return;

			// The streak picks the message tier: 1 or less, 2, 3, and 4 or more.
			int streak = PerfectLinesStreak(line);
			string message = ScriptLocalization.Message.Perfect_Line_1;

			if (streak == 2)
				message = ScriptLocalization.Message.Perfect_Line_2;
			else if (streak == 3)
				message = ScriptLocalization.Message.Perfect_Line_3;
			else if (streak >= 4)
				message = ScriptLocalization.Message.Perfect_Line_4;

			Timing.CallDelayed(0.05f, () =>
			{
				StringBuilder builder = new StringBuilder();
				builder.Append(message);
				// The bonus line uses a smaller rich-text size inside the same text.
				builder.Append("!\n<size=16>+");
				builder.Append(GamePieceSettings.Instance.perfectLineBonus);
				builder.Append(" ");
				builder.Append(ScriptLocalization.Bonus);
				builder.Append("</size>");

				InGameMenu.ShowTextAt(builder.ToString(), CenteredMessagePosition, fontSize:26, shadow: true, duration:2f, moveSpeed: 0, targetScale:1.1f);
			});
		}

		/// <summary>
		/// Reverses the addition in OnPieceChangedLine, choosing width by wasPerfectHorizontal
		/// instead of IsHorizontal.
		/// </summary>
		void RemovePerfectLinesProgress(GamePiece piece, int[] lines)
		{
			for (int i = 0; i < lines.Length; i++)
				perfectLinesProgress[lines[i]] -= piece.wasPerfectHorizontal ? (int)piece.RelativeScale.x : 1;
		}

	    /// <summary>
	    /// Lerps pitch from its current value to 0 over the transition while volume is scaled down.
	    /// Halfway through a 0.35 s transition, pitch is half the start. At the end the theme pitch
	    /// and full volume come back, then onComplete runs.
	    /// </summary>
	    void PlayMusicPitchEffect(Action onComplete = null)
	    {
		    float startPitch = Music.Instance.Pitch;
		    float transitionStartTime = Time.time;

		    Music.Instance.VolumeFactor = gameOverPitchVolumeAdjust;

		    Timing.CallContinuously(gameOverPitchTransitionDuration, () => 
			{
				Music.Instance.SetPitchImmediate(Mathf.Lerp(startPitch, 0, (Time.time - transitionStartTime) / gameOverPitchTransitionDuration));
			},
			() =>
			{
				Music.Instance.SetPitchImmediate(Theme.Piece.music.pitch);
				Music.Instance.VolumeFactor = 1;

				if (onComplete != null)
					onComplete();
			});
	    }

		[ContextMenu("Play Music Pitch Effect")]
		void __Editor_PlayMusicPitchEffect()
	    {
	    	PlayMusicPitchEffect();
	    }

	    /// <summary>
	    /// Pays a line at most once. If a piece on the line is still moving, the award stops for
	    /// now, unless that piece is lastPiece and is still perfectly placed after its lines are
	    /// recalculated. Otherwise every piece on the line is fixed and shown, and the bonus is
	    /// added.
	    /// </summary>
	    void OnPerfectLine(int line, GamePiece lastPiece)
	    {
			if (RewindPowerup.Instance.IsRewinding || _linesBeingHandled.Contains(line) || perfectLinesAwarded.Contains(line))
				return;
			
			_linesBeingHandled.Add(line);

			GamePiece[] pieces = perfectPiecesAtLine(line).ToArray();
			
			foreach (var piece in pieces)
			{
				if (piece.isMoving)
				{
					if (piece == lastPiece)
						piece.CalculateLines();

					if (!piece.isPerfectlyPlaced || piece != lastPiece)
					{
						_linesBeingHandled.Remove(line);
						return;
					}
				}
			}

			foreach (var piece in pieces)
			{
				piece.Fix();
				ShowTextAbovePiece(piece, piece.ScoreValue, 0);
			
				if (animatePerfectLinePieces)
				{
					piece.EmitParticles();
					piece.Renderer.material = Theme.Piece.specialMaterial;
				}
			}

			Score += GamePieceSettings.Instance.perfectLineBonus;
			lastPerfectLineTime = Time.time;

			Player.Instance.data.perfectLines++;

			FallingStars.Emit();

			// The sound and message are skipped on the exact count that meets the achievement
			// goal, and within 3 s of a highscore.
			if (Player.Instance.data.perfectLines != Player.Instance.data.achievements.architect.goal)
			{
				if (Time.time - highscoreBeatenTime > 3)
				{
					SFX.Play(perfectLineSound.clip, perfectLineSound.output, perfectLineSound.volume, perfectLineSound.pitch + perfectLinePitchChangePerStreak * (PerfectLinesStreak(line) - 1));
					ShowPerfectLineMessage(line);
				}
			}

			EventManager.Trigger_OnPerfectLine(line);

			// Swapping from the handling list to the awarded list keeps later calls for this line
			// from doing anything.
			_linesBeingHandled.Remove(line);
			perfectLinesAwarded.Add(line);
			
			return;
	    }

		/// <summary>
		/// The flag is set even when the score is below the special minimum, so no later
		/// celebration happens in the same game. If settings are missing, 30 is used as the
		/// minimum.
		/// </summary>
		void OnHighscoreBeaten()
		{
			isNewHighscore = true;

		    if (Score >= (GamePieceSettings.Instance == null ? 30 : GamePieceSettings.Instance.minSpecialScore))
		    {
		        highscoreBeatenTime = Time.time;

				if (InGameMenu.Instance != null)
					InGameMenu.Instance.OnHighscoreBeaten();

			    SFX.OnNewHighscore();

		        if (playParticlesOnHighscore && HighscoreParticles.Instance != null)
		        {
			        HighscoreParticles.Instance.Play();

					if (!playParticlesContinuously)
					{
						Timing.CallDelayed(highscoreParticlesDuration, () =>
						{
							if (HighscoreParticles.Instance != null)
								HighscoreParticles.Instance.Stop();
						}, gameObject);
					}
		        }	           
		    }
		}

	    /// <summary>
	    /// With a delay of 0 controls switch on at once; otherwise the switch is cancelled if this
	    /// GameObject is destroyed first.
	    /// </summary>
	    public void EnableControls(float delay = 0.3f)
	    {
			if (delay == 0)
				instance.controls.enabled = true;
			else Timing.CallDelayed(delay, () => 
			{
				instance.controls.enabled = true;
			}, gameObject);
	    }

		/// <summary>
		/// Clones the ground and keeps it hidden until EndGame. It takes the piece theme's first
		/// material without its normal map, or the configured material with ambient coloring. Its
		/// depth is the first tower piece's z scale times ground3DScalingZ, so 1 × 2 gives 2.
		/// </summary>
		private void Create3DGround()
		{
			ground3D = Instantiate(ground, ground.transform.parent);
			ground3D.name = "Ground 3D";
			ground3D.SetActive(false);

			if (ground3DMaterialMatchesPieces && !Theme.Piece.name.Equals("Standard"))
			{
        		ground3D.GetComponent<Renderer>().material = Theme.Piece.materials[0];
				ground3D.GetComponent<Renderer>().material.SetTexture("_Normal", null); //remove outline, which creates a weird effect on the ground and has no use for it
			}
	        else if (!ground3DMaterialMatchesPieces && ground3DMaterial != null)
			{
				ground3D.GetComponent<Renderer>().sharedMaterial = ground3DMaterial; //must be shared material to update in editor properly
				ground3D.GetComponent<MinimalistColoring>().ApplyAmbientColoring();
			}

			var scale = Pieces.GetComponentInChildren<GamePiece>().transform.localScale;
			ObjectManager.SetScaleZ(ground3D, scale.z * ground3DScalingZ);
		}

		/// <summary>
		/// Grows the z scale from 0 to its stored value over duration. The last step may pass 1,
		/// but Lerp clamps it.
		/// </summary>
		private IEnumerator _Reveal3DGround(float duration = 0.3f)
		{
			// A game can end before any piece has landed, so before OnPieceLanded created it.
			if (ground3D == null)
				Create3DGround();
			ground3D.SetActive(true);

			float progress = 0; 
			float z = ground3D.transform.localScale.z;

			while (progress < 1f)
		    {
		        progress += Timing.DeltaTime / duration;
				ObjectManager.SetScaleZ(ground3D, Mathf.Lerp(0, z, progress));
				yield return 0;
			}
		}

		/// <summary>
		/// Builds boardSize.y lines one after another on the shared fade material, adjusted for the
		/// screen ratio. Each line waits until the previous one reports it is finished. topLineY
		/// ends one line above the last built line.
		/// </summary>
		IEnumerator _GenerateGrid()
	    {
			isBuildingGrid = true;
			grid = new GameObject();
			grid.transform.SetParent(transform, false);
			grid.name = "Grid";

			cellRenderer = cell.GetComponent<Renderer>();
			cellRenderer.sharedMaterial.SetFloat(ID_FADE_START , cellInitialFadeStart + cellFadeResponsiveRatio * (1 - ResponsiveManager.Instance.ResponsiveRatio));
			cellRenderer.sharedMaterial.SetFloat(ID_FADE_END, cellInitialFadeEnd + cellFadeResponsiveRatio * (1 - ResponsiveManager.Instance.ResponsiveRatio));

			float baseline = GridBaseline.y;
			for (int line = 0; line < boardSize.y; line++)
			{
				Timing.RunCoroutine(_GenerateLine(baseline + LineHeight * line));

				while (isBuildingLine)
					yield return 0;

				yield return 0;
			}

			topLineY = baseline + LineHeight * boardSize.y;

			hasBuiltGrid = true;
			isBuildingGrid = false;
	    }

		public void ClearGrid() { Destroy(grid); }
		public void ClearPieces() { Destroy(Pieces); }

		/// <summary>
		/// Lays cells in alternating directions. Even lines go left to right, odd lines right to
		/// left, so the build zigzags upward. Example: y - distanceDescended = 2.0125 with
		/// LineHeight 1.00625 floors to 2, an even line. It stops if the grid is destroyed
		/// mid-build.
		/// </summary>
		IEnumerator _GenerateLine(float y)
		{
			if (grid == null)
				yield break;

			isBuildingLine = true;

			float step = cellSize + cellMargin;

			Vector3 scale = new Vector3(cellSize, cellSize, 0.01f);

			bool isEvenLine = Mathf.Floor((y - distanceDescended) / LineHeight) % 2 == 0;

			Vector3 position = new Vector3(isEvenLine ? (-ground.transform.localScale.x + cellSize) / 2 : (ground.transform.localScale.x - cellSize) / 2,
			                               y,
										   gridZ);

			for (int x = 0; x < boardSize.x; x++)
			{
			    var gameObject = Instantiate(cell, position, Quaternion.identity, grid.transform);
			    gameObject.transform.localScale = scale;

			    position.x += isEvenLine ? step : -step;

				yield return Timing.WaitForSeconds(buildSpeed);

				if (grid == null)
					yield break;
			}

			yield return 0;

			isBuildingLine = false;
		}

		/// <summary>
		/// Moves one line per call and starts itself again for the rest, so 3 lines take three
		/// calls in turn. It waits for the grid and any line build, then claims isBuildingLine. The
		/// _GenerateLine it starts releases that lock, which lets the next call go on.
		/// </summary>
		IEnumerator _DescendBoard(int lines)
		{
			while (isBuildingLine || !hasBuiltGrid)
		        yield return 0;

			isBuildingLine = true;

			yield return 0;

			if (!isRunning)
			{
				isBuildingLine = false;
				yield break;
			}

			if (++LinesMoved > linesUntilStandardSize)
			{
				if (Theme.Background.hueChangePerLineReached != 0)
					DynamicGradient.Change(Theme.Background.hueChangePerLineReached);
					
				if (Theme.Background.intensityChangePerLineReached != 0)
					DynamicGradient.ChangeIntensity(Theme.Background.intensityChangePerLineReached);
			}

		    // One line height downward. The sign flips when the launcher moves with the board, and
		    // that value is what OnBoardMoved receives.
		    float changeY = -cellSize - cellMargin;

		    if (pieceLauncher.WillMoveWithBoard(LinesMoved))
		        changeY *= -1;

			// Lowering the board moves Baseline with it and adds one LineHeight to
			// distanceDescended, which keeps line parity correct.
			if (!pieceLauncher.WillMoveWithBoard(LinesMoved))
			{
			    ObjectManager.MoveY(gameObject, changeY);
			    Baseline.y += changeY;

			    distanceDescended -= changeY;

			    ++LinesDescended;
			}
			else if (linesUntilStandardSize > LinesMoved)
			{
				float fadeEnd = cellRenderer.sharedMaterial.GetFloat(ID_FADE_END);

				// Each step raises the fade end by (standard - initial + responsive term) / steps.
				// Example: (0.9 - 0.725 + 0) / 3 ≈ 0.058 per move at ResponsiveRatio 1, stopping
				// once standard is reached.
				if (fadeEnd < CellStandardFadeEnd)
					cellRenderer.sharedMaterial.SetFloat(ID_FADE_END, fadeEnd + (CellStandardFadeEnd - cellInitialFadeEnd + cellFadeResponsiveRatio * (1 - ResponsiveManager.Instance.ResponsiveRatio)) / CellFadeSteps);

				if (LinesMoved > 1)
					topLineY += LineHeight;
			}

		    Timing.RunCoroutine(_GenerateLine(topLineY));

			EventManager.Trigger_OnBoardMoved(changeY);

		    if (lines > 1)
		    {
		    	Timing.RunCoroutine(_DescendBoard(--lines));
			}
		}

		/// <summary>
		/// Only y comes from the scene: the next-piece indicator's height plus offsetY, with x and
		/// z set to 0.
		/// </summary>
		public Vector3 Center(float offsetY = 0)
		{
		    var position = System.MainCamera.ScreenToWorldPoint(new Vector3(Screen.width / 2, Screen.height / 2, System.MainCamera.nearClipPlane));
		    position.x = 0;
			position.y = PieceLauncher.instance.nextPieceIndicator.transform.position.y + offsetY;
		    position.z = 0;
		    return position;
		}

		/// <summary>
		/// Same point as Center, but at the height of the next grid line to be built.
		/// </summary>
		public Vector3 Top(float offsetY = 0)
		{
			var position = Center();
			position.y = topLineY + offsetY;
			return position;
		}
    }
}

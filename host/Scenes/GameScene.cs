// The "Game" scene and the menus that a round loads: "Pre-Game Menu" and "In-Game Menu".
using DropnUp;
using Fennevo.Audio;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
	public static partial class Scenes
	{
		// The launcher's height: the first grid (8 lines) ends near y 9, the piece slides 1.2 above it.
		const float LauncherY = 10.5f;

		// The loaded Game scene's screenshot, which the game-over share buttons hand on to.
		static ScreenshotUI screenshotUI;

		static void Game()
		{
			// Woken first: the indicator and pieces read it. A root, as it keeps itself across loads.
			var settings = Make.Root("Game Piece Settings");
			settings.Add<GamePieceSettings>(s =>
			{
				s.hasTimeLimit = true;
				s.extraLifePhysicMaterial = new PhysicMaterial { name = "Extra Life", bounciness = 0 };
				s.lightingTextures = new Texture[] { new Texture2D(4, 4), new Texture2D(4, 4), new Texture2D(4, 4) };
			});

			var root = Make.Root("Game");
			root.Add<DropnUp.Game>();

			// The board and its ground; the ground's top is where a piece of line 1 rests.
			var board = Make.Object("Board", root);
			var ground = Make.Object("Ground", board);
			ground.transform.localScale = new Vector3(Assets.BoardWidth, 1, 1);
			ground.transform.localPosition = new Vector3(0, Assets.LandingY - Assets.LineHeight / 2 - 0.5f, 0);
			ground.Add<MeshFilter>(f => f.mesh = Make.Mesh("Ground"));
			ground.Add<MeshRenderer>(r => r.sharedMaterial = Make.Material("Ground"));
			ground.Add<BoxCollider>();
			ground.Add<MinimalistColoring>();

			// The launcher: its x scale is the timer bar, its audio the time warning.
			var launcher = Make.Object("Piece Launcher", root);
			launcher.transform.position = new Vector3(0, LauncherY, 0);
			launcher.transform.localScale = new Vector3(0, 0.1f, 0.1f);
			launcher.Add<MeshFilter>(f => f.mesh = Make.Mesh("Launcher"));
			launcher.Add<MeshRenderer>(r => r.sharedMaterial = Make.Material("Launcher"));
			launcher.Add<AudioSource>(a => { a.playOnAwake = false; a.clip = Make.Clip("Time Warning"); });

			var guideline = Make.Object("Guideline", root);
			guideline.Add<MeshFilter>(f => f.mesh = Make.Mesh("Guideline"));
			guideline.Add<MeshRenderer>(r => r.sharedMaterial = Make.Material("Guideline", new Color(1, 1, 1, 0.1f)));

			var indicator = Make.Object("Next Piece Indicator", root);
			indicator.transform.position = new Vector3(3.2f, LauncherY + 3.2f, 0);
			var indicatorRenderer = indicator.Add<SpriteRenderer>();
			var nextPieceIndicator = indicator.Add<NextPieceIndicator>(n =>
			{
				n.Renderer = indicatorRenderer;
				n.sprites = new[] { Make.Sprite("Next x1"), Make.Sprite("Next x2"), Make.Sprite("Next x3") };
			});

			var preBuilder = root.Child<TowerPreBuilder>("Tower Pre-Builder", t =>
			{
				t.towers = Assets.Towers;
				t.tutorialTower = Assets.TutorialTower;
			});

			// Canvases that Board names: the one with all in-game UI, and the controls.
			var ui = Make.Canvas(root, "UI");
			var controls = Make.Canvas(root, "Controls");

			// The tip panel: hidden by its animator until a tip shows. It belongs to the game (it reads
			// the board and turns itself off when a game completes), so each game gets a fresh one,
			// and it wakes after UpdateManager has mended an old save's tips list.
			var tip = ui.gameObject.Child<Animator>("Game Tip");
			var tipBackground = Make.UI("Tip Background", tip, false);
			tipBackground.Add<Image>();
			var tipTitle = Make.Text(tip.gameObject, "Tip Title");
			var tipDescription = Make.Text(tip.gameObject, "Tip Description");
			tip.gameObject.Add<GameTip>(t =>
			{
				t.title = tipTitle;
				t.description = tipDescription;
				t.background = tipBackground;
			});
			// The panel keeps within 85% of the screen's width, and its description fits inside it.
			var tipRect = (RectTransform)tip.transform;
			tipRect.sizeDelta = new Vector2(1000, 400);
			tip.gameObject.Add<Fennevo.MaxScreenWidth>(m =>
			{
				m.rectTransform = tipRect;
				m.canvas = ui;
			});
			tipDescription.gameObject.Add<Fennevo.FitWidth>(f =>
			{
				f.elementToFit = tipRect;
				f.padding = 40;
			});

			var extraLife = ExtraLifeUI(ui.gameObject);
			var refill = RewindRefillUI(ui.gameObject);

			board.Add<Board>(b =>
			{
				b.ground = ground;
				b.ground3DMaterial = Make.Material("Ground 3D");
				b.baselineY = Assets.LandingY;
				b.pieceLauncher = launcher.Add<PieceLauncher>(l =>
				{
					l.nextPieceIndicator = nextPieceIndicator;
					l.piecePrefab = Assets.PiecePrefab;
					l.guideline = guideline.Add<Guideline>();
					l.downsizeRate = 0.002f;
					// Where the launcher stops rising with the board: the piece stays below the
					// top of the main camera's view (y 15).
					l.targetY = 13.2f;
					l.targetYWithAds = 12.6f;
				});
				b.towerPreBuilder = preBuilder;
				b.parentUICanvas = ui;
				b.controls = controls;
				b.extraLifeUI = extraLife;
				b.perfectLineSound = new Sound(Make.Clip("Perfect Line"), null, 1, 1);
				b.cell = Assets.CellPrefab;
			});

			// The intro's message template: its copies are placed beside it and faded in and out.
			// Only the copies get the "Gameplay Message" tag (GameIntro sets it), as
			// InGameMenu.ClearGameplayMessages destroys every active object with that tag.
			var introTemplate = Make.Text(ui.gameObject, "Intro Message Template");
			root.Child<GameIntro>("Game Intro", g => g.messageTemplate = introTemplate);

			root.Child<ThemeInGameUpdater>("Theme In-Game Updater");
			// The theme lab, a development tool switched on in the inspector: it drifts the sky at
			// its speed and applies a trial material to the board's pieces.
			root.Child<ThemeLab>("Theme Lab", t =>
			{
				t.pieces = board;
				t.material = Make.Material("Theme Lab");
				t.enabled = false;
			});

			var fade = Make.Object("Tower Fade", board);
			fade.transform.localPosition = new Vector3(0, ground.transform.localPosition.y - 1, -0.5f);
			fade.transform.localScale = new Vector3(Assets.BoardWidth + 4, 2, 1);
			fade.Add<MeshFilter>(f => f.mesh = Make.Mesh("Tower Fade"));
			fade.Add<MeshRenderer>(r => r.sharedMaterial = Make.Material("Tower Fade"));
			fade.Add<TowerFade>();

			var vignette = Make.UI("Vignette", ui).Add<RawImage>();
			vignette.gameObject.Add<GameVignette>(v => v.vignette = vignette);

			// The game-over views: the 3D viewer (a TouchOrbit, disabled until the game-over
			// screen) and the square screenshot's frame, inactive until Share opens it.
			// The match leans from the height to the width on a narrow screen, as the System canvas's.
			ui.GetComponent<CanvasScaler>().matchWidthOrHeight = 1f;
			var responsive = ui.gameObject.Add<Fennevo.Responsive.ResponsiveCanvas>(r =>
			{
				r.targetCanvas = ui.GetComponent<CanvasScaler>();
				r.responsiveModeAdjustFactor = -5f;
			});
			root.Child<Board3DViewer>("Board 3D Viewer", v =>
			{
				v.responsiveCanvas = responsive;
				v.targetY = Assets.LandingY;
				v.transitionObjectsOnEnd = new Board3DViewer.TransitionObject[0];
				v.enabled = false;
			});
			var screenshot = Make.UI("Screenshot", ui, false);
			screenshotUI = screenshot.Add<ScreenshotUI>(s =>
			{
				s.title = Make.Text(screenshot, "Screenshot Title", "Drop'n Up").rectTransform;
				s.scoreLabel = Make.Text(screenshot, "Screenshot Score Label");
				s.score = Make.Text(screenshot, "Screenshot Score");
			});

			PieceRotator(controls.gameObject);
			RewindPowerup(controls.gameObject, refill);
			Tutorial(root, ui.gameObject, board);

			// Sky effects that the board starts: rain (with its lightning) at night, falling stars on
			// perfect lines. A root after the game's, so the board's OnDisable still finds the rain.
			var sky = Make.Root("Game Sky");
			var rain = Make.Object("Rain", sky);
			var rainParticles = Particles(rain, "Rain Particles");
			var rainAudio = rain.Add<AudioSource>(a => { a.playOnAwake = false; a.loop = true; a.clip = Make.Clip("Rain", 10); });
			var thunder = Make.Object("Thunder", rain).Add<AudioSource>(a => { a.playOnAwake = false; a.clip = Make.Clip("Thunder", 3); });
			var lightning = rain.Add<BackgroundFlash>(f =>
			{
				f.playPeriodically = true;
				f.onlyWhenRaining = true;
				f.audioSource = thunder;
				f.enabled = false;
			});
			rain.Add<Rain>(r =>
			{
				r.particles = rainParticles;
				r.audioSource = rainAudio;
				r.lightningStrikes = lightning;
			});
			// The rain covers the main camera's view.
			rain.transform.position = new Vector3(0, 0, 10);
			rain.Add<Fullscreen>(f => f.TargetCamera = DropnUp.System.MainCamera);
			var stars = Make.Object("Falling Stars", sky);
			stars.Add<ParticleSystem>(p => { var main = p.main; main.playOnAwake = false; });
			stars.Add<FallingStars>();

			settings.SetActive(true);
			root.SetActive(true);
			sky.SetActive(true);
		}

		/// <summary>ExtraLifeUI, active at load (it hides itself in Awake), with its prompt.</summary>
		static ExtraLifeUI ExtraLifeUI(GameObject parent)
		{
			var go = Make.UI("Extra Life", parent);
			var promptGo = Make.UI("Extra Life Prompt", go, false);
			var prompt = promptGo.Add<ExtraLifePromptUI>(p =>
			{
				p.canvas = promptGo.Add<CanvasGroup>();
				p.countdownSound = new Sound(Make.Clip("Countdown", 6), null, 1, 1);
				p.passiveTitle = Make.Text(promptGo, "Extra Life Title", I2.Loc.ScriptLocalization.Title_Extra_Life.Chooser).gameObject;
				p.expressiveTitle = Make.Text(promptGo, "Extra Life Highscore Title", I2.Loc.ScriptLocalization.Title.New_Highscore).gameObject;
				p.almostThereText = Make.Text(promptGo, "Almost There", I2.Loc.ScriptLocalization.Message.Almost_Milestone);
				p.almostThereText.gameObject.SetActive(false);
				p.pointsLeftText = Make.Text(promptGo, "Points Left", I2.Loc.LocalizationManager.GetTranslation("Message/Points Left"));
				p.pointsLeftText.gameObject.Add<I2.Loc.LocalizationParamsManager>();
				p.pointsLeftText.gameObject.SetActive(false);
				p.timer = Make.Text(promptGo, "Timer");
				p.fastForwardButton = Make.Button(promptGo, "Fast Forward").gameObject;
			});
			prompt.fastForwardButton.GetComponent<Button>().onClick.AddListener(prompt.FastForward);
			Make.Button(promptGo, "Watch Ad", prompt.OnExtraLifeRequested);

			var success = Make.UI("Extra Life Received", go, false);
			var extraLife = go.Add<ExtraLifeUI>(e =>
			{
				e.prompt = prompt;
				e.successMessage = success;
				e.successMessageTitle = Make.Text(success, "Extra Life Received Title");
				e.brightOverlay = Make.UI("Bright Overlay", go, false);
				e.brightOverlay.Add<Image>();
			});
			return extraLife;
		}

		/// <summary>The refill offer, inactive until the rewind button opens it (its OnEnable pauses the board).</summary>
		static RewindRefillUI RewindRefillUI(GameObject parent)
		{
			var go = Make.UI("Rewind Refill", parent, false);
			var prompt = Make.UI("Rewind Refill Prompt", go);
			Make.Text(prompt, "Rewind Refill Title", I2.Loc.LocalizationManager.GetTranslation("Powerup/Rewind/Refill/Title"));
			var refill = go.Add<RewindRefillUI>(r =>
			{
				r.prompt = prompt;
				r.powerupRefillAnimator = new RuntimeAnimatorController { name = "Rewind Refill" };
				r.refillParticles = Particles(go, "Refill Particles");
				r.refillSFX = new Sound(Make.Clip("Rewind Refill"), null, 1, 1);
			});
			Make.Button(prompt, "Refill", refill.OnRefillRequested);
			Make.Button(prompt, "No Thanks", refill.Close);
			return refill;
		}

		static void PieceRotator(GameObject parent)
		{
			var go = Make.UI("Piece Rotator", parent);
			// At the bottom of the screen: lifted above the banner while one shows.
			go.Add<AboveBannerAd>(a => { a.isUIElement = true; a.useLocalPosition = true; });
			// The group that Hide turns off is a child, so the rotator itself stays subscribed.
			var group = Make.Group(go, "Rotator");
			var transitionable = Make.Group(group.gameObject, "Rotator Transition");
			var button = Make.Button(transitionable.gameObject, "Rotate");
			button.gameObject.Add<Image>();
			var tint = button.gameObject.Add<AmbientTint>();
			var rotator = go.Add<PieceRotator>(r =>
			{
				r.canvasGroup = group;
				r.transitionableCanvas = transitionable;
				r.button = button;
				r.buttonTint = tint;
			});
			button.onClick.AddListener(rotator.OnClick);
		}

		static void RewindPowerup(GameObject parent, RewindRefillUI refill)
		{
			var go = Make.UI("Rewind Powerup", parent);
			go.Add<AboveBannerAd>(a => { a.isUIElement = true; a.useLocalPosition = true; });
			var group = go.Add<CanvasGroup>();
			var transitionable = Make.Group(go, "Rewind Transition");
			var button = Make.Button(transitionable.gameObject, "Rewind");
			button.gameObject.Add<Image>();
			var available = Make.UI("Rewinds Available", transitionable);
			var shape = Make.UI("Rewinds Shape", available).Add<Image>();
			var timer = Make.UI("Rewind Timer", transitionable).Add<Image>();
			var unlocked = Make.UI("Rewind Unlocked", go, false);
			var rewind = go.Add<RewindPowerup>(r =>
			{
				r.activationParticles = Particles(go, "Rewind Particles");
				r.sound = new Sound(Make.Clip("Rewind"), null, 1, 1);
				r.unlockedUI = unlocked;
				r.unlockedBadgeAnimator = Make.UI("Rewind Badge", unlocked).Add<Animator>();
				r.instruction = Make.Text(unlocked, "Rewind Instruction", I2.Loc.ScriptLocalization.Tutorial.Rewind);
				r.unlockedParticles = Particles(unlocked, "Rewind Unlocked Particles");
				r.unlockedAnimatorController = new RuntimeAnimatorController { name = "Rewind Unlocked" };
				r.refillUI = refill;
				r.canvasGroup = group;
				r.transitionableCanvas = transitionable;
				r.rewindsAvailable = Make.Text(available, "Rewinds", "5");
				r.rewindsUnavailable = Make.Text(available, "No Rewinds", "0");
				r.rewindsUnavailable.gameObject.SetActive(false);
				r.rewindsAvailableUI = available;
				r.rewindsAvailableShapeTint = shape.gameObject.Add<AmbientTint>();
				r.button = button;
				r.buttonTint = button.gameObject.Add<AmbientTint>();
				r.timerTint = timer.gameObject.Add<AmbientTint>();
				r.timer = timer;
				r.spotlights = Make.UI("Rewind Spotlights", go, false);
				r.shadow = Make.UI("Rewind Shadow", go, false);
				r.animator = go.Add<Animator>();
				r.defaultAnimatorController = new RuntimeAnimatorController { name = "Rewind" };
			});
			rewind.animator.runtimeAnimatorController = rewind.defaultAnimatorController;
			button.onClick.AddListener(rewind.OnClick);
		}

		/// <summary>The tutorial, after the board (its OnEnable reads the controls); it removes itself for a returning player.</summary>
		static void Tutorial(GameObject root, GameObject ui, GameObject board)
		{
			var hint = Make.UI("Launch Hint", ui, false);
			var hintText = Make.Text(hint, "Hint");
			var dropZone = Make.Object("Drop Zone", board);
			dropZone.Add<MeshFilter>(f => f.mesh = Make.Mesh("Drop Zone"));
			dropZone.Add<MeshRenderer>(r => r.sharedMaterial = Make.Material("Drop Zone", new Color(1, 1, 1, 0.3f)));
			var line = Vector3.one * Assets.CellSize;
			root.Child<Tutorial>("Tutorial", t =>
			{
				t.launchHint = hint;
				t.launchHintText = hintText;
				t.dropZone = dropZone;
				t.steps = new[]
				{
					// 1: a single block fills the gap of line 1, a perfect line.
					new DropnUp.Tutorial.StepDetails { pieceSize = 1, landingLine = 1, shouldMakePerfectLine = true, slowMotionDuration = 1.5f,
						hint = "Tutorial/1/Message 1", hintPosition = new Vector3(0, 200, 0),
						dropZonePosition = new Vector3(Assets.ColumnX(3, 1), Assets.LineY(1), 0.5f), dropZoneScale = line,
						enableTip = true, tipTitle = "Title/Tip", tipDescription = "Tip/Release" },
					// 2: a double fills line 2.
					new DropnUp.Tutorial.StepDetails { pieceSize = 2, landingLine = 2, shouldMakePerfectLine = true, slowMotionDuration = 1.5f,
						hint = "Tutorial/1/Message 2", hintPosition = new Vector3(0, 200, 0),
						dropZonePosition = new Vector3(Assets.ColumnX(2, 2), Assets.LineY(2), 0.5f), dropZoneScale = new Vector3(2 * Assets.LineHeight - Assets.CellMargin, Assets.CellSize, Assets.CellSize),
						enableTip = true, tipTitle = "Title/Tip", tipDescription = "Tip/Perfect Line" },
					// 3: a block dropped at the far left tips off the tutorial tower's ledge, falls and costs a life.
					new DropnUp.Tutorial.StepDetails { pieceSize = 1, landingLine = 1, launcherStartDirection = -1, slowMotionDuration = 1.5f,
						completionMessage = "Message/Careful", completionMessageBlinks = 1, playCompletionSound = false,
						hint = "Message/Hit Here", hintAlignment = TextAlignment.Left, hintPosition = new Vector3(-300, 200, 0),
						dropZonePosition = new Vector3(Assets.ColumnX(0, 1), Assets.LineY(4), 0.5f), dropZoneScale = line,
						enableTip = true, tipTitle = "Title/Careful", tipDescription = "Tip/Life Lost" },
					// 4: a triple landed anywhere above line 1.
					new DropnUp.Tutorial.StepDetails { pieceSize = 3, landingLine = 3, slowMotionDuration = 1.5f,
						completionMessage = "Message/Nice Shot", playCompletionSound = true,
						hint = "Message/Fit Here", hintPosition = new Vector3(0, 200, 0),
						dropZonePosition = new Vector3(0, Assets.LineY(3), 0.5f), dropZoneScale = new Vector3(3 * Assets.LineHeight - Assets.CellMargin, Assets.CellSize, Assets.CellSize),
						enableTip = true, tipTitle = "Title/Tip", tipDescription = "Tip/Main Goal" },
					// 5: the completion tip only.
					new DropnUp.Tutorial.StepDetails { pieceSize = 1, landingLine = 1,
						enableTip = true, tipTitle = "Tutorial/Complete/Title", tipDescription = "Tutorial/Complete/Description" },
				};
			});
		}

		/// <summary>A particle system that plays only when told.</summary>
		static ParticleSystem Particles(GameObject parent, string name)
		{
			return parent.Child<ParticleSystem>(name, p =>
			{
				var main = p.main;
				main.playOnAwake = false;
			});
		}

		static void PreGameMenu()
		{
			var root = Make.Root("Pre-Game Menu");
			var canvas = Make.Canvas(root, "Pre-Game Canvas");
			var fade = canvas.gameObject.Add<CanvasGroup>();
			var hints = Make.Group(canvas.gameObject, "Hints");
			var backgroundHint = Make.Text(hints.gameObject, "Background Hint", I2.Loc.ScriptLocalization.Tutorial.Ambient_Selector);
			backgroundHint.gameObject.SetActive(false);
			var backgroundInstruction = Make.Text(hints.gameObject, "Background Instruction", I2.Loc.ScriptLocalization.Tutorial.Ambient_Selector);
			var rewindInstruction = Make.Text(hints.gameObject, "Rewind Instruction", I2.Loc.ScriptLocalization.Tutorial.Rewind);
			var rotateInstruction = Make.Text(hints.gameObject, "Rotate Instruction", I2.Loc.ScriptLocalization.Tip.Release);
			Make.Text(hints.gameObject, "Next Block Instruction", I2.Loc.ScriptLocalization.Tutorial.Next_Block_Indicator);
			root.Add<DropnUp.PreGameMenu>(m =>
			{
				m.canvas = new[] { canvas };
				m.fadeInOutCanvas = fade;
				m.canvasGroup = hints;
				m.backgroundHint = backgroundHint.gameObject;
				m.backgroundInstruction = backgroundInstruction.gameObject;
				m.rewindInstruction = rewindInstruction.gameObject;
				m.rotateInstruction = rotateInstruction.gameObject;
			});
			root.SetActive(true);
		}

		static void InGameMenu()
		{
			var root = Make.Root("In-Game Menu");
			var canvas = Make.Canvas(root, "In-Game Canvas");
			var fade = root.Add<CanvasGroup>(g => g.alpha = 0);

			// Hearts: the template is copied once per life, beside it.
			var heartsGroup = Make.UI("Hearts", canvas);
			// On a narrow screen the hearts move down, 2 units for each 0.01 of the responsive match below 1.
			heartsGroup.Add<Fennevo.Responsive.ResponsivePosition>(p => p.adjustmentRatio = new Vector3(0, -2, 0));
			var heart = Make.UI("Heart", heartsGroup).Add<Image>();
			heart.gameObject.Add<Animator>();

			var template = Make.Text(canvas.gameObject, "Gameplay Message");
			template.tag = "Gameplay Message";
			template.gameObject.SetActive(false);
			var shadow = Make.UI("Gameplay Message Shadow", canvas, false).Add<RawImage>();
			var highscore = Make.Text(canvas.gameObject, "Highscore Message", I2.Loc.ScriptLocalization.Title.New_Highscore);
			highscore.gameObject.SetActive(false);

			RanksUI(canvas.gameObject);
			// The development timer: how long the round has run, in game time.
			Make.Text(canvas.gameObject, "Game Timer", "0:00").gameObject.Add<TimerText>();

			var menu = root.Add<DropnUp.InGameMenu>(m =>
			{
				m.canvas = new[] { canvas };
				m.fadeInOutCanvas = fade;
				m.heart = heart;
				m.FilledHeart = Make.Sprite("Heart Filled");
				m.EmptyHeart = Make.Sprite("Heart Empty");
				m.ExtraHeart = Make.Sprite("Heart Extra");
				m.gameplayMessageTemplate = template;
				m.gameplayMessageShadow = shadow;
				m.highscoreMessageText = highscore.gameObject;
			});
			var pause = Make.Button(canvas.gameObject, "Pause", menu.PauseGame);
			menu.buttons.Add(pause);
			root.SetActive(true);
		}

		/// <summary>The score of the running game: a plain score during the tutorial, else the rank bar.</summary>
		static void RanksUI(GameObject parent)
		{
			var simple = Make.Text(parent, "Score", "0");
			simple.gameObject.SetActive(false);
			var ranks = Make.Group(parent, "Ranks");
			ranks.gameObject.SetActive(false);
			var message = Make.UI("New Rank Message", parent, false);
			Make.Text(message, "New Rank Title", I2.Loc.ScriptLocalization.Title.New_Rank);
			parent.Child<RanksUI>("Ranks UI", r =>
			{
				r.spotlights = Make.UI("Rank Spotlights", parent, false);
				r.spotlights.Add<Image>();
				// The spotlights fade in each time they are switched on.
				r.spotlights.Add<Fennevo.InAnimatorElement>(e => e.type = Fennevo.AnimationType.FadeIn);
				r.simpleScoreUI = simple;
				r.ranksUI = ranks;
				r.progress = Make.Text(ranks.gameObject, "Score", "0");
				r.nextRankGoal = Make.Text(ranks.gameObject, "Next Rank Goal");
				r.nextRankName = Make.Text(ranks.gameObject, "Next Rank");
				r.progressBar = Make.UI("Rank Progress", ranks).Add<Image>();
				r.progressBarTip = Make.UI("Rank Progress Tip", ranks).Add<Image>();
				r.progressBarTipEndPos = new Vector3(400, 0, 0);
				r.newRankMessage = message;
				r.newRankMessageRankName = Make.Text(message, "New Rank Name");
				r.rankUpAnimator = message.Add<Animator>(a => a.enabled = false);
				r.rankUpParticles = Particles(parent, "Rank Up Particles");
			});
		}
	}
}

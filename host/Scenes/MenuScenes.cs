// The "Main Menu", "Pause Menu" and "Game Over Menu" scenes.
using DropnUp;
using Fennevo.Audio;
using Fennevo.Data;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
	public static partial class Scenes
	{
		// The carousel's slot in canvas units, and the world scale of its canvas.
		const float ItemWidth = 200f, ItemMargin = 100f, CarouselScale = 0.01f;

		static GameObject successParticles, subsequentPiece;

		static void MainMenu()
		{
			var root = Make.Root("Main Menu");
			var menu = root.Add<DropnUp.MainMenu>();

			var canvas = Make.Canvas(root, "Main Menu Canvas");
			var fade = canvas.gameObject.Add<CanvasGroup>();
			var music = MenuToggle(canvas.gameObject, "Music", _ => menu.ToggleMusic());
			var sound = MenuToggle(canvas.gameObject, "Sound", _ => menu.ToggleSFX());
			var version = Make.Text(canvas.gameObject, "Version");

			// The score group: last and best, with their particles for a new record.
			var scoreGroup = Make.UI("Score", canvas);
			var (lastScore, bestScore) = ScoreTexts(scoreGroup, "Last Score");

			var background = Make.Button(canvas.gameObject, "Background");
			var backgroundButton = background.gameObject.Add<BackgroundButton>(b =>
			{
				b.morningSprite = Make.Sprite("Morning");
				b.daySprite = Make.Sprite("Day");
				b.nightSprite = Make.Sprite("Night");
				b.icon = background.transform.GetChild(0).GetComponent<Image>();
				b.audioSource = background.gameObject.Add<AudioSource>(a => { a.playOnAwake = false; a.clip = Make.Clip("Background"); });
			});
			background.onClick.AddListener(backgroundButton.ToggleBackground);

			// The corner button: a click reaches PerformClick through its OnClickListener.
			var corner = Make.UI("Corner", canvas);
			corner.Add<BoxCollider>();
			var cornerButton = corner.Add<MainMenuCornerButton>(c =>
			{
				c.icon = Make.UI("Corner Icon", corner).Add<Image>();
				c.text = Make.Text(corner, "Corner Text");
				c.successSound = SFX.Global.Success;
				c.successParticles = SuccessParticles();
				c.removeAdsIcon = Make.Sprite("Remove Ads");
				c.rateGameIcon = Make.Sprite("Rate Game");
			});
			ClickListener(corner, cornerButton.PerformClick);

			// The 3D buttons, reached by OnMouseDown/Up on their colliders.
			var play = MenuObject(root, "Play", new Vector3(0, 3.5f, -1), Vector3.one);
			// Coloured by the sky's ambient unless PlayButton.matchGamePiece gives it the piece's material.
			play.Add<MinimalistColoring>(m => m.ambientColoring = true);
			play.Add<PlayButton>();
			var social = Make.Object("Social Buttons", root);
			// The lowest buttons: lifted by the banner's height while one shows.
			social.Add<AboveBannerAd>(a => a.useFixedOffset = false);
			MenuObject(social, "Leaderboards", new Vector3(-2.5f, 1.5f, -1), Vector3.one * 0.8f).Add<LeaderboardsButton>();
			MenuObject(social, "Achievements", new Vector3(2.5f, 1.5f, -1), Vector3.one * 0.8f).Add<AchievementsButton>();
			var restore = MenuObject(root, "Restore Purchases", new Vector3(-3f, 13.5f, -1), Vector3.one * 0.6f);
			MenuSprite(restore, "Restore Purchases Icon");
			restore.Add<RestorePurchasesButton>(r =>
			{
				r.musicToggle = music.transform.GetChild(0).GetComponent<Image>();
				r.restorePurchasesSprite = Make.Sprite("Restore Purchases");
			});
			MenuObject(root, "Rate", new Vector3(3f, 13.5f, -1), Vector3.one * 0.6f).Add<RateAppButton>();

			var selector = PieceCarousel(root, menu);

			menu.canvas = new[] { canvas };
			menu.fadeInOutCanvas = fade;
			menu.fadeInOutObjects.Add(play.GetComponent<MeshRenderer>());
			menu.buttons.Add(background);
			menu.toggles.Add(music);
			menu.toggles.Add(sound);
			// The first-run tip shows where the social buttons sit.
			menu.tipContentToHide = new[] { social };
			menu.musicToggle = music;
			menu.sfxToggle = sound;
			menu.pieceSelector = selector;
			menu.versionUI = version;
			menu.scoreGroup = scoreGroup;
			menu.lastScore = lastScore;
			menu.lastScoreParticles = MenuParticles(scoreGroup, "Last Score Particles");
			menu.bestScore = bestScore;
			menu.bestScoreParticles = MenuParticles(scoreGroup, "Best Score Particles");
			root.SetActive(true);
		}

		/// <summary>The piece carousel on a world-space canvas: one item per piece of Theme, in its order, named after the piece.</summary>
		static PieceSelector PieceCarousel(GameObject root, DropnUp.MainMenu menu)
		{
			var canvas = Make.UI("Piece Selector Canvas", root).Add<Canvas>(c => c.renderMode = RenderMode.WorldSpace);
			canvas.transform.localPosition = new Vector3(0, 7, -1);
			canvas.transform.localScale = Vector3.one * CarouselScale;
			var go = Make.UI("Piece Selector", canvas);
			var touchArea = go.Add<BoxCollider>();
			var selector = go.Add<PieceSelector>(s =>
			{
				s.canvas = canvas;
				s.touchArea = touchArea;
				s.visualCenterX = 0;
				s.itemWidth = new MultiContextSize { canvas = ItemWidth, world = ItemWidth * CarouselScale };
				s.itemMargin = new MultiContextSize { canvas = ItemMargin, world = ItemMargin * CarouselScale };
				s.subsequentPieceTemplate = SubsequentPiece();
			});
			((RectTransform)go.transform).sizeDelta = new Vector2(1080, 400);

			var pieces = Theme.instance.availablePieces;
			var items = new PieceSelectorItem[pieces.Count];
			float width = (ItemWidth + ItemMargin) * pieces.Count - ItemMargin;
			for (int i = 0; i < pieces.Count; i++)
			{
				var item = Make.UI(pieces[i].name, go);
				item.transform.localPosition = new Vector3(-width / 2 + ItemWidth / 2 + i * (ItemWidth + ItemMargin), 0, 0);
				item.transform.localScale = Vector3.one * ItemWidth * 0.8f;
				item.Add<MeshFilter>(f => f.mesh = Make.Mesh("Piece Preview"));
				var renderer = item.Add<MeshRenderer>(r => r.sharedMaterial = Make.Material("Piece Preview"));
				item.Add<BoxCollider>();
				var animator = item.Add<Animator>();
				var texts = Make.UI("Texts", item);
				int index = i;
				items[i] = item.Add<PieceSelectorItem>(p =>
				{
					p.index = index;
					p.canvas = canvas;
					p.carousel = selector;
					p.selector = selector;
					p.Renderer = renderer;
					p.animator = animator;
					p.selectiveAnimation = true;
					p.title = Make.Text(texts, "Title");
					p.progress = Make.Text(texts, "Progress");
					p.description = Make.Text(texts, "Description");
					p.checkmark = Make.UI("Checkmark", texts).Add<Image>();
					p.selectedIcon = MenuSprite(item, "Selected Icon");
					p.lockedIcon = MenuSprite(item, "Locked Icon");
				});
			}
			selector.items = items;
			// The touch area is raycast only by the carousel itself, not by clicks (set last: children copy the layer).
			go.layer = LayerMask.NameToLayer("Ignore Raycast");
			return selector;
		}

		static void PauseMenu()
		{
			var root = Make.Root("Pause Menu");
			var menu = root.Add<DropnUp.PauseMenu>();
			var canvas = Make.Canvas(root, "Pause Canvas");
			var fade = canvas.gameObject.Add<CanvasGroup>();
			Make.Text(canvas.gameObject, "Pause Title", I2.Loc.ScriptLocalization.Title.Pause);

			var scoreGroup = Make.UI("Score", canvas);
			var (score, best) = ScoreTexts(scoreGroup, "Score");

			var buttons = Make.UI("Buttons", canvas);
			var resume = Make.Button(buttons, "Resume", menu.ResumeGame);
			var restart = Make.Button(buttons, "Restart", menu.RestartGame);
			var mainMenu = Make.Button(buttons, "Main Menu", menu.GoToMainMenu);
			var music = MenuToggle(canvas.gameObject, "Music", _ => menu.ToggleMusic());
			var sound = MenuToggle(canvas.gameObject, "Sound", _ => menu.ToggleSFX());

			menu.canvas = new[] { canvas };
			menu.fadeInOutCanvas = fade;
			menu.buttons.AddRange(new[] { resume, restart, mainMenu });
			menu.toggles.Add(music);
			menu.toggles.Add(sound);
			menu.musicToggle = music;
			menu.sfxToggle = sound;
			menu.scoreGroup = scoreGroup;
			menu.score = score;
			menu.bestScore = best;
			menu.buttonsGroup = buttons;
			root.SetActive(true);
		}

		static void GameOverMenu()
		{
			var root = Make.Root("Game Over Menu");
			var menu = root.Add<DropnUp.GameOverMenu>();
			var canvas = Make.Canvas(root, "Game Over Canvas");
			var fade = canvas.gameObject.Add<CanvasGroup>();

			// The info group: title, score counted up, best or goal.
			var info = Make.Group(canvas.gameObject, "Info");
			var defaultTitle = Make.Text(info.gameObject, "Game Over Title", I2.Loc.ScriptLocalization.Title.Game_Over);
			var highscoreTitle = Make.Text(info.gameObject, "Highscore Title", I2.Loc.ScriptLocalization.Title.New_Highscore);
			highscoreTitle.gameObject.SetActive(false);
			Make.Text(info.gameObject, "Score Label", I2.Loc.LocalizationManager.GetTranslation("Stats/Score"));
			var score = Make.Text(info.gameObject, "Score", "0");
			var scoreAnimator = score.gameObject.Add<Animator>();
			var bestLabel = Make.Text(info.gameObject, "Best Score Label", I2.Loc.LocalizationManager.GetTranslation("Stats/Highscore"));
			var best = Make.Text(info.gameObject, "Best Score", "0");
			var counter = info.gameObject.Child<ScoreProgressiveApplyAnimation>("Score Counter", a =>
			{
				a.ui = score;
				a.updateSound = new Sound(Make.Clip("Score Count", 0.1f), null, 1, 1);
				a.endSound = new Sound(Make.Clip("Score Counted"), null, 1, 1);
			});

			// New Game is a 3D button clicked through its OnClickListener; Main Menu a UI button.
			var buttons = Make.Object("Buttons", root);
			buttons.Add<AboveBannerAd>(a => a.useFixedOffset = false);
			var newGame = MenuObject(buttons, "New Game", new Vector3(0, 3.5f, -1), Vector3.one);
			ClickListener(newGame, menu.StartNewGame);
			// Its invitation animation plays only when the last score stays below the best.
			newGame.Add<Animator>();
			newGame.Add<NewGame>();
			var newGameIcon = Make.Object("New Game Icon", newGame);
			MenuSprite(newGameIcon, "New Game Sprite");
			var mainMenu = Make.Button(canvas.gameObject, "Main Menu", menu.GoToMainMenu);

			// The corner button (Share, or Remove Ads after an interstitial) and the share button it shows beside it.
			var share = MenuObject(canvas.gameObject, "Share", new Vector3(-3f, 13.5f, -1), Vector3.one * 0.6f);
			var shareButton = share.Add<ShareButton>(s =>
			{
				s.successSound = SFX.Global.Success;
				s.successParticles = SuccessParticles();
				s.gameOverUI = fade;
				s.screenshotUI = screenshotUI;
			});
			ClickListener(share, shareButton.Share);
			var corner = MenuObject(canvas.gameObject, "Corner", new Vector3(3f, 13.5f, -1), Vector3.one * 0.6f);
			var cornerButton = corner.Add<GameOverCornerButton>(c =>
			{
				c.successSound = SFX.Global.Success;
				c.successParticles = SuccessParticles();
				c.gameOverUI = fade;
				c.screenshotUI = screenshotUI;
				c.icon = Make.UI("Corner Icon", corner).Add<Image>();
				c.text = Make.Text(corner, "Corner Text");
				c.spotlights = Make.Object("Corner Spotlights", corner);
				c.alternativeShareButton = shareButton;
				c.shareIcon = Make.Sprite("Share");
				c.removeAdsIcon = Make.Sprite("Remove Ads");
			});
			ClickListener(corner, cornerButton.PerformClick);

			menu.canvas = new[] { canvas };
			menu.fadeInOutCanvas = fade;
			menu.buttons.Add(mainMenu);
			menu.defaultTitle = defaultTitle.gameObject;
			menu.highscoreTitle = highscoreTitle.gameObject;
			menu.score = score;
			menu.scoreAnimator = scoreAnimator;
			menu.scoreParticles = MenuParticles(info.gameObject, "Score Particles");
			menu.bestScore = best;
			menu.bestScoreLabel = bestLabel;
			menu.bestScoreParticles = MenuParticles(info.gameObject, "Best Score Particles");
			menu.scoreProgressiveApplyAnimation = counter;
			menu.newGameButton = newGame.GetComponent<MeshRenderer>();
			menu.newGameButtonIcon = newGameIcon;
			menu.infoCanvas = info;
			menu.buttonsGroup = buttons;
			menu.gameOverMusic = new Sound(Make.Clip("Game Over", 30), null, 1, 1);
			root.SetActive(true);
		}

		/// <summary>A score and the best score, each under its label, with the animators that play on a new record.</summary>
		static (Text score, Text best) ScoreTexts(GameObject group, string scoreName)
		{
			Make.Text(group, scoreName + " Label", I2.Loc.LocalizationManager.GetTranslation("Stats/Score"));
			var score = Make.Text(group, scoreName, "0");
			score.gameObject.Add<Animator>();
			Make.Text(group, "Best Score Label", I2.Loc.LocalizationManager.GetTranslation("Stats/Highscore"));
			var best = Make.Text(group, "Best Score", "0");
			best.gameObject.Add<Animator>();
			return (score, best);
		}

		/// <summary>An OnClickListener (after the object's collider) whose onClick calls the action.</summary>
		static void ClickListener(GameObject go, UnityEngine.Events.UnityAction action)
		{
			go.Add<OnClickListener>(l => l.onClick = new UnityEngine.Events.UnityEvent()).onClick.AddListener(action);
		}

		static Toggle MenuToggle(GameObject parent, string name, UnityEngine.Events.UnityAction<bool> onChange)
		{
			var toggle = Make.Toggle(parent, name, onChange);
			Make.UI("Image", toggle).Add<Image>();
			return toggle;
		}

		/// <summary>A 3D object with a blank mesh, a fading material and a collider for clicks.</summary>
		static GameObject MenuObject(GameObject parent, string name, Vector3 position, Vector3 scale)
		{
			var go = Make.Object(name, parent);
			go.transform.localPosition = position;
			go.transform.localScale = scale;
			go.Add<MeshFilter>(f => f.mesh = Make.Mesh(name));
			go.Add<MeshRenderer>(r => r.sharedMaterial = Make.Material(name));
			go.Add<BoxCollider>();
			return go;
		}

		/// <summary>A sprite with the default sprite material, which fades read.</summary>
		static SpriteRenderer MenuSprite(GameObject parent, string name)
		{
			return parent.Child<SpriteRenderer>(name, r =>
			{
				r.sprite = Make.Sprite(name);
				r.sharedMaterial = Make.Material("Sprites-Default");
			});
		}

		static ParticleSystem MenuParticles(GameObject parent, string name)
		{
			return parent.Child<ParticleSystem>(name, p =>
			{
				var main = p.main;
				main.playOnAwake = false;
			});
		}

		/// <summary>The corner and share buttons' success effect: a prefab that plays on awake.</summary>
		static GameObject SuccessParticles()
		{
			return successParticles ??= PlayerLoop.BuildAsset(() =>
			{
				var go = new GameObject("Success Particles");
				go.Add<ParticleSystem>();
				return go;
			});
		}

		/// <summary>The copy of a multi-layer piece's item, one a layer.</summary>
		static GameObject SubsequentPiece()
		{
			return subsequentPiece ??= PlayerLoop.BuildAsset(() =>
			{
				var go = new GameObject("Subsequent Piece");
				go.Add<MeshFilter>(f => f.mesh = Make.Mesh("Piece Preview"));
				go.Add<MeshRenderer>(r => r.sharedMaterial = Make.Material("Piece Preview"));
				return go;
			});
		}
	}
}

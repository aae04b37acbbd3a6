// The "Loading" and "System" scenes.
using DropnUp;
using Fennevo;
using Fennevo.Analysis;
using Fennevo.Audio;
using Fennevo.Responsive;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

namespace Host
{
	public static partial class Scenes
	{
		static void Loading()
		{
			var root = Make.Root("Loading");
			root.Add<DropnUp.Loading>();
			root.SetActive(true);
		}

		/// <summary>
		/// The managers that live for the whole run. Roots wake in order: EventManager first (every
		/// subscriber's OnEnable needs it), the managers, then System, whose Start signs in and so
		/// must come after the Starts of Player, Theme and Music.
		/// </summary>
		static void System()
		{
			int ui = LayerMask.NameToLayer("UI");

			var events = Make.Root("Event Manager");
			events.Add<EventManager>();
			// InAnimator and RanksManager keep themselves across loads (DontDestroyOnLoad needs a root).
			var animator = Make.Root("In Animator");
			animator.Add<InAnimator>();
			var ranks = Make.Root("Ranks Manager");
			ranks.Add<RanksManager>(r => r.ranks = RankLadder());

			var managers = Make.Root("Managers");
			// The object's name is the save file's: Player.ins.
			Make.Object("Player", managers).Add<Player>();
			Make.Object("Session", managers).Add<Session>();
			Make.Object("Update Manager", managers).Add<UpdateManager>();

			// The cameras: the main one draws the world, "Camera - After" (the UI camera) draws the
			// menus after the image effects, the unresponsive one keeps the unadjusted size.
			var cameras = Make.Object("Cameras", managers);
			var mainCamera = SystemCamera(cameras, "Main Camera", ~((1 << ui) | (1 << LayerMask.NameToLayer("GameplayFX"))));
			mainCamera.tag = "MainCamera";
			var uiCamera = SystemCamera(cameras, "Camera - After", 1 << ui);
			var unresponsiveCamera = SystemCamera(cameras, "Unresponsive Camera", 1 << LayerMask.NameToLayer("GameplayFX"));

			// The highscore stars: the splash plays them too.
			var stars = Make.Object("Highscore Particles", mainCamera);
			stars.layer = LayerMask.NameToLayer("Sky Particles");
			stars.transform.localPosition = new Vector3(0, -9, 20);
			var starsSystem = stars.Add<ParticleSystem>(p =>
			{
				var main = p.main;
				main.playOnAwake = false;
			});
			var starsAudio = stars.Add<AudioSource>(a => { a.playOnAwake = false; a.clip = Make.Clip("Highscore Stars", 7f); });
			stars.Add<HighscoreParticles>(h =>
			{
				h.particles = starsSystem;
				h.audioSource = starsAudio;
				h.transitionDuration = 1f;
			});

			// The UI canvas of the managers (tips, achievement popup); the responsive reference.
			var canvas = Make.Canvas(Make.Object("UI", managers), "System Canvas", uiCamera);
			canvas.gameObject.layer = ui;
			var scaler = canvas.GetComponent<CanvasScaler>();
			// The match is 1 (height) at the reference ratio and leans to the width on a narrower
			// screen: 0.5 on a 1125x2436 one (Board's example), 0.95 just below the reference.
			scaler.matchWidthOrHeight = 1f;
			var responsiveCanvas = canvas.gameObject.Add<ResponsiveCanvas>(r =>
			{
				r.targetCanvas = scaler;
				r.responsiveModeAdjustFactor = -5f;
			});
			canvas.gameObject.Add<ResponsiveManager>(r =>
			{
				r.responsiveCanvas = responsiveCanvas;
				r.canvasScaler = scaler;
			});

			mainCamera.gameObject.Add<FXAA>();
			var blur = mainCamera.gameObject.Add<BlurOptimized>(b => b.enabled = false);
			var bloom = mainCamera.gameObject.Add<BloomOptimized>(b => b.enabled = false);
			var aberration = mainCamera.gameObject.Add<VignetteAndChromaticAberration>(v =>
			{
				v.chromaticAberration = 0f;
				v.enabled = false;
			});
			mainCamera.gameObject.Add<CameraManager>(c =>
			{
				c.targetCam = mainCamera;
				c.referenceCanvas = canvas;
				c.antiAliasing = mainCamera.GetComponent<FXAA>();
				c.blur = blur;
				c.bloom = bloom;
				c.chromaticAberration = aberration;
			});
			var fps = Make.Object("Viewport Manager", managers).Add<FPSCounter>();
			fps.gameObject.Add<ViewportManager>(v => v.fpsCounter = fps);
			var resolution = Make.Object("Resolution", managers);
			var optimal = resolution.Add<OptimalResolution>();
			resolution.Add<DynamicResolution>();

			// The development tools: frame rate, resolutions, bloom values, a message line and the stars toggle.
			var debug = Make.UI("Debug", canvas);
			fps.view = Make.Text(debug, "FPS");
			optimal.originalResolutionUI = Make.Text(debug, "Device Resolution");
			optimal.optimalResolutionUI = Make.Text(debug, "Screen Resolution");
			var debugTemplate = Make.Text(debug, "Debug Values");
			debug.Add<DebugUI>(d => d.template = debugTemplate);
			var developmentMessage = Make.Text(debug, "Development Message");
			debug.Add<DevelopmentMessage>(d => d.ui = developmentMessage);
			var systemUI = debug.Add<SystemUI>();
			Make.Button(debug, "Stars", systemUI.ToggleStars);
			var soundLevel = Make.Text(debug, "Sound Level");
			debug.Add<SoundAnalyzer>(a => a.view = soundLevel);

			// The sky: DynamicGradient starts before Theme, whose Start applies the background to it.
			RenderSettings.skybox = Make.Material("Sky");
			var background = Make.Object("Background", managers);
			background.Add<DynamicGradient>();
			background.Add<Theme>(t =>
			{
				t.availablePieces = new global::System.Collections.Generic.List<PieceProfile>(Assets.Pieces);
				t.gamePiece = Assets.PiecePrefab.GetComponent<GamePiece>();
				t.morningProfile = Assets.Morning;
				t.dayProfile = Assets.Day;
				t.nightProfile = Assets.Night;
			});

			// Music wakes after Theme (its OnEnable subscribes to it).
			var musicSource = Make.Object("Music", managers).Add<AudioSource>(a =>
			{
				a.playOnAwake = false;
				a.loop = true;
			});
			musicSource.gameObject.Add<Music>(m => m.source = musicSource);
			// The object's name is the save file's: SFX.ins.
			Make.Object("SFX", managers).Add<SFX>(s => s.sounds = SoundEffects());

			var services = Make.Object("Services", managers);
			services.Child<GameServicesManager>("Game Services");
			services.Child<AdsManager>("Ads", a =>
			{
				// Google's published test ids.
				a.appKeys = AdKeys("ca-app-pub-3940256099942544~3347511713");
				a.bannerKeys = AdKeys("ca-app-pub-3940256099942544/6300978111");
				a.interstitialKeys = AdKeys("ca-app-pub-3940256099942544/1033173712");
				a.rewardedKeys = AdKeys("ca-app-pub-3940256099942544/5224354917");
				a.bannerPosition = GoogleMobileAds.Api.AdPosition.Bottom;
				a.InterstitialMoment = AdMoment.GameOverEnter;
			});
			// The premium product: the corner buttons' removeAdsProductID.
			var iap = services.Child<IAPManager>("IAP", i => i.products.premium = "com.fennevo.dropnup.premium");
			// The codeless store listener's inspector events.
			CodelessIAPStoreListener.Instance.onPurchaseComplete += iap.OnPurchaseCompleted;
			CodelessIAPStoreListener.Instance.onPurchaseFailed += iap.OnPurchaseFailed;
			services.Child<DropnUpAnalytics>("Analytics");
			services.Child<RemoteConfigManager>("Remote Config", r => r.defaultConfig = RemoteDefaults());
			services.Child<FirebaseManager>("Firebase");
			services.Child<CloudMessagingManager>("Cloud Messaging");
			services.Child<LocalNotificationsManager>("Local Notifications");

			// The achievement unlocked popup, shown by AchievementsManager.
			var unlocked = Make.UI("Achievement Unlocked", canvas, false);
			Make.Text(unlocked, "Achievement Unlocked Label", I2.Loc.LocalizationManager.GetTranslation("Unlocked"));
			var unlockedTitle = Make.Text(unlocked, "Achievement Title");
			var unlockedIcon = Make.UI("Achievement Icon", unlocked);
			unlockedIcon.Add<MeshFilter>(f => f.mesh = Make.Mesh("Achievement Icon"));
			var unlockedRenderer = unlockedIcon.Add<MeshRenderer>(r => r.sharedMaterial = Make.Material("Achievement Icon"));
			Make.Object("Achievements Manager", managers).Add<AchievementsManager>(a =>
			{
				a.unlockedUI = unlocked;
				a.unlockedTitleUI = unlockedTitle;
				a.unlockedIcon = unlockedRenderer;
			});

			// The splashscreen, drawn by the main camera on its own layer.
			var splash = Make.Canvas(Make.Object("Splash", managers), "Splashscreen", mainCamera);
			splash.gameObject.layer = LayerMask.NameToLayer("Splashscreen");
			var splashGroup = splash.gameObject.Add<CanvasGroup>();
			Make.Text(splash.gameObject, "Logo", "Drop'n Up");

			var system = Make.Root("System");
			system.Add<DropnUp.System>(s =>
			{
				s.version = "1.0";
				s.splashscreen = splashGroup;
				s.mainCamera = mainCamera;
				s.uiCamera = uiCamera;
				s.unresponsiveCamera = unresponsiveCamera;
			});

			events.SetActive(true);
			animator.SetActive(true);
			ranks.SetActive(true);
			managers.SetActive(true);
			system.SetActive(true);
		}

		static Camera SystemCamera(GameObject parent, string name, int mask)
		{
			var camera = Make.Object(name, parent).Add<Camera>(c =>
			{
				c.orthographic = true;
				c.orthographicSize = 8f;
				c.cullingMask = mask;
			});
			camera.transform.position = new Vector3(0, 7, -10);
			return camera;
		}

		static AdsManager.PlatformKey AdKeys(string key) => new AdsManager.PlatformKey { Android = key, iOS = key };

		/// <summary>The values of the params structs' constructors.</summary>
		static RemoteConfigParams RemoteDefaults() => new RemoteConfigParams(
			new RemoteConfigAdsParams(1, new RemoteConfigInterstitialAdsParams(3f)),
			new RemoteConfigExtraLifeParams(30),
			new RemoteConfigPieceParams(0.05f),
			new RemoteConfigLauncherParams(5f),
			new RemoteConfigPowerUpsParams(50, new RemoteConfigRewindPowerUpParams(300)));

		/// <summary>The sound effects in the order of SFX.Global, then the bubble click (OnBubbleClick).</summary>
		static LabeledSound[] SoundEffects()
		{
			string[] names =
			{
				"Button Click", "Invalid Click", "Item Selected", "Success", "New Highscore", "Ranked Up", "Life Lost",
				"Extra Life Received", "Achievement Unlocked", "Share Completed", "Tutorial Completed", "Near Next Rank",
				"Bubble Click",
			};
			var sounds = new LabeledSound[names.Length];
			for (int i = 0; i < names.Length; i++)
			{
				sounds[i] = new LabeledSound(names[i], Make.Clip(names[i], 0.5f), null, 1f, 1f);
			}
			return sounds;
		}

		/// <summary>The ranks ladder, goals ascending; the score achievements are ranks of their own.</summary>
		static Rank[] RankLadder()
		{
			(string name, int goal, bool achievement)[] ladder =
			{
				("Beginner", 0, false), ("Apprentice", 15, false), ("Warming Up", 30, true), ("Experient", 60, false),
				("Professional", 100, false), ("Expert", 175, false), ("Top Scorer", 250, true), ("Veteran", 350, false),
				("Hero", 500, false), ("Master", 750, true), ("Idol", 1000, false), ("Legend", 1500, false),
				("God", 2000, false), ("Divine", 3000, false),
			};
			var ranks = new Rank[ladder.Length];
			for (int i = 0; i < ladder.Length; i++)
			{
				ranks[i] = new Rank { name = ladder[i].name, goal = ladder[i].goal, isAchievement = ladder[i].achievement };
			}
			return ranks;
		}
	}
}

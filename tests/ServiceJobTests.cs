using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.Loader;
using Xunit;

namespace Tests
{
	/// <summary>
	/// A game in this process, in a load context of its own (fresh statics), driven by the host's
	/// own commands. For the few jobs whose trigger only code may pull (the store paid, a cheat detected).
	/// </summary>
	public sealed class InProcessGame
	{
		sealed class Context : AssemblyLoadContext
		{
			static readonly HashSet<string> own = new HashSet<string> { "Tests", "Host", "DropnUp", "Stubs" };
			readonly string dir = Path.GetDirectoryName(typeof(InProcessGame).Assembly.Location);

			public Context() : base(isCollectible: true)
			{
			}

			protected override Assembly Load(AssemblyName name) =>
				own.Contains(name.Name) ? LoadFromAssemblyPath(Path.Combine(dir, name.Name + ".dll")) : null;
		}

		/// <summary>Runs <paramref name="play"/> (a static method of this assembly, given the game) in a new load context; returns what the game printed.</summary>
		public static string Run(string data, Action<InProcessGame> play)
		{
			var context = new Context();
			var output = new StringWriter();
			var console = Console.Out;
			Console.SetOut(output);
			try
			{
				var type = context.LoadFromAssemblyName(typeof(InProcessGame).Assembly.GetName()).GetType(typeof(InProcessGame).FullName);
				type.GetMethod(nameof(Play), BindingFlags.NonPublic | BindingFlags.Static)
					.Invoke(null, new object[] { data, play.Method.DeclaringType.FullName, play.Method.Name });
			}
			finally
			{
				Console.SetOut(console);
				context.Unload();
			}
			return output.ToString();
		}

		static void Play(string data, string type, string method)
		{
			CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
			UnityEngine.PlayerLoop.SetDataPath(data);
			UnityEngine.Screen.SetResolution(1080, 1920, true);
			UnityEngine.Random.InitState(0);
			Host.Scenes.Register();
			UnityEngine.SceneManagement.SceneManager.LoadScene("Loading");
			var game = new InProcessGame();
			try
			{
				typeof(InProcessGame).Assembly.GetType(type).GetMethod(method, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static)
					.Invoke(null, new object[] { game });
			}
			finally
			{
				UnityEngine.PlayerLoop.Quit();
			}
		}

		static readonly MethodInfo command = typeof(Host.Program).GetMethod("Run", BindingFlags.NonPublic | BindingFlags.Static);

		/// <summary>One of the host's commands, as typed.</summary>
		public void Do(params string[] lines)
		{
			foreach (var line in lines)
			{
				Console.WriteLine("> " + line);
				command.Invoke(null, new object[] { line });
			}
		}
	}

	/// <summary>Jobs 23 to 28 and 30 (services) and the attribution command, through the host.</summary>
	public class ServiceJobTests
	{
		/// <summary>A returning player starts a round by tapping the focused piece and drops pieces until the game is over.</summary>
		static readonly string[] RoundToGameOver = RoundThenReleases(12);

		static string[] RoundThenReleases(int releases)
		{
			var commands = new List<string> { "wait 3", "click Standard", "wait 3" };
			for (int i = 0; i < releases; i++)
			{
				commands.Add("press Release");
				commands.Add("wait 0.7");
			}
			return commands.ToArray();
		}

		static string After(string output, string command) => output.Substring(output.IndexOf("> " + command + "\n"));

		[Fact]
		public void AdsShowTheBannerInARoundAndAskConsentOnceThenApplyIt()
		{
			var data = HostRun.ReturningPlayer();
			var commands = new List<string>(RoundToGameOver) { "wait 3", "click Accept", "wait 1", "quit" };
			var output = HostRun.Run(data, commands.ToArray());
			var start = output.Substring(0, output.IndexOf("> click Standard"));
			Assert.Contains("[Ads] initialized", start);
			Assert.Contains("[Ads] banner loaded npa=1", start);
			Assert.Contains("[Ads] rewarded loaded npa=1", start);
			Assert.Contains("[Ads] banner shown", output.Substring(0, output.IndexOf("[Analytics] level_end")));
			// Asked once, at game over; the answer is applied to the ads' consent and to the next requests.
			Assert.Single(System.Text.RegularExpressions.Regex.Matches(output, @"\[Dialog\] Your privacy"));
			Assert.Contains("[Ads] consent True", After(output, "click Accept"));
			var next = HostRun.Run(data, "wait 3", "quit");
			Assert.Contains("[Ads] consent True", next);
			Assert.Contains("[Ads] banner loaded\n", next);
			Assert.DoesNotContain("npa=1", next);
		}

		[Fact]
		public void RemoveAdsStartsAPurchaseThatTheStoreAnswersUnpaid()
		{
			var output = HostRun.Run(HostRun.ReturningPlayer(),
				"wait 3", "click Standard", "wait 3", "press Release", "wait 4", "press Options", "wait 1", "click Main Menu", "wait 3", "screen", "click Corner", "wait 1", "screen", "quit");
			var menu = After(output, "screen");
			Assert.Contains("Corner Text: Remove ads", menu);
			var purchase = After(output, "click Corner");
			Assert.Contains("[Store] purchase com.fennevo.dropnup.premium failed: PaymentDeclined", purchase);
			Assert.Contains("[Analytics] purchase_fail ref=com.fennevo.dropnup.premium price=$2.99 country=EN reason=PaymentDeclined", purchase);
			// Ads stay.
			Assert.DoesNotContain("banner destroyed", purchase);
			Assert.Contains("Corner Text: Remove ads", After(purchase, "screen"));
		}

		[Fact]
		public void GameServicesSignInThenScoresReachTheLeaderboardsAtGameOver()
		{
			var output = HostRun.Run(HostRun.ReturningPlayer(), RoundToGameOver);
			Assert.Contains("Game services sign-in successfully", output);
			var end = output.Substring(output.IndexOf("[GameServices] report score Highscore"));
			Assert.Matches(@"^\[GameServices\] report score Highscore \d+\n\[GameServices\] report score Biggest Tower \d+\n\[GameServices\] report score Highest Tower \d+\n\[GameServices\] report score Perfect Lines 0", end);
		}

		[Fact]
		public void AnalyticsPrintsEachEventWithItsParameters()
		{
			var output = HostRun.Run(HostRun.NewDataFolder(), "wait 5", "quit");
			Assert.Contains("[Analytics] app_open session=0 hour=", output);
			Assert.Contains("[Analytics] login\n", output);
			Assert.Contains("[Analytics] level_start level_name=Game #1 score=0 line_reached=0 level_duration=", output);
		}

		[Fact]
		public void AttributionDataSetsTheUserPropertiesAndNoDataMarksOther()
		{
			var output = HostRun.Run(HostRun.NewDataFolder(), "wait 1",
				"attribution {\"tracker_id\":\"t1\",\"campaign_id\":\"c9\",\"price\":\"0.5\"}", "attribution", "quit");
			Assert.Contains("Received attribution with 3 fields", output);
			Assert.Contains("[Analytics] property attribution=t1\n[Analytics] property campaign=c9\n[Analytics] property cost=0.5\n", output);
			var empty = output.Substring(output.IndexOf("> attribution\n"));
			Assert.Contains("No attribution data received from Kochava", empty);
			Assert.Contains("[Analytics] property attribution=other", empty);
		}

		[Fact]
		public void NotificationStartsAGameWithItsThemeAndGrantsRewinds()
		{
			// A value's words after a space stay with it: the piece's name holds one.
			var data = HostRun.ReturningPlayer();
			var output = HostRun.Run(data, "wait 3", "notify type=reward action=play theme=Warming Up item=rewind value=3", "wait 2", "screen", "quit");
			var opened = After(output, "notify type=reward action=play theme=Warming Up item=rewind value=3");
			Assert.Contains("[Analytics] level_start level_name=Game #3", opened);
			Assert.Contains("Rewinds: 8", After(opened, "screen"));
			Assert.Equal("Warming Up", (string)HostRun.Save(data)["selectedPiece"]);
		}
	}

	/// <summary>The service jobs whose trigger only code may pull: the store paid, a remote best, a detected cheat.</summary>
	[Collection("Engine")]
	public class ServiceInProcessJobTests
	{
		static T Find<T>(string name) where T : UnityEngine.Component =>
			Array.Find(UnityEngine.Object.FindObjectsOfType<T>(), c => c.name == name);

		static void PaidRemoveAds(InProcessGame game)
		{
			game.Do("wait 3", "click Standard", "wait 3", "press Release", "wait 4");
			Assert.Equal(100f, Find<DropnUp.AboveBannerAd>("Rewind Powerup").appliedOffset);
			game.Do("press Options", "wait 1", "click Main Menu", "wait 3");
			Assert.NotEqual(0f, Find<DropnUp.AboveBannerAd>("Social Buttons").appliedOffset);
			UnityEngine.Purchasing.CodelessIAPStoreListener.StandIn_Paid = true;
			game.Do("click Corner", "wait 1");
			Assert.True(DropnUp.Player.Instance.data.hasRemovedAds);
			Assert.False(DropnUp.AdsManager.Instance.ShowAds);
			Assert.Equal(0f, Find<DropnUp.AboveBannerAd>("Social Buttons").appliedOffset);
		}

		[Fact]
		public void PaidRemoveAdsRemovesTheBannerAndLowersWhatSatAboveIt()
		{
			var output = InProcessGame.Run(HostRun.ReturningPlayer(), PaidRemoveAds);
			var purchase = output.Substring(output.IndexOf("> click Corner"));
			Assert.Contains("[Store] purchase com.fennevo.dropnup.premium completed", purchase);
			Assert.Contains("[Ads] banner destroyed", purchase);
			Assert.Contains("[Analytics] purchase_complete item=Premium id=com.fennevo.dropnup.premium", purchase);
		}

		static void SignInAgainThenRewardedAd(InProcessGame game)
		{
			game.Do("wait 3");
			var ads = DropnUp.AdsManager.Instance;
			var outcomes = new List<string>();
			// Sign-in reports back a second time; the ads are initialised again.
			ads.OnSocialAuthCompleted(true);
			game.Do("wait 1");
			Console.WriteLine("[Test] rewarded asked");
			ads.ShowRewardedAd(() => outcomes.Add("granted"), () => outcomes.Add("cancelled"));
			// Later loads find no fill.
			GoogleMobileAds.Api.MobileAds.StandIn_FailLoads = true;
			game.Do("wait 6");
			ads.LoadRewarded();
			game.Do("wait 1");
			Assert.Equal(new[] { "granted" }, outcomes);
			Assert.Equal(1, DropnUp.Player.Instance.data.rewardedStats.completed);
		}

		[Fact]
		public void ASecondSignInKeepsOneBannerAndOneRewardedOutcomeThatALaterFailedLoadLeavesAlone()
		{
			var output = InProcessGame.Run(HostRun.ReturningPlayer(), SignInAgainThenRewardedAd);
			Assert.Contains("[Ads] banner destroyed", output.Substring(0, output.IndexOf("[Test] rewarded asked")));
		}

		static void RemoteBest(InProcessGame game)
		{
			NPBinding.GameServices.ReportScoreWithGlobalID("Highscore", 99, (done, error) => { });
			game.Do("wait 3", "screen");
		}

		[Fact]
		public void AHigherRemoteBestIsMergedIntoTheLocalBest()
		{
			var output = InProcessGame.Run(HostRun.ReturningPlayer(17, 42), RemoteBest);
			Assert.Contains("Retrieved highscore 99 from game services", output);
			Assert.Contains("Best Score: 99", output.Substring(output.IndexOf("> screen")));
		}

		static void RemoteConfigRead(InProcessGame game)
		{
			game.Do("wait 1");
			Assert.Equal(Firebase.RemoteConfig.LastFetchStatus.Success, Firebase.RemoteConfig.FirebaseRemoteConfig.Info.LastFetchStatus);
			Assert.Equal(2.75f, DropnUp.RemoteConfig.GetFloat("ads_interstitial_minInterval"));
			Assert.Equal(1, DropnUp.AdsManager.Instance.MinGamesPlayed);
			Assert.True(DropnUp.AdsManager.Instance.skipInterstitialOnExtraLife);
			Assert.Equal(300f, DropnUp.RewindPowerup.Instance.RefreshRate);
		}

		[Fact]
		public void RemoteConfigRegistersItsDefaultsFetchesAndTheRulesReadThem()
		{
			InProcessGame.Run(HostRun.NewDataFolder(), RemoteConfigRead);
		}

		static void Cheat(InProcessGame game)
		{
			game.Do("wait 3");
			Assert.False(UnityEngine.PlayerLoop.QuitRequested);
			CodeStage.AntiCheat.Detectors.ObscuredCheatingDetector.Internal_RaiseDetection();
			game.Do("wait 1");
			Assert.True(UnityEngine.PlayerLoop.QuitRequested);
		}

		[Fact]
		public void ADetectedCheatQuitsTheGame()
		{
			var output = InProcessGame.Run(HostRun.ReturningPlayer(), Cheat);
			Assert.Contains("[Analytics] app_open", output);
		}
	}

	/// <summary>The rules that the service jobs rest on.</summary>
	[Collection("Engine")]
	public class ServiceRules
	{
		[Fact]
		public void OnlyThePremiumProductRemovesAds()
		{
			using var world = new RulesWorld();
			world.Add<DropnUp.Session>("Session");
			world.Add<DropnUp.AdsManager>("Ads");
			world.Add<DropnUp.DropnUpAnalytics>("Analytics");
			var iap = world.Add<DropnUp.IAPManager>("IAP", i => i.products.premium = "com.fennevo.dropnup.premium");
			var store = UnityEngine.Purchasing.CodelessIAPStoreListener.Instance;

			var unknown = RulesWorld.Printed(() => iap.OnPurchaseCompleted(store.GetProduct("coins")));
			Assert.Contains("[Analytics] purchase_complete item=Unknown id=coins", unknown);
			Assert.False(DropnUp.Player.Instance.data.hasRemovedAds);

			var premium = RulesWorld.Printed(() => iap.OnPurchaseCompleted(store.GetProduct("com.fennevo.dropnup.premium")));
			Assert.Contains("[Analytics] purchase_complete item=Premium id=com.fennevo.dropnup.premium", premium);
			Assert.True(DropnUp.Player.Instance.data.hasRemovedAds);
			Assert.False(DropnUp.AdsManager.Instance.ShowAds);
		}

		[Fact]
		public void AnInterstitialIsDueAtItsMomentAfterTheSessionLengthForPowerUpPlayers()
		{
			var config = new Dictionary<string, object>
			{
				["ads_minGamesPlayed"] = 1, ["ads_interstitial_minSessionLength"] = 0f, ["ads_interstitial_minInterval"] = 2.75f,
				["ads_interstitial_resetIntervalOnRewardedAd"] = true, ["ads_interstitial_skipOnExtraLife"] = false,
			};
			using var world = new RulesWorld(config: config);
			var ads = world.Add<DropnUp.AdsManager>("Ads", a => a.InterstitialMoment = DropnUp.AdMoment.GameOverEnter);
			DropnUp.Player.Instance.data.hasPowerUps = true;
			DropnUp.Player.Instance.data.score.OnNewValue(17);
			RulesWorld.Printed(() =>
			{
				ads.PrepareInterstitial();
				world.Frames(0.1f);
			});

			Assert.True(ads.WillShowInterstitial(DropnUp.AdMoment.GameOverEnter));
			Assert.False(ads.WillShowInterstitial(DropnUp.AdMoment.GameOverLeave));
			DropnUp.Player.Instance.data.hasPowerUps = false;
			Assert.False(ads.WillShowInterstitial(DropnUp.AdMoment.GameOverEnter));
			DropnUp.Player.Instance.data.hasPowerUps = true;
			// Remote values are minutes: a session of an hour is far from reached.
			config["ads_interstitial_minSessionLength"] = 60f;
			Firebase.RemoteConfig.FirebaseRemoteConfig.SetDefaults(config);
			Assert.False(ads.WillShowInterstitial(DropnUp.AdMoment.GameOverEnter));
		}
	}
}

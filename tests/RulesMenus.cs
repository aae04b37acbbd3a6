using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text.Json.Nodes;
using DropnUp;
using Fennevo.Data;
using Fennevo.UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
	[Collection("Engine")]
	public class RulesMenus
	{
		[Fact]
		public void ClicksWaitForTheCooldownOwnOrShared()
		{
			using var world = new RulesWorld(player: false);
			var clicks = new List<string>();
			OnClickListener Listener(string name, bool global) => world.Add<OnClickListener>(name, listener =>
			{
				listener.useGlobalClickInterval = global;
				listener.onClick = new UnityEvent();
				listener.onClick.AddListener(() => clicks.Add(name));
			});
			var first = Listener("First", true);
			var shared = Listener("Shared", true);
			var own = Listener("Own", false);
			world.Frames(0.35f);

			first.gameObject.SendMessage("OnMouseDown");
			first.gameObject.SendMessage("OnMouseDown");
			first.gameObject.SendMessage("OnMouseUp");
			first.gameObject.SendMessage("OnMouseDown");
			shared.gameObject.SendMessage("OnMouseDown");
			own.gameObject.SendMessage("OnMouseDown");
			Assert.Equal(new[] { "First", "Own" }, clicks);

			world.Frames(0.35f);
			first.gameObject.SendMessage("OnMouseDown");
			shared.gameObject.SendMessage("OnMouseDown");
			Assert.Equal(new[] { "First", "Own", "First", "Shared" }, clicks);
		}

		[Theory]
		[InlineData("first game", false, false)]
		[InlineData("banner", true, true)]
		[InlineData("rate", true, false)]
		[InlineData("rated", false, false)]
		public void MainMenuCornerOffersRemoveAdsWithABannerElseRating(string situation, bool showing, bool removeAds)
		{
			using var world = new RulesWorld(config: new Dictionary<string, object> { ["ads_minGamesPlayed"] = 0 });
			if (situation != "first game")
			{
				Player.Instance.data.score.OnNewValue(12);
			}
			Player.Instance.data.attemptedToRateApp = situation == "rated";
			var ads = world.Add<AdsManager>("Ads");
			if (situation == "banner")
			{
				ads.ShowBanner();
				world.Frames(0.05f);
			}
			var removeIcon = Sprite.Create(null, default, default);
			var rateIcon = Sprite.Create(null, default, default);
			var button = world.Add<MainMenuCornerButton>("Corner", corner =>
			{
				corner.icon = world.Part<Image>();
				corner.text = world.Part<Text>();
				corner.removeAdsIcon = removeIcon;
				corner.rateGameIcon = rateIcon;
			});

			Assert.Equal((showing, removeAds), (button.IsShowing, button.IsShowingAdsRemoval));
			if (showing)
			{
				Assert.Same(removeAds ? removeIcon : rateIcon, button.icon.sprite);
			}
		}

		[Theory]
		[InlineData("after interstitial", true, true)]
		[InlineData("after interstitial, ads removed", false, false)]
		[InlineData("new highscore", false, true)]
		[InlineData("plain", false, false)]
		public void GameOverCornerOffersRemoveAdsRightAfterAnInterstitialElseShare(string situation, bool removeAds, bool spotlights)
		{
			using var world = new RulesWorld(config: new Dictionary<string, object> { ["ads_interstitial_minSessionLength"] = 0 });
			// The session has begun: a recent interstitial counts only once game time is past the session length.
			world.Frames(0.1f);
			Player.Instance.data.hasRemovedAds = situation.EndsWith("ads removed");
			Board.instance = world.Sleeping<Board>();
			Board.instance.isNewHighscore = situation == "new highscore";
			var ads = world.Add<AdsManager>("Ads");
			// The last interstitial, 10 s or 100 s ago, set as ShowInterstitial sets it: showing one
			// pauses the music and the engine.
			float ago = situation.StartsWith("after interstitial") ? 10 : 100;
			typeof(AdsManager).GetField("lastInterstitialTime", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(ads, Time.time - ago);
			var removeIcon = Sprite.Create(null, default, default);
			var shareIcon = Sprite.Create(null, default, default);
			var share = world.Sleeping<ShareButton>();
			var button = world.Add<GameOverCornerButton>("Corner", corner =>
			{
				corner.icon = world.Part<Image>();
				corner.text = world.Part<Text>();
				corner.spotlights = world.Part<Transform>("Spotlights").gameObject;
				corner.alternativeShareButton = share;
				corner.removeAdsIcon = removeIcon;
				corner.shareIcon = shareIcon;
			});

			Assert.Same(removeAds ? removeIcon : shareIcon, button.icon.sprite);
			Assert.Equal(removeAds, share.gameObject.activeSelf);
			Assert.Equal(spotlights, button.spotlights.activeSelf);
		}
	
		[Fact]
		public void CarouselFocusesTheNearestItemAndSnapsItToTheCentre()
		{
			using var world = new RulesWorld();
			var size = new MultiContextSize { canvas = 200, world = 200 };
			var margin = new MultiContextSize { canvas = 20, world = 20 };
			var view = world.Add<CarouselView>("Carousel", carousel =>
			{
				carousel.gameObject.AddComponent<RectTransform>();
				carousel.canvas = world.Part<Canvas>();
				carousel.touchArea = carousel.gameObject.AddComponent<BoxCollider>();
				carousel.itemWidth = size;
				carousel.itemMargin = margin;
				carousel.visualCenterX = 50;
			});
			view.items = new CarouselItem[3];
			for (int i = 0; i < 3; i++)
			{
				int index = i;
				view.items[i] = world.Add<CarouselItem>("Item " + i, item =>
				{
					item.index = index;
					item.carousel = view;
					item.canvas = view.canvas;
					item.transform.localPosition = new Vector3(index * 220 - 220, 0, 0);
				}, view.transform);
			}
			// At start the view lays itself out and snaps its nearest item (the first) to the centre.
			world.Frames(0.5f);
			Assert.Equal(0, view.focusedItem);
			Assert.Equal(50f, view.items[0].transform.position.x, 1);

			view.FocusItem(1, animate: false);
			world.Frames(0.5f);
			Assert.Equal(1, view.focusedItem);
			Assert.Equal(50f, view.items[1].transform.position.x, 1);

			// Released with the third item 60 units right of the centre: it is the nearest.
			view.transform.localPosition = new Vector3(50 - 220 + 60, 0, 0);
			world.Frames(0.5f);
			Assert.Equal(2, view.focusedItem);
			Assert.Equal(50f, view.items[2].transform.position.x, 1);
		}

		[Fact]
		public void ATipWithNoPositionShowsWhileNoBoardExists()
		{
			using var world = new RulesWorld();
			var tip = world.Add<GameTip>("Tip", t =>
			{
				t.title = world.Part<Text>("Title");
				t.description = world.Part<Text>("Description");
				t.background = world.Part<Transform>("Background").gameObject;
			});
			world.Frames(0.05f);

			GameTip.Show("Careful", "A block fell.", GameTip.ShowMode.Default);
			world.Frames(0.05f);
			Assert.Equal(("Careful", tip.defaultPosition), (tip.title.text, tip.transform.localPosition.y));
			tip.Hide();
		}

		/// <summary>A returning player who has seen the gameplay tips and owns the rewind power-up.</summary>
		static string Returning()
		{
			var data = HostRun.ReturningPlayer();
			HostRun.EditSave(data, p => { p["tipsSeen"] = new JsonArray(2, 3); p["hasPowerUps"] = new JsonObject { ["value"] = true }; });
			return data;
		}

		/// <summary>Frames of a sixtieth of a second until <paramref name="done"/>, for at most ten seconds.</summary>
		static void FramesUntil(Func<bool> done)
		{
			for (int i = 0; i < 600 && !done(); i++)
				PlayerLoop.Frame(1 / 60f);
		}

		static void RefillAcrossALongFrame(InProcessGame game)
		{
			game.Do("wait 4", "click Play", "wait 9");
			for (int i = 0; i < 6; i++)
				game.Do("press Release", "wait 2.5", "click Rewind", "wait 2");
			int refills = Player.Instance.data.rewardedRewindRefillsReceived;
			game.Do("click Refill");
			// The refill animation starts; then one frame of five seconds, as when the app comes back
			// from the background.
			FramesUntil(() => Player.Instance.data.rewardedRewindRefillsReceived > refills);
			PlayerLoop.Frame(5);
			game.Do("wait 1");
			AppContext.SetData("RulesMenus.Refill", (RewindRefillUI.Instance.gameObject.activeSelf, Time.timeScale, RewindPowerup.Instance.Rewinds));
		}

		[Fact]
		public void ARefillThatAFrameJumpsThroughStillEndsAndResumesTheGame()
		{
			InProcessGame.Run(Returning(), RefillAcrossALongFrame);
			Assert.Equal((false, 1f, 5), ((bool, float, int))AppContext.GetData("RulesMenus.Refill"));
		}

		static void SharedDuringRainThenWithout(InProcessGame game)
		{
			game.Do("wait 4", "click Play", "wait 9", "press Release", "wait 2");
			Board.instance.RemainingLives = 0;
			game.Do("wait 3");
			Rain.Instance.Play();
			game.Do("click Corner", "wait 4");
			bool first = Rain.Instance.IsPlaying;
			Rain.Instance.StopImmediate();
			// The corner's listener still holds the first press (its object went inactive before the
			// release), so the second share is asked of the button itself.
			UnityEngine.Object.FindObjectOfType<GameOverCornerButton>().PerformClick();
			game.Do("wait 2");
			AppContext.SetData("RulesMenus.Rain", (first, Rain.Instance.IsPlaying));
		}

		[Fact]
		public void ClosingTheScreenshotBringsBackOnlyRainThatPlayedWhenItOpened()
		{
			var output = InProcessGame.Run(HostRun.ReturningPlayer(), SharedDuringRainThenWithout);
			Assert.Equal(2, output.Split("[Sharing] share").Length - 1);
			Assert.Equal((true, false), ((bool, bool))AppContext.GetData("RulesMenus.Rain"));
		}

		static void NewGameAfterAGameOverWithoutItsOwnMusic(InProcessGame game)
		{
			game.Do("wait 4", "click Play", "wait 9", "press Release", "wait 2");
			Board.instance.RemainingLives = 0;
			// The menu's inspector switch, set before it starts: the theme music plays on, ducked.
			FramesUntil(() => UnityEngine.Object.FindObjectOfType<GameOverMenu>() != null);
			UnityEngine.Object.FindObjectOfType<GameOverMenu>().playDedicatedMusic = false;
			game.Do("wait 3", "click New Game", "wait 4");
			AppContext.SetData("RulesMenus.Volume", Music.Instance.VolumeFactor);
		}

		[Fact]
		public void LeavingTheGameOverMenuRestoresTheThemeMusicVolume()
		{
			var output = InProcessGame.Run(HostRun.ReturningPlayer(), NewGameAfterAGameOverWithoutItsOwnMusic);
			Assert.Contains("level_name=Game #4", output);
			Assert.Equal(1f, (float)AppContext.GetData("RulesMenus.Volume"));
		}

		static void ScoreRaisedByMoreThanABlock(InProcessGame game)
		{
			game.Do("wait 4", "click Play", "wait 9", "press Release", "wait 3");
			// Ten points a block: 25 more points count up by 10, 10 and 5.
			GamePieceSettings.Instance.scorePerBlock = 10;
			Board.instance.Score += 25;
			game.Do("wait 1", "screen");
			AppContext.SetData("RulesMenus.Score", Board.instance.Score);
		}

		[Fact]
		public void TheShownScoreCountsUpToTheScoreByBlocks()
		{
			var output = InProcessGame.Run(Returning(), ScoreRaisedByMoreThanABlock);
			Assert.Contains($"\nScore: {(int)AppContext.GetData("RulesMenus.Score")}\n", output.Split("> screen")[^1].Replace("\r", ""));
		}

		static void TwoPromptsTheFirstNearTheBest(InProcessGame game)
		{
			game.Do("wait 4", "click Play", "wait 9", "press Release", "wait 3");
			// The last life lost at 40, two points short of the best of 42.
			Board.instance.Score = 40;
			Board.instance.RemainingLives = 0;
			game.Do("wait 0.5", "screen", "click Watch Ad", "wait 4");
			// The next at 75: past the best, and 60's rank has passed.
			Board.instance.Score = 75;
			Board.instance.RemainingLives = 0;
			game.Do("wait 0.5", "screen", "click Fast Forward");
		}

		[Fact]
		public void TheExtraLifePromptSaysHowNearAMilestoneIsOnlyWhenOneIsNear()
		{
			var output = InProcessGame.Run(Returning(), TwoPromptsTheFirstNearTheBest);
			var screens = output.Split("> screen");
			Assert.Contains("Almost There:", screens[1]);
			Assert.Contains("Extra Life Highscore Title", screens[2]);
			Assert.DoesNotContain("Almost There:", screens[2]);
			Assert.DoesNotContain("Points Left:", screens[2]);
			Assert.DoesNotContain("no active object named Fast Forward", output);
		}

		static void PreGameMenuShownAgainAfterARelease(InProcessGame game)
		{
			game.Do("wait 4", "click Play", "wait 9", "press Release", "wait 1");
			PreGameMenu.Show();
			AppContext.SetData("RulesMenus.Transition", PreGameMenu.Instance.enableBackgroundTransition);
		}

		[Fact]
		public void APreGameMenuShownAgainRestoresItsBackgroundTransition()
		{
			InProcessGame.Run(Returning(), PreGameMenuShownAgainAfterARelease);
			Assert.True((bool)AppContext.GetData("RulesMenus.Transition"));
		}
	}
}

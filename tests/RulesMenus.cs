using System.Collections.Generic;
using System.Reflection;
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
	}
}

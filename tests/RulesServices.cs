using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using DropnUp;
using Firebase.Messaging;
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.Purchasing;
using VoxelBusters.NativePlugins;
using Xunit;

namespace Tests
{
	[Collection("Engine")]
	public class RulesServices
	{
		[Theory]
		[InlineData("ready", true)]
		[InlineData("other moment", false)]
		[InlineData("no power-ups", false)]
		[InlineData("short session", false)]
		[InlineData("recent interstitial", false)]
		[InlineData("interval passed", true)]
		[InlineData("not loaded", false)]
		[InlineData("extra life skipped", false)]
		[InlineData("extra life allowed", true)]
		public void InterstitialIsDueOnlyWhenEveryConditionHolds(string situation, bool due)
		{
			using var world = new RulesWorld(config: new Dictionary<string, object>
			{
				["ads_interstitial_minInterval"] = 2,
				["ads_interstitial_minSessionLength"] = situation == "short session" ? Time.time / 60 + 1 : 0,
				["ads_interstitial_skipOnExtraLife"] = situation != "extra life allowed",
				["ads_minGamesPlayed"] = 0,
			});
			Player.Instance.data.hasPowerUps = situation != "no power-ups";
			var board = world.Sleeping<Board>();
			Board.instance = board;
			board.isExtraLife = situation.StartsWith("extra life");
			var ads = world.Add<AdsManager>("Ads", a => a.InterstitialMoment = AdMoment.GameOverEnter);
			ads.interstitial = new InterstitialAd("interstitial");
			if (situation != "not loaded")
			{
				ads.interstitial.LoadAd(new AdRequest.Builder().Build());
			}
			world.Frames(0.05f);
			// The public path to a shown interstitial pauses the music and the engine on the next
			// frame, so the time of the last one is set directly.
			var last = typeof(AdsManager).GetField("lastInterstitialTime", BindingFlags.Instance | BindingFlags.NonPublic);
			if (situation == "recent interstitial")
			{
				last.SetValue(ads, Time.time - 30);
			}
			else if (situation == "interval passed")
			{
				last.SetValue(ads, Time.time - 150);
			}

			var moment = situation == "other moment" ? AdMoment.GameOverLeave : AdMoment.GameOverEnter;
			Assert.Equal(due, ads.WillShowInterstitial(moment));
		}

		[Theory]
		[InlineData(true)]
		[InlineData(false)]
		public void ConsentIsAskedOnceAtGameOverAndAppliedToRequests(bool accept)
		{
			using var world = new RulesWorld(config: new Dictionary<string, object> { ["ads_minGamesPlayed"] = 0 });
			var ads = world.Add<AdsManager>("Ads");
			ads.OnGameOverEnter();
			world.Frames(1.6f);

			string answer = accept ? I2.Loc.ScriptLocalization.GDPR_Consent_Button.Accept : I2.Loc.ScriptLocalization.GDPR_Consent_Button.Deny;
			Assert.True(UI.StandIn_Answer(answer));
			Assert.True(Player.Instance.data.hasSeenGDPR);
			Assert.Equal(accept, Player.Instance.data.acceptedGDPR);
			// Requests made after the answer carry it: non-personalised ads without consent.
			string printed = RulesWorld.Printed(() =>
			{
				ads.PrepareInterstitial();
				world.Frames(0.05f);
			});
			Assert.Contains(accept ? "[Ads] interstitial loaded" + Environment.NewLine : "[Ads] interstitial loaded npa=1", printed);

			ads.OnGameOverEnter();
			world.Frames(1.6f);
			Assert.False(UI.StandIn_Answer(answer));
		}

		[Theory]
		[InlineData("com.fennevo.dropnup.premium", true, "item=Premium")]
		[InlineData("com.fennevo.dropnup.coins", false, "item=Unknown")]
		public void OnlyThePremiumProductRemovesAds(string id, bool removed, string logged)
		{
			using var world = new RulesWorld();
			world.Add<AdsManager>("Ads");
			world.Add<DropnUpAnalytics>("Analytics");
			var iap = world.Add<IAPManager>("IAP", i => i.products.premium = "com.fennevo.dropnup.premium");
			string printed = RulesWorld.Printed(() => iap.OnPurchaseCompleted(CodelessIAPStoreListener.Instance.GetProduct(id)));
			Assert.Equal(removed, (bool)Player.Instance.data.hasRemovedAds);
			Assert.Contains("purchase_complete " + logged, printed);
		}

		[Fact]
		public void AnInterstitialThatCannotShowAnswersFalseAndLeavesTheGameRunning()
		{
			using var world = new RulesWorld(config: new Dictionary<string, object> { ["ads_minGamesPlayed"] = 0 });
			Player.Instance.data.hasSeenGDPR = true;
			var ads = world.Add<AdsManager>("Ads", a => a.InterstitialMoment = AdMoment.GameOverEnter);
			var answers = new List<bool>();
			// Game over with no interstitial ready, then a show asked before the ads were
			// initialised while no ad fills.
			ads.OnGameOverEnter(answers.Add);
			MobileAds.StandIn_FailLoads = true;
			try
			{
				ads.ShowInterstitial(answers.Add);
				world.Frames(0.1f);
			}
			finally
			{
				MobileAds.StandIn_FailLoads = false;
			}
			Assert.Equal(new[] { false, false }, answers);
			Assert.Equal(1f, Time.timeScale);
		}

		private static bool notificationsListening;

		[Theory]
		[InlineData("type=reward item=rewind value=2", 2)]
		[InlineData("type=reward action=open item=rewind value=2", 2)]
		[InlineData("item=rewind value=2", 0)]
		[InlineData("type=reward item=rewind", 0)]
		[InlineData("type=reward value=2", 0)]
		public void NotificationRewardNeedsItsKeys(string keys, int granted)
		{
			using var world = new RulesWorld();
			if (!notificationsListening)
			{
				// The manager's handler stays on the static messaging event, so one is made for the
				// whole run.
				new GameObject("Cloud Messaging").AddComponent<CloudMessagingManager>().playSoundOnReward = false;
				world.Frames(0.02f);
				notificationsListening = true;
			}
			var rewind = RulesProgress.NewRewindPowerup(world);
			Player.Instance.data.rewinds = 1;

			var data = new Dictionary<string, string>();
			foreach (var pair in keys.Split(' '))
			{
				data[pair.Split('=')[0]] = pair.Split('=')[1];
			}
			FirebaseMessaging.StandIn_Open(data);
			Assert.Equal(1 + granted, rewind.Rewinds);
		}
	}
}

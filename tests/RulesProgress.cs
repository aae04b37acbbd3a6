using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using DropnUp;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
	[Collection("Engine")]
	public class RulesProgress
	{
		[Fact]
		public void PlayerDataKeepsWhatJsonUtilitySavesAndFallsBackOnBadFiles()
		{
			using var world = new RulesWorld();
			var player = Player.Instance;
			player.data.hasRemovedAds = true;
			player.data.rewinds = 3;
			player.data.score.OnNewValue(42);
			player.data.linesReached.OnNewValue(9);
			player.data.obtainedPieces.Add("Architect");
			player.data.tipsSeen.Add(GameTip.Tip.ThemeUnlocked);
			player.data.optimalResolution = new Dimension2DInt(810, 1440);
			player.data.selectedBackground = "Night";
			player.data.music = false;
			player.Save();

			player.Load();
			Assert.True(player.data.hasRemovedAds);
			Assert.Equal(3, (int)player.data.rewinds);
			Assert.Equal((42, 1), (player.data.score.best, player.data.gamesPlayed));
			Assert.Equal(9f, player.data.linesReached.highest);
			Assert.Equal(new List<string> { "Standard", "Architect" }, player.data.obtainedPieces);
			Assert.Equal(new List<GameTip.Tip> { GameTip.Tip.ThemeUnlocked }, player.data.tipsSeen);
			Assert.True(player.data.HasOptimalResolution);
			Assert.False(player.data.music);
			// Player's own rule: the background is picked again from the time of day.
			Assert.Null(player.data.selectedBackground);

			File.WriteAllText(player.Location, "{ not json");
			player.Load();
			Assert.Equal(new List<string> { "Standard" }, player.data.obtainedPieces);
			Assert.Equal(0, player.data.gamesPlayed);
		}

		[Fact]
		public void RewindTimeIsReadableAfterSaveAndLoad()
		{
			// RewindPowerup.OnGameResumed reads LastRewindReceivedTime; after a restart it must not
			// throw for a player who received no rewind in this run.
			using var world = new RulesWorld();
			var player = Player.Instance;
			player.Save();
			player.Load();
			var elapsed = Record.Exception(() => player.data.LastRewindReceivedTime);
			Assert.Null(elapsed);

			// Saved where dates read month first, loaded where they read day first.
			var culture = CultureInfo.CurrentCulture;
			var received = new DateTime(2024, 4, 5, 10, 30, 0);
			try
			{
				CultureInfo.CurrentCulture = new CultureInfo("en-US");
				player.data.LastRewindReceivedTime = received;
				player.Save();
				CultureInfo.CurrentCulture = new CultureInfo("en-GB");
				player.Load();
				Assert.Equal(received, player.data.LastRewindReceivedTime);
			}
			finally
			{
				CultureInfo.CurrentCulture = culture;
			}
		}

		[Fact]
		public void AchievementProgressClampsKeepsHighestAndCompletesOnce()
		{
			using var world = new RulesWorld();
			var completed = new List<string>();
			EventManager.Instance.OnAchievementCompleted += completed.Add;
			var architect = Player.Instance.data.achievements.architect;

			architect.SetProgress(5).ChangeProgress(-9);
			Assert.Equal((0, 5, 7), (architect.progress, architect.highest, architect.ProgressLeft));
			Assert.Empty(completed);

			architect.ChangeProgress(7);
			architect.ChangeProgress(1);
			Assert.True(architect.isCompleted);
			Assert.Equal(new[] { "Architect" }, completed);
			// The player owns the piece named after the achievement.
			Assert.True(Player.Instance.data.HasPiece("Architect"));
		}

		[Fact]
		public void AQualifyingGameOnTheFirstDayStartsThePersistentStreakOncePerDay()
		{
			// A new player: the streak's last change is the player's creation, today.
			using var world = new RulesWorld();
			world.Add<AchievementsManager>("Achievements");
			var persistent = Player.Instance.data.achievements.persistent;
			EventManager.Trigger_OnGameCompleted(60, 8, 40f);
			Assert.Equal(1, persistent.progress);
			EventManager.Trigger_OnGameCompleted(70, 9, 45f);
			Assert.Equal(1, persistent.progress);
		}

		[Theory]
		[InlineData("Fast & Furious", "Fast & Furious")]
		[InlineData("Top Scorer", "Top Scorer")]
		[InlineData("Skyscraper Enthusiast", "Skyscraper Enthusiast")]
		[InlineData("Classic", null)]
		public void AchievementsAreFoundByTheirNaturalNames(string name, string found)
		{
			var achievements = new Achievements();
			Assert.Equal(found, achievements.Get(name)?.name);
			Assert.Equal(found != null, achievements.Contains(name));
		}

		[Fact]
		public void CompletingFromSyncFillsProgressAndUnlocksThePieceWithoutTheEvent()
		{
			using var world = new RulesWorld();
			var completed = new List<string>();
			EventManager.Instance.OnAchievementCompleted += completed.Add;
			var enlightened = Player.Instance.data.achievements.enlightened;

			enlightened.SetProgress(1800);
			Assert.Equal("30/60", enlightened.DisplayStats);
			enlightened.CompleteFromSync();
			Assert.Equal((3600, true), (enlightened.highest, enlightened.isCompleted));
			Assert.True(Player.Instance.data.HasPiece("Enlightened"));
			Assert.Empty(completed);
		}

		[Fact]
		public void RankFollowsBestScoreAndRanksUpToTheLast()
		{
			using var world = new RulesWorld();
			Player.Instance.data.score.OnNewValue(150);
			world.Add<RanksManager>("Ranks", ranks => ranks.ranks = new[]
			{
				new Rank { name = "Rookie", goal = 0 },
				new Rank { name = "Builder", goal = 100 },
				new Rank { name = "Architect", goal = 300, isAchievement = true },
			});
			world.Frames(0.05f);

			Assert.Equal("Builder", RanksManager.CurrentRank.name);
			Assert.Equal(0.5f, RanksManager.Progress, 3);
			Assert.Equal("Architect", RanksManager.RankUp().name);
			Assert.False(RanksManager.HasNextRank);
			Assert.Null(RanksManager.NextRank);
			Assert.Equal(1f, RanksManager.Progress);
			Assert.Equal("Architect", RanksManager.RankUp().name);
		}

		[Fact]
		public void RankStaysAtTheFirstBelowEveryGoal()
		{
			using var world = new RulesWorld();
			world.Add<RanksManager>("Ranks", ranks => ranks.ranks = new[]
			{
				new Rank { name = "Rookie", goal = 10 },
				new Rank { name = "Builder", goal = 100 },
			});
			world.Frames(0.05f);
			Assert.Equal("Rookie", RanksManager.CurrentRank.name);
			Assert.Equal("Builder", RanksManager.NextRank.name);
		}

		[Fact]
		public void RewindChargesCountUsesRestartTheTimerOnTheFirstSpentAndShowPlusAtZero()
		{
			using var world = new RulesWorld();
			var rewind = NewRewindPowerup(world);
			var longAgo = DateTime.Now.AddHours(-1);
			Player.Instance.data.rewinds = rewind.Capacity;
			Player.Instance.data.LastRewindReceivedTime = longAgo;

			rewind.Rewinds = rewind.Capacity - 1;
			Assert.Equal(1, Player.Instance.data.totalRewindsUsed);
			Assert.True(Player.Instance.data.LastRewindReceivedTimeElapsed < 60);
			Assert.Equal($"{rewind.Capacity - 1}", rewind.rewindsAvailable.text);

			Player.Instance.data.LastRewindReceivedTime = longAgo;
			rewind.Rewinds = 0;
			Assert.Equal(rewind.Capacity, Player.Instance.data.totalRewindsUsed);
			Assert.True(Player.Instance.data.LastRewindReceivedTimeElapsed > 3000);
			Assert.Equal("+", rewind.rewindsUnavailable.text);
			Assert.False(rewind.rewindsAvailable.gameObject.activeSelf);

			rewind.Rewinds = 2;
			Assert.True(Player.Instance.data.LastRewindReceivedTimeElapsed < 60);
			Assert.Equal(rewind.Capacity, Player.Instance.data.totalRewindsUsed);
			Assert.True(rewind.rewindsAvailable.gameObject.activeSelf);
		}

		/// <summary>A RewindPowerup with the parts that its counter and OnEnable use.</summary>
		internal static RewindPowerup NewRewindPowerup(RulesWorld world)
		{
			return world.Add<RewindPowerup>("Rewind", rewind =>
			{
				rewind.canvasGroup = rewind.gameObject.AddComponent<CanvasGroup>();
				rewind.rewindsAvailable = world.Part<Text>("Available");
				rewind.rewindsUnavailable = world.Part<Text>("Unavailable");
				rewind.unlockedUI = world.Part<Transform>("Unlocked").gameObject;
			});
		}
	}
}

using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests
{
	/// <summary>Jobs 15 to 20 through the host: rewind power-up, tutorial, tips, ranks, achievements, saved progress.</summary>
	public class ProgressJobTests
	{
		/// <summary>A returning player's save, changed as the test needs.</summary>
		static string Player(Action<JsonNode> change, int last = 17, int best = 42)
		{
			var data = HostRun.ReturningPlayer(last, best);
			HostRun.EditSave(data, change);
			return data;
		}

		/// <summary>Releases a piece every interval, as a player drops each new piece near the middle.</summary>
		static IEnumerable<string> Drops(int count, double interval) =>
			Enumerable.Range(0, count).SelectMany(_ => new[] { "press Release", $"wait {interval}" });

		/// <summary>The in-game score on each screen, in order.</summary>
		static int[] Scores(string output) =>
			Regex.Matches(output, @"^Score: (\d+)$", RegexOptions.Multiline).Select(m => int.Parse(m.Groups[1].Value)).ToArray();

		[Fact]
		public void RewindUnlocksOnATiltedLandingRewindsTheLastMoveAndIsRefilledByAnAd()
		{
			// Gameplay tips seen, power-up still locked: the first pieces to settle tilted unlock it.
			var data = Player(p => p["tipsSeen"] = new JsonArray(2, 3));
			var output = HostRun.Run(data, new[] { "wait 4", "click Play", "wait 9" }.Concat(Drops(8, 3.3))
				.Concat(new[] { "screen", "click Rewind", "wait 3", "screen" }).ToArray());
			Assert.Contains("[Analytics] unlock_rewind", output);
			Assert.Contains("Rewind Instruction: Tap here to undo your last moves.", output);
			Assert.Contains("spend_virtual_currency item_name=Rewind", output);
			var scores = Scores(output);
			Assert.True(scores[^1] < scores[^2], output);

			// Unlocked: five rewinds spend every charge, the next tap offers the ad, watching it refills.
			data = Player(p => { p["tipsSeen"] = new JsonArray(2, 3); p["hasPowerUps"] = new JsonObject { ["value"] = true }; });
			output = HostRun.Run(data, new[] { "wait 4", "click Play", "wait 9" }
				.Concat(Enumerable.Range(0, 6).SelectMany(_ => new[] { "press Release", "wait 2.5", "click Rewind", "wait 2" }))
				.Concat(new[] { "screen", "click Refill", "wait 2.5", "screen" }).ToArray());
			var prompt = output.Split("> click Refill")[0];
			Assert.Contains("balance=0", prompt);
			Assert.Contains("Rewind Refill Title: Refill rewinds", prompt);
			Assert.Contains("No Rewinds: +", prompt);
			var refilled = output.Split("> click Refill")[1];
			Assert.Contains("[Ads] rewarded granted", refilled);
			Assert.Contains("[Analytics] earn_rewind_refill", refilled);
			Assert.Contains("Rewinds: 5", refilled);
		}

		[Fact]
		public void TheFirstGameRunsTheTutorialToCompletionAndNotAgain()
		{
			// The README's commands: step 1 fills line 1's gap, step 2 line 2's, step 3 tips a block off the ledge,
			// step 4 lands a triple; then blocks dropped to the game's end.
			var data = HostRun.NewDataFolder();
			var output = HostRun.Run(data, new[] { "wait 4.4333", "press Release", "wait 6.5833", "press Release", "wait 6.5",
				"press Release", "wait 5", "press Release", "wait 16", "screen" }.Concat(Drops(20, 0.6)).Concat(new[] { "wait 5", "quit" }).ToArray());
			for (int step = 1; step <= 4; step++)
				Assert.Contains($"[Analytics] tutorial_step{step}_complete attemps=0", output);
			Assert.Contains("[Analytics] tutorial_complete", output);
			Assert.Contains("Tutorial completion messages shown", output);
			Assert.Contains("Tip Title: Tutorial complete", output);
			Assert.Contains("Next Rank: Apprentice", output);
			Assert.True((bool)HostRun.Save(data)["hasCompletedTutorial"]);
			Assert.Contains("[Analytics] level_end", output.Split("[Analytics] tutorial_complete")[1]);

			var again = HostRun.Run(data, "wait 5", "screen");
			Assert.Contains("scenes: System, Game, Main Menu", again);
			Assert.DoesNotContain("Hint: Tap to drop the block", again);
			Assert.DoesNotContain("Tip Description: Release to drop the block.", again);
		}

		[Fact]
		public void TipsShowForALostLifeAndAnExtraLife()
		{
			// In the tutorial, a first block dropped at the far left tips off the ledge.
			var output = HostRun.Run(HostRun.NewDataFolder(), "wait 5.0333", "press Release", "wait 3", "screen");
			Assert.Contains("[Analytics] life_lost", output);
			Assert.Contains("Tip Title: Careful", output);
			Assert.Contains("Tip Description: A block fell off the tower and you lost a life.", output);

			// Tutorial done but no game played: the last life lost gives a free extra life, and its tip.
			var data = Player(p =>
			{
				p["score"] = new JsonObject { ["first"] = 0, ["last"] = 0, ["best"] = 0, ["average"] = 0, ["count"] = 0 };
				p["tipsSeen"] = new JsonArray(2, 3);
			});
			output = HostRun.Run(data, new[] { "wait 13" }.Concat(Drops(30, 0.6)).Concat(new[] { "screen" }).ToArray());
			Assert.Contains("[Analytics] free_extra_life", output);
			Assert.Contains("Tip Title: Extra life", output);
			Assert.Contains("Tip Description: Watch a video to get an extra life and keep your tower going.", output);
		}

		[Fact]
		public void TheRankBarFillsAndTheRankRisesAtItsGoal()
		{
			var data = Player(p =>
			{
				p["score"] = new JsonObject { ["first"] = 0, ["last"] = 0, ["best"] = 0, ["average"] = 0, ["count"] = 0 };
				p["tipsSeen"] = new JsonArray(2, 3);
			});
			var output = HostRun.Run(data, new[] { "wait 13" }.Concat(Drops(3, 0.6)).Concat(new[] { "screen" })
				.Concat(Drops(27, 0.6)).Concat(new[] { "screen" }).ToArray());
			var start = output.Split("> screen")[1];
			Assert.Contains("Next Rank Goal: 15", start);
			Assert.Contains("Next Rank: Apprentice", start);
			Assert.Contains("[Analytics] rank_apprentice", output);
			var end = output.Split("> screen")[^1];
			Assert.Contains("Next Rank Goal: 30", end);
			Assert.Contains("Next Rank: Warming Up", end);

			// The tutorial, then blocks dropped fast: the bar appears after the score has passed 15,
			// and the rank still rises.
			output = HostRun.Run(HostRun.NewDataFolder(), new[] { "wait 4.4333", "press Release", "wait 6.5833", "press Release",
				"wait 6.5", "press Release", "wait 5", "press Release", "wait 2" }.Concat(Drops(40, 0.3)).Concat(new[] { "wait 8", "quit" }).ToArray());
			Assert.Contains("[Analytics] tutorial_complete", output);
			Assert.Contains("[Analytics] rank_apprentice", output);
		}

		[Fact]
		public void PlayingCompletesAnAchievementThatUnlocksItsPieceAndTheme()
		{
			// Warming Up's goal in the save is lowered to 10 points, so a short game reaches it.
			var data = Player(p => { p["tipsSeen"] = new JsonArray(3); p["achievements"]["warmingUp"]["goal"] = 10; });
			var output = HostRun.Run(data, new[] { "wait 4", "click Play", "wait 9" }.Concat(Drops(10, 0.55))
				.Concat(new[] { "screen" }).Concat(Drops(20, 0.55)).Concat(new[] { "wait 3", "quit" }).ToArray());
			Assert.Contains("[GameServices] report achievement Warming Up 100", output);
			Assert.Contains("[Analytics] unlock_achievement achievement_id=Warming Up", output);
			Assert.Contains("Achievement Title: Warming Up", output);
			Assert.Contains("Tip Title: Amazing!", output);
			Assert.Contains("Tip Description: You unlocked a new piece. Choose it in the main menu.", output);
			Assert.Contains("character=Warming Up", output);
			var saved = HostRun.Save(data);
			Assert.Contains("Warming Up", saved["obtainedPieces"].AsArray().Select(n => (string)n));
			Assert.True((bool)saved["achievements"]["warmingUp"]["isCompleted"]);
		}

		[Fact]
		public void ProgressIsKeptAcrossRuns()
		{
			// An old save: no tips list, power-ups bought, tutorial flag unset; the one-time update mends it.
			var data = Player(p =>
			{
				p.AsObject().Remove("tipsSeen");
				p["hasPowerUps"] = new JsonObject { ["value"] = true };
				p["hasCompletedTutorial"] = false;
			});
			var first = HostRun.Run(data, new[] { "wait 4", "click Sound", "click Music", "click Play", "wait 9" }
				.Concat(Drops(30, 0.6)).Concat(new[] { "screen", "quit" }).ToArray());
			Assert.DoesNotContain("GameTip", first);
			Assert.Contains("app_open session=1", first);
			var last = Scores(first)[^1];

			var second = HostRun.Run(data, "wait 4", "screen", "quit");
			Assert.Contains("app_open session=2", second);
			Assert.Contains("scenes: System, Game, Main Menu", second);
			Assert.Contains($"Last Score: {last}", second);
			Assert.Contains("Best Score: 42", second);
			Assert.Equal("{\"enabled\":false}", File.ReadAllText(Path.Combine(data, "SFX.ins")));
			var saved = HostRun.Save(data);
			Assert.False((bool)saved["music"]);
			Assert.True((bool)saved["hasCompletedTutorial"]);
			Assert.Equal(3, (int)saved["score"]["count"]);
			Assert.Equal(3, (int)saved["sessionsPlayed"]);
			Assert.Equal(new[] { 0, 2, 3 }, saved["tipsSeen"].AsArray().Select(n => (int)n).ToArray());
		}
	}
}

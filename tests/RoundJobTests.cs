using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Xunit;

namespace Tests
{
	/// <summary>Jobs 8 to 11 through the host: a round, rotating the piece, lines, lives and the end.</summary>
	public class RoundJobTests
	{
		/// <summary>The text of each `screen` in the output, in order.</summary>
		static List<string> Screens(string output)
		{
			var screens = new List<string>();
			var parts = output.Split("> screen\n");
			for (int i = 1; i < parts.Length; i++)
			{
				int end = parts[i].IndexOf("\n> ", StringComparison.Ordinal);
				screens.Add(end < 0 ? parts[i] : parts[i].Substring(0, end + 1));
			}
			return screens;
		}

		/// <summary>Releases, each followed by a wait and a screen.</summary>
		static IEnumerable<string> Drops(int count, string wait) =>
			Enumerable.Repeat(new[] { "press Release", "wait " + wait, "screen" }, count).SelectMany(c => c);

		[Fact]
		public void ARoundIntroducesThePieceDropsItScoresAndOvertimeCostsPoints()
		{
			var data = HostRun.ReturningPlayer();
			var output = HostRun.RunWith(data, "--seed 1", "wait 3", "click Play", "wait 1", "screen", "wait 3", "screen",
				"press Release", "wait 2.5", "screen", "press Release", "wait 1.5", "screen", "wait 9", "screen", "quit");
			var screens = Screens(output);

			Assert.Contains("Message #0: Earn 30 points", screens[0]);
			Assert.Contains("Message #2: Go!", screens[1]);
			Assert.Contains("Rotate Instruction: Release to drop the block.", screens[1]);
			Assert.Contains("Next Block Instruction: This shows the next block.", screens[1]);
			// The first piece lands on the tower and counts; the second shows its "+1" above it.
			Assert.Contains("\nScore: 1\n", screens[2]);
			Assert.Contains("Gameplay Message(Clone): +1", screens[3]);
			Assert.Contains("\nScore: 2\n", screens[3]);
			// A piece held past the time limit costs a point every 1.5 s, down to 0.
			Assert.Contains("\nScore: 0\n", screens[4]);
		}

		[Fact]
		public void TheRotateButtonTurnsThePieceBeforeItIsReleased()
		{
			// The same round, with and without a turn before each drop: the upright pieces stack
			// higher, so line 6 is reached (and announced) only when they are turned.
			string Round(bool rotate)
			{
				var commands = new List<string> { "wait 3", "click Play", "wait 3", "press Release", "wait 2.5" };
				for (int i = 0; i < 4; i++)
				{
					if (rotate)
						commands.Add("click Rotate");
					commands.AddRange(new[] { "wait 0.5", "press Release", "wait 2", "screen" });
				}
				commands.Add("quit");
				return HostRun.RunWith(HostRun.ReturningPlayer(), "--seed 1", commands.ToArray());
			}

			var turned = Round(true);
			var flat = Round(false);
			Assert.DoesNotContain("no active object named Rotate", turned);
			Assert.Contains("Gameplay Message(Clone): Line 6", turned);
			Assert.DoesNotContain("Gameplay Message(Clone): Line 6", flat);
		}

		[Fact]
		public void LinesReachedAreAnnouncedAsTheTowerGrows()
		{
			var data = HostRun.ReturningPlayer();
			var commands = new List<string> { "wait 3", "click Play", "wait 4" };
			commands.AddRange(Drops(12, "1.7"));
			commands.Add("quit");
			var screens = Screens(HostRun.RunWith(data, "--seed 1", commands.ToArray()));

			int six = screens.FindIndex(s => s.Contains("Gameplay Message(Clone): Line 6"));
			int nine = screens.FindIndex(s => s.Contains("Gameplay Message(Clone): Line 9"));
			Assert.True(six > 0, "line 6 is announced");
			Assert.True(nine > six, "line 9 is announced after line 6");
		}

		[Fact]
		public void FallenPiecesCostLivesThenTheGameEndsOrAFreeExtraLifeKeepsItGoing()
		{
			// A player whose best is below the special score: the third game of a session gets a free
			// extra life when its lives run out; the first two end in the game-over menu.
			var data = HostRun.ReturningPlayer(17, 20);
			var commands = new List<string> { "wait 3", "click Play", "wait 4" };
			for (int game = 0; game < 3; game++)
			{
				commands.AddRange(Drops(14, "1.3"));
				commands.AddRange(new[] { "wait 3", "screen", "click New Game", "wait 5" });
			}
			commands.Add("quit");
			var output = HostRun.RunWith(data, "--seed 3", commands.ToArray());
			var games = output.Split("> click New Game");

			// First game: three falls, each taking its points back, then the game-over menu.
			Assert.Equal(3, games[0].Split("[Analytics] life_lost").Length - 1);
			Assert.Matches(@"Gameplay Message\(Clone\): -\d", games[0]);
			Assert.Contains("Game Over Title: Game over", games[0]);
			Assert.DoesNotContain("free_extra_life", games[0] + games[1]);
			// Third game: the free life, its message, then one more fall ends it.
			Assert.Contains("[Analytics] free_extra_life", games[2]);
			Assert.Contains("Extra Life Received Title: Keep going!", games[2]);
			Assert.Equal(4, games[2].Split("[Analytics] life_lost").Length - 1);
			Assert.Contains("Game Over Title: Game over", games[2]);
		}
	}
}

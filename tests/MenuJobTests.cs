using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Xunit;

namespace Tests
{
	/// <summary>Jobs 2 to 7 and 12 to 14: the main menu, the carousel, Play, the background, corner and social buttons, pause, game over and share.</summary>
	public class MenuJobTests
	{
		/// <summary>A returning player starts a round by tapping the focused piece and drops pieces until the game is over.</summary>
		static string[] RoundToGameOver(params string[] then)
		{
			var commands = new List<string> { "wait 3", "click Standard", "wait 3" };
			for (int i = 0; i < 12; i++)
			{
				commands.Add("press Release");
				commands.Add("wait 0.7");
			}
			commands.Add("wait 3");
			commands.AddRange(then);
			commands.Add("quit");
			return commands.ToArray();
		}

		[Fact]
		public void MainMenuShowsLastAndBestScoreAndKeepsTheToggles()
		{
			var data = HostRun.ReturningPlayer(17, 42);
			var output = HostRun.Run(data, "wait 4", "screen", "click Music", "click Sound", "wait 1", "quit");
			Assert.Contains("Last Score: 17", output);
			Assert.Contains("Best Score: 42", output);
			Assert.Contains("Version: 1.0", output);
			Assert.Contains("Tip Description: Tap a piece to choose how your blocks look.", output);
			Assert.Equal(false, (bool)HostRun.Save(data)["music"]);
			Assert.Contains("\"enabled\":false", File.ReadAllText(Path.Combine(data, "SFX.ins")));
		}

		[Fact]
		public void DraggingTheCarouselSelectsAnOwnedPieceAndShowsALockedOnesProgress()
		{
			// Locked: the next piece gets the focus but not the selection, and shows its achievement's progress.
			var locked = HostRun.ReturningPlayer();
			var output = HostRun.Run(locked, "wait 4", "drag 700 960 340 960 0.3", "wait 2", "screen", "quit");
			Assert.Contains("Progress: 0/30", output);
			Assert.Contains("Progress: 0/60", output);
			Assert.Equal("Standard", (string)HostRun.Save(locked)["selectedPiece"]);

			// Owned: the same drag makes it the selected piece.
			var owned = HostRun.ReturningPlayer();
			HostRun.EditSave(owned, p => p["obtainedPieces"] = new JsonArray("Standard", "Warming Up"));
			HostRun.Run(owned, "wait 4", "drag 700 960 340 960 0.3", "wait 2", "quit");
			Assert.Equal("Warming Up", (string)HostRun.Save(owned)["selectedPiece"]);
		}

		[Fact]
		public void PlayOrATapOnTheFocusedPieceStartsARound()
		{
			foreach (var start in new[] { "click Play", "tap 540 960" })
			{
				var output = HostRun.Run(HostRun.ReturningPlayer(), "wait 4", start, "wait 2", "screen", "quit");
				Assert.Contains("[Analytics] level_start level_name=Game #3", output);
				Assert.Contains("Pre-Game Menu", output.Split("> screen")[1].Split('\n')[1]);
			}
		}

		[Fact]
		public void TheBackgroundButtonCyclesMorningDayNight()
		{
			// The starting background is the local hour's: each run's zone starts it in another band.
			var next = new Dictionary<int, string> { [9] = "Day", [16] = "Night", [23] = "Morning" };
			foreach (var (hour, expected) in next)
			{
				var data = HostRun.ReturningPlayer();
				HostRun.RunAtHour(hour, data, "wait 3", "click Background", "wait 1", "quit");
				Assert.Equal(expected, (string)HostRun.Save(data)["selectedBackground"]);
			}
		}

		[Fact]
		public void TheMainMenuCornerButtonRatesTheGameWithoutABanner()
		{
			var output = HostRun.Run(HostRun.ReturningPlayer(), "wait 4", "screen", "click Corner", "wait 1", "quit");
			Assert.Contains("Corner Text: Rate the game", output);
			Assert.Contains("> click Corner\n[Application] OpenURL market://details?id=com.fennevo.dropnup", output.Replace("\r", ""));
		}

		[Fact]
		public void SocialButtonsShowOnASecondVisitAndOpenTheScreens()
		{
			var first = HostRun.Run(HostRun.ReturningPlayer(), "wait 4", "click Leaderboards", "quit");
			Assert.Contains("Error: no active object named Leaderboards", first);

			var data = HostRun.ReturningPlayer();
			HostRun.EditSave(data, p => p["tipsSeen"] = new JsonArray(3));
			var output = HostRun.Run(data, "wait 4", "click Leaderboards", "wait 1", "click Achievements", "wait 1", "quit");
			Assert.Contains("[GameServices] show leaderboard all", output);
			Assert.Contains("[GameServices] show achievements", output);
		}

		[Fact]
		public void PauseOpensFromOptionsOrTheBackgroundAndItsButtonsWork()
		{
			var output = HostRun.Run(HostRun.ReturningPlayer(), "wait 3", "click Standard", "wait 3", "press Release", "wait 4",
				"press Options", "wait 1", "screen", "click Resume", "wait 3", "screen",
				"pause", "wait 1", "resume", "wait 1", "screen", "click Main Menu", "wait 4", "screen", "quit");
			var screens = output.Split("> screen").Skip(1).ToArray();
			Assert.Contains("scenes: System, Game, In-Game Menu, Pause Menu", screens[0]);
			Assert.Contains("Best Score: 42", screens[0]);
			Assert.DoesNotContain("Pause Menu", screens[1]);
			Assert.Contains("Pause Menu", screens[2]);
			Assert.Contains("Main Menu", screens[3].Split('\n')[1]);
		}

		[Fact]
		public void GameOverShowsTheScoreAndGoalAndNewGameStartsARound()
		{
			var output = HostRun.Run(HostRun.ReturningPlayer(), RoundToGameOver("screen", "click New Game", "wait 3", "screen"));
			var screens = output.Split("> screen").Skip(1).ToArray();
			Assert.Contains("Game Over Title: Game over", screens[0]);
			Assert.Contains("Best Score Label: Goal", screens[0]);
			Assert.Contains("Best Score: 30", screens[0]);
			Assert.Contains("[Analytics] level_start level_name=Game #4", output);
			Assert.Contains("Pre-Game Menu", screens[1]);
		}

		[Fact]
		public void ShareHandsTheSquareScreenshotToTheShareSheet()
		{
			var output = HostRun.Run(HostRun.ReturningPlayer(), RoundToGameOver("screen", "click Corner", "wait 2"));
			Assert.Contains("Corner Text: Share", output);
			Assert.Contains("[Sharing] share Look at the tower I built in Drop'n Up!", output);
			Assert.Contains("(image 1080x1080)", output);
			Assert.Contains("[Analytics] share content_type=Tower", output);
		}
	}
}

using Xunit;

namespace Tests
{
	/// <summary>Job 1: the start.</summary>
	public class BootTests
	{
		[Fact]
		public void FirstTimePlayerGoesStraightIntoAGame()
		{
			var output = HostRun.Run(HostRun.NewDataFolder(), "wait 5", "screen", "quit");
			Assert.Contains("[GameServices] signed in", output);
			Assert.Contains("scenes: System, Game, Pre-Game Menu", output);
			Assert.DoesNotContain("Main Menu", output);
			Assert.DoesNotContain("Error:", output);
		}

		[Fact]
		public void ReturningPlayerGetsTheSplashThenTheMainMenu()
		{
			var output = HostRun.Run(HostRun.ReturningPlayer(17, 42), "wait 1", "screen", "wait 5", "screen", "quit");
			var splash = output.Substring(0, output.IndexOf("> wait 5"));
			Assert.Contains("Logo:", splash);
			var menu = output.Substring(output.IndexOf("> wait 5"));
			Assert.DoesNotContain("Logo:", menu);
			Assert.Contains("scenes: System, Game, Main Menu", menu);
			Assert.Contains("Last Score: 17", menu);
			Assert.Contains("Best Score: 42", menu);
			Assert.Contains("Version: 1.0", menu);
		}
	}
}

using Xunit;

namespace Tests
{
	public class BootTests
	{
		[Fact]
		public void LoadingLoadsSystem()
		{
			var output = HostRun.Run(HostRun.NewDataFolder(), "wait 1", "screen", "quit");
			Assert.Contains("scenes: System", output);
		}
	}
}

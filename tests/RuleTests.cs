using Xunit;

namespace Tests
{
	public class StatsTests
	{
		[Fact]
		public void ScoreKeepsFirstLastBestAndAverage()
		{
			var score = new Score();
			score.OnNewValue(4);
			score.OnNewValue(10);
			score.OnNewValue(1);
			Assert.Equal((4, 1, 10, 3), (score.first, score.last, score.best, score.count));
			Assert.Equal(5f, score.average, 3);
		}
	}
}

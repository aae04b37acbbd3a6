using System.Collections.Generic;
using System.Linq;
using DropnUp;
using Fennevo.Audio;
using Xunit;

namespace Tests
{
	[Collection("Engine")]
	public class RulesRound
	{
		private static Board NewBoard(RulesWorld world)
		{
			var board = world.Sleeping<Board>();
			board.enableRain = false;
			Board.instance = board;
			return board;
		}

		[Fact]
		public void ScoreIsNeverNegativeBeatsTheBestOnceAndFreezesAtGameOver()
		{
			using var world = new RulesWorld();
			Player.Instance.data.score.OnNewValue(8);
			var board = NewBoard(world);
			var changes = new List<(int, int)>();
			EventManager.Instance.OnScoreChanged += (score, previous) => changes.Add((score, previous));

			board.Score = 6;
			Assert.False(board.isNewHighscore);
			board.Score = -4;
			Assert.Equal(0, board.Score);
			board.Score = 9;
			Assert.True(board.isNewHighscore);
			board.isGameOver = true;
			board.Score = 20;
			Assert.Equal(9, board.Score);
			Assert.Equal(new[] { (6, 0), (0, 6), (9, 0) }, changes);
		}

		[Fact]
		public void OnlyADropInLivesCostsALifeAndGameOverIgnoresChanges()
		{
			using var world = new RulesWorld();
			world.Add<SFX>("SFX", sfx => sfx.sounds = Enumerable.Range(0, 13).Select(i => new LabeledSound("sound " + i, null, null, 1, 1)).ToArray());
			var board = NewBoard(world);
			int lost = 0;
			EventManager.Instance.OnLifeLost += () => lost++;

			board.RemainingLives = 3;
			board.RemainingLives = 2;
			board.RemainingLives = 3;
			Assert.Equal((3, 1), (board.RemainingLives, lost));
			board.isGameOver = true;
			board.RemainingLives = 1;
			Assert.Equal((3, 1), (board.RemainingLives, lost));
		}
	}
}

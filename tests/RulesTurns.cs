using System;
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using DropnUp;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>The rules of the rewind unlock, of the tutorial's steps and of a landing piece's collisions, in the game's own scenes in this process.</summary>
	[Collection("Engine")]
	public class RulesTurns
	{
		/// <summary>The first piece of a round is held, once landed, at the tilt the test passes in (AppContext crosses the game's load context).</summary>
		static void LandAtTilt(InProcessGame game)
		{
			float tilt = (float)AppContext.GetData("RulesTurns.Tilt");
			game.Do("wait 4", "click Play", "wait 9");
			EventManager.Instance.OnPieceLanded += (piece, lines) =>
			{
				piece.IsKinematic = true;
				piece.transform.rotation = Quaternion.Euler(0, 0, tilt);
			};
			game.Do("press Release", "wait 4");
			AppContext.SetData("RulesTurns.Unlocked", (bool)Player.Instance.data.hasPowerUps);
		}

		[Theory]
		[InlineData(0f, false)]
		[InlineData(19f, false)]
		[InlineData(21f, true)]
		[InlineData(69f, true)]
		[InlineData(71f, false)]
		[InlineData(-19f, false)]
		[InlineData(-21f, true)]
		[InlineData(-69f, true)]
		[InlineData(-71f, false)]
		public void ASettledPieceTiltedTwentyToSeventyDegreesEitherWayUnlocksRewind(float tilt, bool unlocks)
		{
			// A returning player who has seen the gameplay tips, power-up still locked.
			var data = HostRun.ReturningPlayer();
			HostRun.EditSave(data, player => player["tipsSeen"] = new JsonArray(2, 3));

			AppContext.SetData("RulesTurns.Tilt", tilt);
			var output = InProcessGame.Run(data, LandAtTilt);
			Assert.Equal(unlocks, (bool)AppContext.GetData("RulesTurns.Unlocked"));
			Assert.Equal(unlocks, output.Contains("[Analytics] unlock_rewind"));
		}

		/// <summary>The first game on a new data folder: each released piece is moved over a column of the tutorial tower as it falls.</summary>
		static void PlayTutorial(InProcessGame game)
		{
			game.Do("wait 5");
			float x = 0;
			EventManager.Instance.OnPieceReleased += piece => piece.SetX(x);
			foreach (var column in new[] { (5, 1), (3, 1), (2, 2), (5, 1), (0, 1), (2, 3) })
			{
				x = Host.Assets.ColumnX(column.Item1, column.Item2);
				game.Do("press Release", "wait 6");
			}
		}

		[Fact]
		public void ATutorialStepIsJudgedByWhereItsPieceStops()
		{
			var output = InProcessGame.Run(HostRun.NewDataFolder(), PlayTutorial);
			// What each drop completed; a failed drop completes nothing and counts one more attempt.
			var judged = output.Split("> press Release").Skip(1)
				.Select(drop => Regex.Match(drop, @"tutorial_step\d_complete attemps=\d").Value).ToArray();
			Assert.Equal(new[]
			{
				"",                                     // step 1, a single on line 1's left part: line 2, not the gap of line 1
				"tutorial_step1_complete attemps=1",    // into the gap: a perfect line 1
				"tutorial_step2_complete attemps=0",    // a double into line 2's gap
				"",                                     // step 3, a single that stays on the tower
				"tutorial_step3_complete attemps=1",    // one on the ledge's edge, that tips off and falls
				"tutorial_step4_complete attemps=0",    // a triple anywhere above line 1
			}, judged);
			Assert.Contains("[Analytics] tutorial_complete", output);
		}

		/// <summary>Pieces that set fixed ones loose for half a second after they land, dropped onto each other.</summary>
		static void DropWithDynamicCollisions(InProcessGame game)
		{
			game.Do("wait 4", "click Play", "wait 9");
			GamePieceSettings.Instance.dynamicCollisionDuration = 0.5f;
			for (int i = 0; i < 6; i++)
			{
				game.Do("press Release", "wait 3");
			}
		}

		[Fact]
		public void ALandingPieceLeavesAFixedPieceWithoutPhysicsInPlace()
		{
			var data = HostRun.ReturningPlayer();
			HostRun.EditSave(data, player => player["tipsSeen"] = new JsonArray(2, 3));
			var output = InProcessGame.Run(data, DropWithDynamicCollisions);
			Assert.DoesNotContain("Exception", output);
		}
	}
}

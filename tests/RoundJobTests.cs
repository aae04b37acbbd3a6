using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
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

		/// <summary>The running game's score on a screen.</summary>
		static int Score(string screen) => int.Parse(Regex.Match(screen, @"\nScore: (\d+)\n").Groups[1].Value);

		/// <summary>Releases, each followed by a wait and a screen.</summary>
		static IEnumerable<string> Drops(int count, string wait) =>
			Enumerable.Repeat(new[] { "press Release", "wait " + wait, "screen" }, count).SelectMany(c => c);

		[Fact]
		public void ARoundIntroducesThePieceDropsItScoresAndOvertimeCostsPoints()
		{
			var data = HostRun.ReturningPlayer();
			var output = HostRun.RunWith(data, "--seed 1", "wait 3", "click Play", "wait 1", "screen", "wait 3", "screen",
				"press Release", "wait 2.5", "screen", "wait 6", "screen", "press Release", "wait 1.5", "screen", "quit");
			var screens = Screens(output);

			Assert.Contains("Message #0: Earn 30 points", screens[0]);
			Assert.Contains("Message #2: Go!", screens[1]);
			Assert.Contains("Rotate Instruction: Release to drop the block.", screens[1]);
			Assert.Contains("Next Block Instruction: This shows the next block.", screens[1]);
			// The first piece (a single) lands on the tower and counts.
			Assert.Equal(1, Score(screens[2]));
			// The next piece, held past its time limit, costs a point every 1.5 s (not below 0).
			Assert.Equal(0, Score(screens[3]));
			// Released, it lands, shows its "+N" above it and adds it to the total.
			var points = Regex.Match(screens[4], @"Gameplay Message\(Clone\): \+(\d)\n");
			Assert.True(points.Success, "the landed piece shows its points");
			Assert.Equal(int.Parse(points.Groups[1].Value), Score(screens[4]));
		}

		[Fact]
		public void TheRotateButtonTurnsThePieceBeforeItIsReleased()
		{
			// The same round, with and without a turn before each drop, then restarted from the
			// pause menu: the upright pieces stack higher, so the restart reports a higher line.
			int LineReached(bool rotate)
			{
				var commands = new List<string> { "wait 3", "click Play", "wait 3", "press Release", "wait 2.5" };
				for (int i = 0; i < 5; i++)
				{
					if (rotate)
						commands.Add("click Rotate");
					commands.AddRange(new[] { "wait 0.5", "press Release", "wait 2" });
				}
				commands.AddRange(new[] { "press Options", "wait 0.5", "click Restart", "wait 1", "quit" });
				var output = HostRun.RunWith(HostRun.ReturningPlayer(), "--seed 1", commands.ToArray());
				Assert.DoesNotContain("no active object named Rotate", output);
				var restart = Regex.Match(output, @"\[Analytics\] level_restart .*line_reached=(\d+)");
				Assert.True(restart.Success, "the round is restarted");
				return int.Parse(restart.Groups[1].Value);
			}

			Assert.True(LineReached(true) > LineReached(false));
		}

		[Fact]
		public void LinesReachedAreAnnouncedAsTheTowerGrows()
		{
			var data = HostRun.ReturningPlayer();
			var commands = new List<string> { "wait 3", "click Play", "wait 4" };
			commands.AddRange(Drops(12, "0.6"));
			commands.Add("quit");
			var output = HostRun.RunWith(data, "--seed 1", commands.ToArray());

			// Every third line above the first ones is announced, once the tower reaches it.
			Assert.Matches(@"Gameplay Message\(Clone\): Line (6|9|12)\n", output);
			Assert.DoesNotMatch(@"Gameplay Message\(Clone\): Line [1-5]\n", output);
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
				commands.AddRange(Drops(20, "1.3"));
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
			// Third game: the free life, its message, and the life it gives is lost again before the end.
			Assert.Contains("[Analytics] free_extra_life", games[2]);
			Assert.Contains("Extra Life Received Title: Keep going!", games[2]);
			Assert.True(games[2].Split("[Analytics] life_lost").Length - 1 > 3, "a life is lost after the free one");
			Assert.Contains("Game Over Title: Game over", games[2]);
		}

		[Fact]
		public void BeatingTheBestShowsTheHighscoreMessageAndAtTheTargetAnAdGivesTheLastLifeBack()
		{
			// The game's own settings: the message needs a score of at least 30, and so does the
			// prompt (the extra-life target). This seed and rhythm build a tower past 30 points.
			var data = HostRun.ReturningPlayer(17, 29);
			var commands = new List<string> { "wait 3", "click Play", "wait 4" };
			commands.AddRange(Drops(20, "0.8"));
			commands.AddRange(new[] { "wait 0.5", "screen", "click Fast Forward", "wait 0.1", "screen", "click Watch Ad", "wait 1", "screen", "wait 2" });
			commands.AddRange(Enumerable.Repeat(new[] { "press Release", "wait 1.5" }, 5).SelectMany(c => c));
			commands.Add("quit");
			var output = HostRun.RunWith(data, "--seed 4", commands.ToArray());
			var screens = Screens(output);
			var drops = screens.Take(20).ToList();

			// Passing the best of 29 shows the message; well below it, none.
			Assert.Contains(drops, s => s.Contains("Highscore Message: New highscore"));
			Assert.DoesNotContain(drops, s => s.Contains("\nScore: ") && Score(s) < 25 && s.Contains("Highscore Message"));

			// The last life falls at 30 or more: the prompt counts down, Fast Forward skips a second.
			var lost = Regex.Matches(output, @"\[Analytics\] life_lost .* score=(\d+)");
			Assert.True(int.Parse(lost[2].Groups[1].Value) >= 30, "the third life is lost at the target");
			Assert.Contains("Extra Life Highscore Title: New highscore", screens[20]);
			int Timer(string screen) => int.Parse(Regex.Match(screen, @"\nTimer: (\d+)\n").Groups[1].Value);
			Assert.True(Timer(screens[21]) <= Timer(screens[20]) - 1, "fast forward skips a second");

			// The ad watched gives the life back: the game goes on, scores and ends only at the next fall.
			Assert.Contains("[Ads] rewarded granted", output);
			Assert.Contains("[Analytics] earn_extra_life", output);
			Assert.Contains("Extra Life Received Title: Extra life received", screens[22]);
			Assert.DoesNotContain("Game Over Menu", screens[22]);
			Assert.Equal(4, lost.Count);
			Assert.True(int.Parse(lost[3].Groups[1].Value) > int.Parse(lost[2].Groups[1].Value), "pieces score after the extra life");
			Assert.Matches(@"\[Analytics\] level_end .*extra_lives=1", output);
		}
	}
}

namespace Tests
{
	using System.Collections.Generic;
	using DropnUp;
	using Fennevo.Audio;
	using UnityEngine;
	using Xunit;

	/// <summary>The rules a round rests on: lines and perfect placement, the score and lives setters, extra-life eligibility.</summary>
	[Collection("Engine")]
	public class RoundRules
	{
		const float CellSize = (8 - 7 * 0.05f) / 8, LandingY = 1.12f;

		/// <summary>An object under <paramref name="holder"/> that stays inactive, so its component does not wake.</summary>
		static T Asleep<T>(Transform holder, string name) where T : Component
		{
			var go = new GameObject(name);
			go.transform.SetParent(holder, false);
			go.SetActive(false);
			return go.AddComponent<T>();
		}

		/// <summary>A board 8 wide with its landing at 1.12, the piece settings, a theme and the sound effects.</summary>
		static Board MakeBoard(RulesWorld world, global::System.Action<Board> setup = null)
		{
			world.Add<GamePieceSettings>("Game Piece Settings");
			var holder = world.Part<Transform>("Holder");
			Theme.instance = Asleep<Theme>(holder, "Theme");
			Theme.Piece = ScriptableObject.CreateInstance<PieceProfile>();
			world.Add<SFX>("SFX", s =>
			{
				var sounds = new LabeledSound[13];
				for (int i = 0; i < sounds.Length; i++)
					sounds[i] = new LabeledSound("Sound " + i, new AudioClip(), null, 1, 1);
				s.sounds = sounds;
			});
			var ground = new GameObject("Ground");
			ground.transform.SetParent(holder, false);
			ground.transform.localScale = new Vector3(8, 1, 1);
			ground.transform.position = new Vector3(0, LandingY - CellSize / 2 - 0.5f, 0);
			var board = world.Add<Board>("Board", b =>
			{
				b.ground = ground;
				b.enableRain = false;
				setup?.Invoke(b);
			});
			board.startX = -4;
			board.endX = 4;
			board.Baseline = new Vector3(0, LandingY, 0);
			return board;
		}

		static GamePiece MakePiece(RulesWorld world, Vector3 position, int size = 1, float angle = 0)
		{
			var piece = world.Add<GamePiece>("Piece", p =>
			{
				p.transform.localScale = new Vector3(CellSize, CellSize, CellSize);
				p.Renderer = p.gameObject.AddComponent<MeshRenderer>();
				p.Collider = p.gameObject.AddComponent<BoxCollider>();
				p.Rigidbody = p.gameObject.AddComponent<Rigidbody>();
				p.Rigidbody.isKinematic = true;
				p.particles = p.gameObject.AddComponent<ParticleSystem>();
				p.rewindTracker = p.gameObject.AddComponent<RewindTracker>();
				p.rewindTracker.piece = p;
			});
			piece.Initialize();
			piece.RelativeScale = new Vector3(size, 1, 1);
			piece.transform.localScale = new Vector3(CellSize * size, CellSize, CellSize);
			piece.transform.position = position;
			piece.transform.rotation = Quaternion.Euler(0, 0, angle);
			piece.state = GamePiece.State.Fixed;
			return piece;
		}

		[Fact]
		public void CalculateLinesCountsPieceHeightsAboveTheLandingAndKnowsAPerfectPlacement()
		{
			using var world = new RulesWorld();
			var board = MakeBoard(world);
			var piece = MakePiece(world, new Vector3(0, LandingY, 0));

			Assert.Equal(new[] { 1 }, piece.CalculateLines());
			Assert.True(piece.isPerfectlyPlaced);
			Assert.Contains(piece, board.perfectPiecesAtLine(1));

			// Two piece heights higher is line 3, still resting on its line.
			piece.transform.position = new Vector3(0, LandingY + 2 * CellSize, 0);
			Assert.Equal(new[] { 3 }, piece.CalculateLines());
			Assert.True(piece.isPerfectlyPlaced);
			Assert.Empty(board.perfectPiecesAtLine(1));
			Assert.Contains(piece, board.perfectPiecesAtLine(3));

			// Between lines, tilted, or off the board's edge: not perfect; the perfect line is kept.
			piece.transform.position = new Vector3(0, LandingY + 2 * CellSize + 0.4f, 0);
			Assert.Equal(new[] { 3 }, piece.CalculateLines());
			Assert.False(piece.isPerfectlyPlaced);
			Assert.Empty(board.perfectPiecesAtLine(3));
			Assert.Equal(3, piece.perfectLine);
			piece.transform.position = new Vector3(0, LandingY, 0);
			piece.transform.rotation = Quaternion.Euler(0, 0, 40);
			piece.CalculateLines();
			Assert.False(piece.isPerfectlyPlaced);
			piece.transform.position = new Vector3(4.2f, LandingY, 0);
			piece.transform.rotation = Quaternion.identity;
			piece.CalculateLines();
			Assert.False(piece.isPerfectlyPlaced);

			// An upright double covers its line and the one above.
			var upright = MakePiece(world, new Vector3(-2, LandingY + CellSize / 2, 0), 2, 90);
			Assert.Equal(new[] { 1, 2 }, upright.CalculateLines());
		}

		[Fact]
		public void ScoreStaysAtOrAboveZeroBeatsTheBestOnceAndLivesLostAreReported()
		{
			using var world = new RulesWorld();
			InGameMenu.Instance = null;
			Player.Instance.data.score.OnNewValue(42);
			var board = MakeBoard(world);
			var changes = new List<(int, int)>();
			int livesLost = 0;
			EventManager.Instance.OnScoreChanged += (score, previous) => changes.Add((score, previous));
			EventManager.Instance.OnLifeLost += () => livesLost++;

			board.Score = 5;
			board.Score -= 8;
			Assert.Equal(0, board.Score);
			Assert.Equal(new[] { (5, 0), (0, 5) }, changes);

			board.Score = 43;
			Assert.True(board.isNewHighscore);

			board.RemainingLives = 3;
			board.RemainingLives = 2;
			board.RemainingLives = 3;
			Assert.Equal(1, livesLost);
			Assert.False(board.isGameOver);

			// After game over neither changes.
			board.isGameOver = true;
			board.Score = 50;
			board.RemainingLives = 1;
			Assert.Equal((43, 3), (board.Score, board.RemainingLives));
		}


		[Fact]
		public void AtGameOverAFirstGameGetsAFreeExtraLifeAndAScoreAtTheTargetGetsThePrompt()
		{
			var config = new Dictionary<string, object> { ["extraLife_minScore"] = 30, ["extraLife_enableMultiplePerGame"] = true };
			using var world = new RulesWorld(config: config);
			world.Add<Session>("Session");
			var holder = world.Part<Transform>("Menus");
			ExtraLifeUI.Instance = null;
			InGameMenu.Instance = Asleep<InGameMenu>(holder, "In-Game Menu");
			var extraLife = Asleep<ExtraLifeUI>(holder, "Extra Life");
			extraLife.prompt = Asleep<ExtraLifePromptUI>(holder, "Extra Life Prompt");
			var board = MakeBoard(world, b =>
			{
				b.controls = Asleep<Canvas>(holder, "Controls");
				b.extraLifeUI = extraLife;
			});
			int pauses = 0;
			EventManager.Instance.OnGamePaused += () => pauses++;
			try
			{
				// A first game below the special score: the free life, no prompt; the next target
				// is counted from this score.
				board.Score = 10;
				board.GameOver();
				Assert.True(board.isGameOver);
				Assert.Equal((40, 0), (board.CurrentExtraLifeScoreTarget, pauses));

				// Once games are played and the best is high, only a score at the target gets the
				// prompt (the game pauses behind it), and the target moves on again.
				Player.Instance.data.score.OnNewValue(42);
				board.isGameOver = false;
				board.Score = 45;
				board.GameOver();
				Assert.Equal((75, 1), (board.CurrentExtraLifeScoreTarget, pauses));
			}
			finally
			{
				InGameMenu.Instance = null;
			}
		}

	}
}

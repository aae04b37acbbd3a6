using System;
using DropnUp;
using Fennevo;
using UnityEngine;
using UnityEngine.Events;
using Xunit;

namespace Tests
{
	[Collection("Engine")]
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

		[Fact]
		public void GameStatsKeepCountingAfterTheSaveIsLoaded()
		{
			using var world = new RulesWorld();
			EventManager.Trigger_OnGameCompleted(20, 8, 40);
			Player.Instance.Save();
			Player.Instance.Load();
			EventManager.Trigger_OnGameCompleted(10, 4, 20);
			var lines = Player.Instance.data.linesReached;
			Assert.Equal((12f, 4f, 8f, 6f), (lines.total, lines.lowest, lines.highest, lines.average));
			Assert.Equal(60f, Player.Instance.data.inGameTime.total);
		}
	}

	/// <summary>The effects and listeners that no scene of this version places, run on their own or in the game.</summary>
	[Collection("Engine")]
	public class EffectsAndListenersTests
	{
		[Fact]
		public void OpacityReadsBackWhatWasSetWithoutCopyingTheMaterial()
		{
			using var world = new RulesWorld(player: false);
			var material = new Material((Shader)null);
			material.SetFloat("_Opacity", 1);
			var faded = world.Add<TransitionableObject>("Faded", t =>
			{
				t.Renderer = t.gameObject.AddComponent<MeshRenderer>();
				t.Renderer.sharedMaterial = material;
			});
			world.Frames(0.05f);
			faded.Opacity = 0.4f;
			Assert.Equal(0.4f, faded.Opacity);
			Assert.Same(material, faded.Renderer.sharedMaterial);
		}

		[Fact]
		public void SkyParticlesPlayedWithoutAudioStaySilent()
		{
			using var world = new RulesWorld(player: false);
			InAnimator.Instance = world.Sleeping<InAnimator>();
			var stars = world.Add<SkyParticles>("Stars", s =>
			{
				s.particles = s.GetComponent<ParticleSystem>();
				s.audioSource = s.gameObject.AddComponent<AudioSource>();
				s.audioSource.playOnAwake = false;
				s.audioSource.clip = AudioClip.Create("Stars", 44100 * 7, 1, 44100, false);
			});
			stars.Play(withAudio: false);
			world.Frames(0.1f);
			Assert.True(stars.IsPlaying);
			Assert.False(stars.audioSource.isPlaying);
		}

		/// <summary>Two drag-proof listeners before the main camera of the menu; a touch begins and ends on the second.</summary>
		static void TouchOneOfTwoListeners(InProcessGame game)
		{
			game.Do("wait 5");
			var camera = DropnUp.System.MainCamera;
			int clicks = 0;
			GameObject button = null;
			foreach (var x in new[] { 0f, 2f })
			{
				button = new GameObject("Listener " + x);
				button.transform.position = camera.transform.position + camera.transform.forward * 2 + camera.transform.right * x;
				button.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
				button.AddComponent<BoxCollider>();
				var listener = button.AddComponent<OnMouseUpListener>();
				listener.onClick = new UnityEvent();
				listener.onClick.AddListener(() => clicks++);
			}
			Vector2 point = camera.WorldToScreenPoint(button.transform.position);
			PlayerLoop.SetTouch(point, TouchPhase.Began);
			game.Do("wait 0.1");
			PlayerLoop.SetTouch(point, TouchPhase.Ended);
			game.Do("wait 0.1");
			AppContext.SetData("EffectsAndListenersTests.Clicks", clicks);
		}

		[Fact]
		public void ATouchOnOneOfSeveralListenersClicksOnce()
		{
			InProcessGame.Run(HostRun.ReturningPlayer(), TouchOneOfTwoListeners);
			Assert.Equal(1, (int)AppContext.GetData("EffectsAndListenersTests.Clicks"));
		}
	}
}

using DigitalRubyShared;
using DropnUp;
using Fennevo;
using Fennevo.Data;
using Fennevo.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
	/// <summary>The Fennevo and Fingers tools under jobs 3, 15, 21 and 22: colouring, easing, fades, touches, the carousel.</summary>
	[Collection("Engine")]
	public class RulesFennevo
	{
		[Fact]
		public void MinimalistColoringDarkensTowardBlackAndAFullDarkeningIsBlack()
		{
			using var world = new RulesWorld(player: false);
			var coloring = world.Add<MinimalistColoring>("Ground", m =>
				m.gameObject.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard")));
			world.Frames(0.02f);
			var material = coloring.GetComponent<Renderer>().material;

			// A light grey takes the light preset: sides 10% and bottom 20% darker than its brightness 0.8.
			coloring.SetColor(new Color(0.8f, 0.8f, 0.8f));
			Assert.Equal(0.72f, material.GetColor(Shader.PropertyToID("_Color_L")).r, 3);
			Assert.Equal(0.64f, material.GetColor(Shader.PropertyToID("_Color_D")).r, 3);

			coloring.ApplyColor(new Color(0.8f, 0.8f, 0.8f), false, 0f, 0f, -1f);
			Assert.Equal(Color.black, coloring.GetColor());
		}

		[Fact]
		public void TheRewindsCubicEaseOutStaysWithinItsTarget()
		{
			// RewindPowerup eases the chromatic aberration up with it.
			Assert.Equal(0.578f, 0.25f.SmoothStopCubic(), 3);
			Assert.Equal(0.999f, 0.9f.SmoothStopCubic(), 3);
		}

		[Fact]
		public void FadingOutAPlayingSoundGoesOnFromWhereItIs()
		{
			using var world = new RulesWorld(player: false);
			world.Add<InAnimator>("InAnimator");
			var source = world.Add<AudioSource>("Rewind Sound", s =>
			{
				s.playOnAwake = false;
				s.clip = AudioClip.Create("Rewind", 48000, 1, 48000, false);
			});
			source.Play();
			world.Frames(0.7f);

			InAnimator.Instance.FadeOut(source, 0.5f);
			world.Frames(0.45f);
			// The one-second clip has played to its end, not started again at the fade.
			Assert.False(source.isPlaying);
		}

		[Fact]
		public void AnElementDisabledBeforeItsDelayIsNotFadedAfterIt()
		{
			using var world = new RulesWorld(player: false);
			world.Add<InAnimator>("InAnimator");
			var element = world.Add<InAnimatorElement>("Spotlights", e =>
			{
				e.gameObject.AddComponent<Image>();
				e.type = AnimationType.FadeIn;
				e.delay = 0.5f;
			});
			world.Frames(0.1f);

			element.gameObject.SetActive(false);
			world.Frames(0.6f);
			Assert.Equal(1f, element.GetComponent<Image>().color.a);
		}

		[Fact]
		public void ATouchIsTestedAgainstEachListenersOwnCollider()
		{
			using var world = new RulesWorld(player: false);
			var camera = world.Part<Camera>();
			camera.orthographic = true;
			camera.transform.position = new Vector3(0, 0, -10);
			var left = world.Part<BoxCollider>("Left");
			left.transform.position = new Vector3(-1.5f, 0, 0);
			var right = world.Part<BoxCollider>("Right");
			right.transform.position = new Vector3(1.5f, 0, 0);
			var tap = new TapGestureRecognizer();
			FingersScript.Instance.AddGesture(tap);

			// On the right object: 1.5 of the camera's half width of 2.8125 right of the centre.
			PlayerLoop.SetTouch(new Vector2(828, 960), TouchPhase.Began);
			world.Frames(0.02f);
			Assert.False(TouchManager.IsInteractingWithObject(tap, left, camera));
			Assert.True(TouchManager.IsInteractingWithObject(tap, right, camera));
			PlayerLoop.SetTouch(new Vector2(828, 960), TouchPhase.Ended);
			world.Frames(0.02f);
		}

		[Fact]
		public void DrawingAColouredLineLeavesTheSharedUIMaterialAlone()
		{
			using var world = new RulesWorld(player: false);
			var canvas = world.Part<Canvas>();
			var line = new GameObject("Line", typeof(RectTransform)).AddComponent<Image>();
			line.transform.SetParent(canvas.transform, false);
			var other = world.Part<Image>("Other");
			var shared = other.material.color;
			var red = new Color(1, 0, 0);

			line.DrawLine(new Vector2(0, 0), new Vector2(30, 40), red);
			Assert.Equal(shared, other.material.color);
			Assert.Equal(red, line.color);
		}

		[Fact]
		public void AnItemThatStartsAtTheCentreIsSelectedBeforeAnythingMoves()
		{
			using var world = new RulesWorld(player: false);
			var view = world.Sleeping<CarouselView>();
			view.itemWidth = new MultiContextSize { canvas = 200, world = 2 };
			view.itemMargin = new MultiContextSize { canvas = 100, world = 1 };
			var item = world.Add<CarouselItem>("Item", i =>
			{
				i.carousel = view;
				i.index = 2;
			});
			world.Frames(0.05f);
			Assert.Same(item, view.slideTarget);
			Assert.Equal(2, view.focusedItem);
		}
	}
}

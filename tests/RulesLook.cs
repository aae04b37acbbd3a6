using System;
using DropnUp;
using Fennevo;
using Fennevo.Analysis;
using Fennevo.Audio;
using Fennevo.Responsive;
using UnityEngine;
using Xunit;

namespace Tests
{
	[Collection("Engine")]
	public class RulesLook
	{
		[Theory]
		[InlineData(1, 1, 1, "Night")]
		[InlineData(0, 1, 1, "Morning")]
		[InlineData(0, 0, 1, "Day")]
		[InlineData(0, 0, 0, "Night")]
		public void TimeOfDayPicksTheBackground(int morningAfter, int dayAfter, int nightAfter, string expected)
		{
			using var world = new RulesWorld();
			int hour = DateTime.Now.Hour;
			var theme = world.Sleeping<Theme>();
			theme.morning = hour + morningAfter;
			theme.day = hour + dayAfter;
			theme.night = hour + nightAfter;
			theme.morningProfile = Profile("Morning");
			theme.dayProfile = Profile("Day");
			theme.nightProfile = Profile("Night");
			Assert.Equal(expected, theme.TimeOfDayBackground.name);
		}

		private static BackgroundProfile Profile(string name)
		{
			var profile = ScriptableObject.CreateInstance<BackgroundProfile>();
			profile.name = name;
			return profile;
		}

		[Fact]
		public void GradientHueWrapsAndIntensityStopsAtFour()
		{
			using var world = new RulesWorld();
			RenderSettings.skybox = new Material((Shader)null);
			DynamicGradient.Instance = null;
			var gradient = world.Add<DynamicGradient>("Gradient");
			world.Frames(0.02f);
			// The tutorial's starting hue, 238 degrees, with the bottom 20 degrees below.
			Assert.Equal(238f / 360, gradient.HueTop, 2);
			Assert.Equal(218f / 360, gradient.HueBottom, 2);

			DynamicGradient.Change(0.023f);
			Assert.Equal(238f / 360 + 0.023f, gradient.HueTop, 2);
			Assert.Equal(218f / 360 + 0.023f, gradient.HueBottom, 2);
			gradient.topColor = Color.HSVToRGB(0.99f, 0.15f, 0.85f);
			DynamicGradient.Change(0.023f);
			Assert.Equal(0.013f, gradient.HueTop, 2);
			// A negative change wraps below 0 too.
			gradient.topColor = Color.HSVToRGB(0.1f, 0.15f, 0.85f);
			DynamicGradient.Change(-0.2f);
			Assert.Equal(0.9f, gradient.HueTop, 2);

			DynamicGradient.ChangeIntensity(0.5f);
			Assert.Equal(1.5f, gradient.intensity);
			Assert.Equal(1.5f, RenderSettings.skybox.GetFloat(Shader.PropertyToID("_Intensity")));
			DynamicGradient.SetIntensity(4);
			DynamicGradient.ChangeIntensity(-1);
			Assert.Equal(4f, gradient.intensity);
		}

		/// <summary>A sky gradient on a dynamic background, started.</summary>
		private static DynamicGradient Sky(RulesWorld world)
		{
			RenderSettings.skybox = new Material((Shader)null);
			DynamicGradient.Instance = null;
			var gradient = world.Add<DynamicGradient>("Gradient");
			Theme.instance = world.Sleeping<Theme>();
			Theme.instance.currentBackground = ScriptableObject.CreateInstance<BackgroundProfile>();
			Theme.instance.currentBackground.dynamicGradient = true;
			world.Frames(0.02f);
			return gradient;
		}

		[Fact]
		public void ASecondSkyTransitionReplacesTheFirstAndStopStopsIt()
		{
			using var world = new RulesWorld();
			var gradient = Sky(world);
			DynamicGradient.TransitionBackground(0.1f);
			DynamicGradient.TransitionBackground(0.1f);
			DynamicGradient.StopTransition();
			float hue = gradient.HueTop;
			world.Frames(1);
			Assert.Equal(hue, gradient.HueTop);
		}

		[Fact]
		public void AFlashCutShortByDisablingLetsTheNextOnePlay()
		{
			using var world = new RulesWorld();
			var gradient = Sky(world);
			var flash = world.Add<BackgroundFlash>("Lightning");
			flash.Play();
			world.Frames(0.5f);
			flash.enabled = false;
			flash.enabled = true;
			var before = gradient.topColor;
			flash.Play();
			world.Frames(0.05f);
			Assert.NotEqual(before, gradient.topColor);
		}

		[Fact]
		public void AGuidelineHiddenAndShownWithATransitionGrowsBackToItsWidth()
		{
			using var world = new RulesWorld();
			world.Add<InAnimator>("In Animator");
			var guideline = world.Add<Guideline>("Guideline");
			world.Frames(0.02f);
			guideline.transform.localScale = new Vector3(2, 1, 1);
			guideline.Show();
			guideline.Hide(0.2f);
			world.Frames(0.5f);
			guideline.Show(0.2f);
			world.Frames(0.5f);
			Assert.Equal(2f, guideline.transform.localScale.x, 3);
		}

		[Fact]
		public void AmbientColoringBeforeStartColoursTheRenderer()
		{
			using var world = new RulesWorld();
			DynamicGradient.Instance = null;
			var coloring = world.Sleeping<MinimalistColoring>();
			coloring.gameObject.AddComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null);
			coloring.ambientColoring = true;
			coloring.ApplyAmbientColoring();
			Assert.Equal(Color.white, coloring.GetColor());
		}

		[Fact]
		public void AnAnimatedObjectStopsItsAnimatorWhileLiftedAboveTheBanner()
		{
			using var world = new RulesWorld();
			var lifted = world.Sleeping<AboveBannerAd>();
			var animator = lifted.gameObject.AddComponent<Animator>();
			lifted.disableAnimations = true;
			lifted.ApplyOffset(100);
			Assert.False(animator.enabled);
			lifted.ApplyOffset(0);
			Assert.True(animator.enabled);
		}

		/// <summary>A Music playing the current piece's track (0.8 volume), started without a fade.</summary>
		private static Music PieceMusic(RulesWorld world, bool enableBeforeAuth)
		{
			Theme.instance = world.Sleeping<Theme>();
			Theme.instance.currentPiece = ScriptableObject.CreateInstance<PieceProfile>();
			Theme.instance.currentPiece.music = new Sound(AudioClip.Create("Track", 44100, 1, 44100, false), null, 0.8f, 1f);
			var music = world.Add<Music>("Music", m =>
			{
				m.source = m.gameObject.AddComponent<AudioSource>();
				m.enableBeforeAuth = enableBeforeAuth;
				m.transitionDuration = 0;
			});
			world.Frames(0.02f);
			return music;
		}

		[Fact]
		public void MusicHeldBackUntilSignInStartsWhenSignInCompletes()
		{
			using var world = new RulesWorld();
			world.Add<GameServicesManager>("Game Services");
			PieceMusic(world, enableBeforeAuth: false);
			EventManager.Trigger_OnSocialAuthCompleted(true);
			Assert.True(Music.IsPlaying);
		}

		[Fact]
		public void MusicVolumeComesBackFromAZeroFactor()
		{
			using var world = new RulesWorld();
			var music = PieceMusic(world, enableBeforeAuth: true);
			music.VolumeFactor = 0;
			music.VolumeFactor = 0.5f;
			Assert.Equal(0.4f, music.source.volume, 3);
		}

		[Theory]
		[InlineData(1125, 2436, true, 12.92f)]
		[InlineData(1080, 1920, true, 10f)]
		[InlineData(1440, 1920, true, 10f)]
		[InlineData(1125, 2436, false, 10f)]
		public void NarrowScreensWidenTheCamera(int width, int height, bool responsive, float size)
		{
			using var world = new RulesWorld(player: false);
			Screen.SetResolution(width, height, true);
			var camera = world.Add<ResponsiveCamera>("Camera", responsiveCamera =>
			{
				responsiveCamera.enableResponsiveMode = responsive;
				responsiveCamera.targetCam = responsiveCamera.GetComponent<Camera>();
				responsiveCamera.targetCam.orthographicSize = 10;
			});
			Assert.Equal(size, camera.targetCam.orthographicSize, 2);
		}

		[Theory]
		[InlineData(20, 1080, 1920, false, 990, 1760)]
		[InlineData(20, 810, 1440, false, 810, 1440)]
		[InlineData(60, 990, 1760, true, 900, 1600)]
		[InlineData(60, 990, 1760, false, 1080, 1920)]
		public void DynamicResolutionStepsDownByMissedFramesToItsFloor(int fps, int width, int height, bool hasOptimal, int newWidth, int newHeight)
		{
			using var world = new RulesWorld();
			Player.Instance.data.deviceResolution = new Dimension2DInt(1080, 1920);
			if (hasOptimal)
			{
				Player.Instance.data.optimalResolution = new Dimension2DInt(900, 1600);
			}
			CameraManager.Instance = world.Sleeping<CameraManager>();
			CameraManager.Instance.targetCam = world.Part<Camera>();
			ViewportManager.Instance = world.Sleeping<ViewportManager>();
			ViewportManager.Instance.fpsCounter = world.Add<FPSCounter>("FPS");
			var dynamic = world.Add<DynamicResolution>("Resolution");
			world.Frames(0.05f, fps);
			Screen.SetResolution(width, height, true);
			QualitySettings.shadows = ShadowQuality.All;
			world.Frames(1, fps);

			var resolution = dynamic.CalculateDynamicResolution();
			Assert.Equal((newWidth, newHeight), (resolution.width, resolution.height));
			Assert.Equal(width == 810 ? ShadowQuality.Disable : ShadowQuality.All, QualitySettings.shadows);
		}
	}
}

using System;
using DropnUp;
using Fennevo;
using Fennevo.Analysis;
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

			DynamicGradient.ChangeIntensity(0.5f);
			Assert.Equal(1.5f, gradient.intensity);
			Assert.Equal(1.5f, RenderSettings.skybox.GetFloat(Shader.PropertyToID("_Intensity")));
			DynamicGradient.SetIntensity(4);
			DynamicGradient.ChangeIntensity(-1);
			Assert.Equal(4f, gradient.intensity);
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

using System;
using System.Globalization;
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using DropnUp;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>Jobs 21, 22, 29 and 31: themes and sky, music and sound, device adaptation, debug tools.</summary>
	public class LookJobTests
	{
		/// <summary>Drops pieces until the lives run out, so the round ends with its level_end event.</summary>
		static readonly string[] PlayARound = new[] { "wait 4", "click Play", "wait 6" }
			.Concat(Enumerable.Range(0, 10).SelectMany(_ => new[] { "press Release", "wait 2.3" }))
			.Concat(new[] { "wait 3", "screen" }).ToArray();

		[Theory]
		[InlineData(9, "Morning")]
		[InlineData(16, "Day")]
		[InlineData(23, "Night")]
		public void TheBackgroundFollowsTheLocalHour(int hour, string background)
		{
			var output = HostRun.RunAtHour(hour, HostRun.ReturningPlayer(), PlayARound.Append("quit").ToArray());
			Assert.Contains($"hour={hour} ", output);
			Assert.Contains($"[Analytics] level_end success=1 theme=Standard ambient={background} ", output);
		}

		[Fact]
		public void MusicPlaysDucksInMenusAndTheSoundSettingsAreSaved()
		{
			var played = SoundLevels(HostRun.Run(HostRun.ReturningPlayer(), "wait 5", "screen", "click Play", "wait 0.3", "screen", "wait 4", "screen", "quit"));
			Assert.True(played[0] > 0, "the piece's music plays in the main menu");
			Assert.True(played[1] > played[0], "the Play button's click sounds over the music");
			Assert.True(played[2] > played[0], "the music is ducked in the menu, not in the game");

			var data = HostRun.ReturningPlayer();
			var turnedOff = HostRun.Run(data, "wait 5", "click Music", "click Sound", "wait 1", "screen", "quit");
			Assert.Equal(-160f, SoundLevels(turnedOff)[0]);
			var next = SoundLevels(HostRun.Run(data, "wait 5", "screen", "click Play", "wait 0.3", "screen", "quit"));
			Assert.Equal(new[] { -160f, -160f }, next);
		}

		[Fact]
		public void ANarrowSlowDeviceGetsResponsiveValuesAndLowerResolutions()
		{
			// A returning player whose device (saved at the first start) has a narrow screen.
			var data = HostRun.ReturningPlayer();
			HostRun.EditSave(data, player => player["deviceResolution"] = new JsonObject { ["width"] = 720, ["height"] = 1600 });
			var output = HostRun.RunWith(data, "--screen 720x1600 --fps 20",
				new[] { "wait 4", "screen" }.Concat(PlayARound.Skip(1).Take(2)).Append("wait 10").Append("screen")
				.Concat(PlayARound.Skip(3)).Append("quit").ToArray());
			var screens = output.Split("> screen").Skip(1).ToArray();
			Assert.Contains("Device Resolution: 720x1600", screens[0]);
			// The blur follows the canvas's scale, whose match leans to the width on the narrow screen.
			Assert.Contains("Debug Values(Clone): 0.948", screens[0]);
			// The first game's benchmark at 20 FPS (8 short of 28) takes 160 pixels off the height.
			Assert.Contains("Screen Resolution: 648x1440", screens[1]);
			Assert.Contains("[Analytics] level_end", output);
			// The end of a game at 20 FPS takes 160 more.
			Assert.Contains("Screen Resolution: 576x1280", screens[2]);

			var next = HostRun.RunWith(data, "--screen 720x1600", "wait 4", "screen", "quit");
			Assert.Contains("Screen Resolution: 648x1440", next);
		}

		[Fact]
		public void DebugToolsShowFramesResolutionSoundAndTheRoundTimer()
		{
			var output = HostRun.Run(HostRun.ReturningPlayer(), "wait 4", "click Play", "wait 6", "press Release", "wait 3", "screen",
				"press Options", "wait 5", "screen", "click Stars", "wait 1", "click Stars", "wait 1", "quit");
			Assert.DoesNotContain("Error", output);
			var screens = output.Split("> screen").Skip(1).ToArray();
			Assert.Contains("FPS: 60 FPS 60 AVG", screens[0]);
			Assert.Contains("Debug Values: 1080x1920", screens[0]);
			Assert.Contains("Development Message: ", screens[0]);
			Assert.Matches(@"Sound Level: [\d.]+ dB [\d.]+", screens[0]);
			Assert.Contains("Game Timer: 0:02", screens[0]);
			// The timer runs on game time, so it stands still while the game is paused.
			Assert.Contains("scenes: System, Game, In-Game Menu, Pause Menu", screens[1]);
			Assert.Contains("Game Timer: 0:02", screens[1]);
		}

		/// <summary>The current level of each "Sound Level" line, in order.</summary>
		static float[] SoundLevels(string output)
		{
			return Regex.Matches(output, @"Sound Level: (\S+) dB")
				.Select(m => float.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture)).ToArray();
		}
	}

	/// <summary>The rules that jobs 21 and 29 rest on: time of day, the sky gradient, responsive values.</summary>
	[Collection("Engine")]
	public class LookRules
	{
		[Fact]
		public void TheHourPicksMorningDayOrNight()
		{
			using var world = new RulesWorld();
			var theme = world.Add<Theme>("Theme", t =>
			{
				t.morningProfile = ScriptableObject.CreateInstance<BackgroundProfile>();
				t.dayProfile = ScriptableObject.CreateInstance<BackgroundProfile>();
				t.nightProfile = ScriptableObject.CreateInstance<BackgroundProfile>();
			});
			int now = DateTime.Now.Hour;
			// Each starting hour set around the present one: the last start reached wins.
			(int morning, int day, int night, BackgroundProfile expected)[] cases =
			{
				(now, 24, 24, theme.morningProfile),
				(0, now, 24, theme.dayProfile),
				(0, 0, now, theme.nightProfile),
				(now + 1, 24, 24, theme.nightProfile),
			};
			foreach (var (morning, day, night, expected) in cases)
			{
				(theme.morning, theme.day, theme.night) = (morning, day, night);
				Assert.Same(expected, theme.TimeOfDayBackground);
			}
		}

		[Fact]
		public void TheGradientShiftsHueWithWrapAndIntensityStopsAtFour()
		{
			using var world = new RulesWorld();
			RenderSettings.skybox = new Material(Shader.Find("Standard"));
			var gradient = world.Add<DynamicGradient>("Sky");
			world.Frames(0.05f);
			var profile = ScriptableObject.CreateInstance<BackgroundProfile>();
			profile.topColor = Color.HSVToRGB(0.5f, 0.5f, 0.8f);
			profile.bottomColor = Color.HSVToRGB(0.9f, 0.5f, 0.8f);
			DynamicGradient.Apply(profile);
			int changes = 0;
			gradient.onChange += () => changes++;

			DynamicGradient.Change(0.2f);
			Assert.Equal(0.7f, gradient.HueTop, 3);
			// Past 1 the hue wraps: 0.9 + 0.2 gives 0.1.
			Assert.Equal(0.1f, gradient.HueBottom, 3);
			Assert.Equal(1, changes);
			// The profile's blend span is 0 to 1, so half height is the midpoint of both colours.
			Assert.Equal(Color.Lerp(gradient.bottomColor, gradient.topColor, 0.5f), DynamicGradient.AmbientColor(0.5f));

			DynamicGradient.SetIntensity(2f);
			DynamicGradient.ChangeIntensity(2.5f);
			Assert.Equal(4.5f, gradient.intensity, 3);
			Assert.Equal(4.5f, RenderSettings.skybox.GetFloat(Shader.PropertyToID("_Intensity")), 3);
			DynamicGradient.SetIntensity(1f);
			Assert.Equal(4.5f, gradient.intensity, 3);
		}

		[Fact]
		public void ANarrowScreenRaisesTheCameraSizeAndLowersTheCanvasMatch()
		{
			using var world = new RulesWorld();
			try
			{
				Screen.SetResolution(1125, 2436, true);
				var camera = world.Add<Fennevo.Responsive.ResponsiveCamera>("Camera", c =>
				{
					c.targetCam = c.gameObject.AddComponent<Camera>();
					c.targetCam.orthographicSize = 10;
				});
				// (0.5625 - 1125 / 2436) * 29 = 2.92 more than the base 10.
				Assert.Equal(12.92f, camera.targetCam.orthographicSize, 2);
				Assert.Equal(1.292f, camera.ResponsiveFactor, 3);
				var canvas = world.Add<Fennevo.Responsive.ResponsiveCanvas>("Canvas", c =>
				{
					c.targetCanvas = c.gameObject.AddComponent<UnityEngine.UI.CanvasScaler>();
					c.targetCanvas.matchWidthOrHeight = 1;
					c.responsiveModeAdjustFactor = -5;
				});
				Assert.Equal(0.5f, canvas.targetCanvas.matchWidthOrHeight, 2);

				Screen.SetResolution(1080, 1920, true);
				var wide = world.Add<Fennevo.Responsive.ResponsiveCamera>("Reference Camera", c =>
				{
					c.targetCam = c.gameObject.AddComponent<Camera>();
					c.targetCam.orthographicSize = 10;
				});
				Assert.Equal(10f, wide.targetCam.orthographicSize);
			}
			finally
			{
				Screen.SetResolution(1080, 1920, true);
			}
		}
	}
}

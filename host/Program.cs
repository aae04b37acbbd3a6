// The start: does Unity's part for the game's scripts. Builds the scenes in code, runs the player
// loop at a fixed frame rate of game time and reads the commands of the README from standard input.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Host
{
	public static class Program
	{
		static int fps = 60;

		public static int Main(string[] args)
		{
			string data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".dropnup");
			int seed = 0;
			int width = 1080, height = 1920;
			for (int i = 0; i + 1 < args.Length; i += 2)
			{
				switch (args[i])
				{
					case "--data": data = args[i + 1]; break;
					case "--seed": seed = int.Parse(args[i + 1]); break;
					case "--fps": fps = int.Parse(args[i + 1]); break;
					case "--screen":
						var size = args[i + 1].Split('x');
						width = int.Parse(size[0]);
						height = int.Parse(size[1]);
						break;
					default:
						Console.Error.WriteLine("usage: host [--data DIR] [--seed N] [--screen WxH] [--fps N]");
						return 2;
				}
			}
			CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
			CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
			Console.Out.Flush();

			PlayerLoop.SetDataPath(data);
			Screen.SetResolution(width, height, true);
			UnityEngine.Random.InitState(seed);
			Scenes.Register();
			SceneManager.LoadScene("Loading");

			string line;
			while (!PlayerLoop.QuitRequested && (line = Console.In.ReadLine()) != null)
			{
				line = line.Trim();
				if (line.Length == 0 || line.StartsWith("#"))
				{
					continue;
				}
				Console.WriteLine("> " + line);
				try
				{
					Run(line);
				}
				catch (Exception e)
				{
					Console.WriteLine("Error: " + e);
				}
			}
			PlayerLoop.Quit();
			return 0;
		}

		static void Run(string line)
		{
			int space = line.IndexOf(' ');
			string command = space < 0 ? line : line.Substring(0, space);
			string rest = space < 0 ? "" : line.Substring(space + 1).Trim();
			string[] words = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			switch (command)
			{
				case "wait": Wait(float.Parse(rest)); break;
				case "click": Click(rest); break;
				case "press": PlayerLoop.PressButton(rest); Frame(); break;
				case "key": PlayerLoop.PressKey(Enum.Parse<KeyCode>(rest)); Frame(); break;
				case "tap": Tap(float.Parse(words[0]), float.Parse(words[1])); break;
				case "drag": Drag(float.Parse(words[0]), float.Parse(words[1]), float.Parse(words[2]), float.Parse(words[3]), float.Parse(words[4])); break;
				case "pause": PlayerLoop.SetPaused(true); Frame(); break;
				case "resume": PlayerLoop.SetPaused(false); Frame(); break;
				case "notify": Notify(words); break;
				case "attribution": Attribution(rest); break;
				case "screen": PrintScreen(); break;
				case "quit": PlayerLoop.Quit(); break;
				default: Console.WriteLine("Error: unknown command " + command); break;
			}
		}

		static void Frame() => PlayerLoop.Frame(1f / fps);

		static void Wait(float seconds) => PlayerLoop.Run(seconds, fps);

		/// <summary>The active objects of the loaded scenes, depth first.</summary>
		static IEnumerable<GameObject> ActiveObjects()
		{
			for (int i = 0; i < SceneManager.sceneCount; i++)
			{
				foreach (var root in SceneManager.GetSceneAt(i).GetRootGameObjects())
				{
					foreach (var t in root.GetComponentsInChildren<Transform>())
					{
						yield return t.gameObject;
					}
				}
			}
		}

		static void Click(string name)
		{
			var target = ActiveObjects().LastOrDefault(o => o.name == name);
			if (target == null && VoxelBusters.NativePlugins.UI.StandIn_Answer(name))
			{
				Frame();
				return;
			}
			if (target == null)
			{
				Console.WriteLine("Error: no active object named " + name);
				return;
			}
			var button = target.GetComponent<Button>();
			var toggle = target.GetComponent<Toggle>();
			if (button != null)
			{
				if (button.enabled && button.interactable)
				{
					button.onClick.Invoke();
				}
			}
			else if (toggle != null)
			{
				if (toggle.enabled && toggle.interactable)
				{
					toggle.isOn = !toggle.isOn;
				}
			}
			else
			{
				target.SendMessage("OnMouseDown", null, SendMessageOptions.DontRequireReceiver);
				Frame();
				if (target != null)
				{
					target.SendMessage("OnMouseUp", null, SendMessageOptions.DontRequireReceiver);
				}
			}
			Frame();
		}

		/// <summary>The collider under a screen point, through the cameras from the front, as Unity finds OnMouseDown's target.</summary>
		static GameObject Pick(Vector2 point)
		{
			var cameras = new Camera[Camera.allCamerasCount];
			Camera.GetAllCameras(cameras);
			foreach (var camera in cameras.Reverse())
			{
				if (Physics.Raycast(camera.ScreenPointToRay(point), out RaycastHit hit)
					&& (camera.cullingMask & (1 << hit.transform.gameObject.layer)) != 0)
				{
					return hit.transform.gameObject;
				}
			}
			return null;
		}

		static void Tap(float x, float y)
		{
			var point = new Vector2(x, y);
			var target = Pick(point);
			PlayerLoop.SetTouch(point, TouchPhase.Began);
			target?.SendMessage("OnMouseDown", null, SendMessageOptions.DontRequireReceiver);
			Frame();
			PlayerLoop.SetTouch(point, TouchPhase.Ended);
			if (target != null)
			{
				target.SendMessage("OnMouseUp", null, SendMessageOptions.DontRequireReceiver);
			}
			Frame();
		}

		static void Drag(float x0, float y0, float x1, float y1, float seconds)
		{
			var from = new Vector2(x0, y0);
			var target = Pick(from);
			PlayerLoop.SetTouch(from, TouchPhase.Began);
			target?.SendMessage("OnMouseDown", null, SendMessageOptions.DontRequireReceiver);
			Frame();
			int frames = Math.Max(1, (int)Math.Round(seconds * fps));
			for (int i = 1; i <= frames; i++)
			{
				PlayerLoop.SetTouch(Vector3.Lerp(from, new Vector2(x1, y1), (float)i / frames), TouchPhase.Moved);
				Frame();
			}
			PlayerLoop.SetTouch(new Vector2(x1, y1), TouchPhase.Ended);
			if (target != null)
			{
				target.SendMessage("OnMouseUp", null, SendMessageOptions.DontRequireReceiver);
			}
			Frame();
		}

		/// <summary>The app is opened from a notification carrying KEY=VALUE data (Firebase Messaging's part); a word without '=' continues the value before it.</summary>
		static void Notify(string[] pairs)
		{
			var data = new Dictionary<string, string>();
			string key = null;
			foreach (var pair in pairs)
			{
				int equals = pair.IndexOf('=');
				if (equals > 0)
				{
					key = pair.Substring(0, equals);
					data[key] = pair.Substring(equals + 1);
				}
				else if (key != null)
				{
					data[key] += " " + pair;
				}
			}
			Firebase.Messaging.FirebaseMessaging.StandIn_Open(data);
			Frame();
		}

		/// <summary>The attribution SDK's native side sends its data to the analytics object by name.</summary>
		static void Attribution(string json)
		{
			var analytics = UnityEngine.Object.FindObjectOfType<DropnUp.DropnUpAnalytics>();
			if (analytics == null)
			{
				Console.WriteLine("Error: no object holds DropnUpAnalytics");
				return;
			}
			analytics.gameObject.SendMessage("SyncAttribution", json);
			Frame();
		}

		static void PrintScreen()
		{
			var scenes = new List<string>();
			for (int i = 0; i < SceneManager.sceneCount; i++)
			{
				scenes.Add(SceneManager.GetSceneAt(i).name);
			}
			Console.WriteLine("scenes: " + string.Join(", ", scenes));
			foreach (var o in ActiveObjects())
			{
				var text = o.GetComponent<Text>();
				if (text != null && text.enabled)
				{
					Console.WriteLine(o.name + ": " + (text.text ?? "").Replace("\n", " "));
				}
			}
		}
	}
}

using System;
using System.Collections.Generic;
using System.IO;
using DropnUp;
using Firebase.RemoteConfig;
using UnityEngine;

namespace Tests
{
	/// <summary>
	/// A small in-process setting for the rule tests: a fresh data folder, an EventManager, a Player,
	/// and the objects a test adds, all destroyed again when the test ends.
	/// </summary>
	internal sealed class RulesWorld : IDisposable
	{
		private readonly List<GameObject> made = new List<GameObject>();

		public readonly string Data = Path.Combine(Path.GetTempPath(), "dropnup-rules-" + Guid.NewGuid().ToString("N"));

		public RulesWorld(bool player = true, IDictionary<string, object> config = null)
		{
			PlayerLoop.SetDataPath(Data);
			FirebaseRemoteConfig.SetDefaults(config ?? new Dictionary<string, object>());
			Time.timeScale = 1;
			Board.instance = null;
			Player.Instance = null;
			Theme.instance = null;
			Add<EventManager>("EventManager");
			if (player)
			{
				Add<Player>("Player");
			}
		}

		/// <summary>A new object named <paramref name="name"/> with the component, set up before it wakes.</summary>
		public T Add<T>(string name, Action<T> setup = null, Transform parent = null) where T : Component
		{
			var gameObject = new GameObject(name);
			gameObject.SetActive(false);
			if (parent != null)
			{
				gameObject.transform.SetParent(parent, false);
			}
			else
			{
				made.Add(gameObject);
			}
			T component = gameObject.AddComponent<T>();
			setup?.Invoke(component);
			gameObject.SetActive(true);
			return component;
		}

		/// <summary>A plain component on its own object, not woken by anything the test needs.</summary>
		public T Part<T>(string name = null) where T : Component
		{
			var gameObject = new GameObject(name ?? typeof(T).Name);
			made.Add(gameObject);
			return gameObject.GetComponent<T>() ?? gameObject.AddComponent<T>();
		}

		/// <summary>A component on an inactive object: it never wakes, so none of its messages run.</summary>
		public T Sleeping<T>(string name = null) where T : Component
		{
			var gameObject = new GameObject(name ?? typeof(T).Name);
			gameObject.SetActive(false);
			made.Add(gameObject);
			return gameObject.AddComponent<T>();
		}

		/// <summary>What the game and the stand-ins print while <paramref name="action"/> runs.</summary>
		public static string Printed(Action action)
		{
			var output = new StringWriter();
			var console = Console.Out;
			Console.SetOut(output);
			try
			{
				action();
			}
			finally
			{
				Console.SetOut(console);
			}
			return output.ToString();
		}

		public void Frames(float seconds, int fps = 60) => PlayerLoop.Run(seconds, fps);

		public void Dispose()
		{
			for (int i = made.Count - 1; i >= 0; i--)
			{
				if (made[i] != null)
				{
					UnityEngine.Object.DestroyImmediate(made[i]);
				}
			}
			Time.timeScale = 1;
			Screen.SetResolution(1080, 1920, true);
			try
			{
				Directory.Delete(Data, true);
			}
			catch (IOException)
			{
			}
		}
	}
}

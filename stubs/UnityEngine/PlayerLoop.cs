// Stand-in for Unity's player loop (stub-only, no Unity API: the host drives it): runs frames of game time, delivers the host's input, pauses and quits.
using System;
using System.IO;

namespace UnityEngine
{
	public static class PlayerLoop
	{
		internal static bool s_QuitAsked;

		/// <summary>True once the game has quit (Application.Quit or Quit): no more frames run.</summary>
		public static bool QuitRequested { get; private set; }

		/// <summary>
		/// One frame of <paramref name="dt"/> unscaled seconds: input, Start of newly enabled behaviours, the fixed steps
		/// (FixedUpdate, MEC FixedUpdate, physics), Update, coroutines, MEC Update, LateUpdate, MEC LateUpdate,
		/// WaitForEndOfFrame, destroys, and the scene loads and unloads asked before this frame.
		/// </summary>
		public static void Frame(float dt)
		{
			if (QuitRequested)
			{
				return;
			}
			CoreTime.BeginFrame(dt);
			CoreInput.BeginFrame();
			CoreLifetime.RunPendingStarts();

			while (CoreTime.NextFixedStep())
			{
				CoreTime.InFixedStep = true;
				try
				{
					CallOnAll(table => table.FixedUpdate);
					MEC.Timing.Internal_RunSegment(MEC.Segment.FixedUpdate);
					Physics.Internal_Step(Time.fixedDeltaTime);
				}
				finally
				{
					CoreTime.InFixedStep = false;
				}
			}

			CoreLifetime.RunPendingStarts();
			CallOnAll(table => table.Update);
			CoreCoroutines.Run(false);
			MEC.Timing.Internal_RunSegment(MEC.Segment.Update);
			CallOnAll(table => table.LateUpdate);
			MEC.Timing.Internal_RunSegment(MEC.Segment.LateUpdate);
			CoreCoroutines.Run(true);
			CoreLifetime.RunPendingDestroys();
			CoreScenes.RunOperations(false);
			// What the loaded scenes' Awake destroyed goes at the end of this frame too.
			CoreLifetime.RunPendingDestroys();

			if (s_QuitAsked)
			{
				Quit();
			}
		}

		/// <summary>Runs frames at <paramref name="fps"/> frames a second for <paramref name="seconds"/> seconds of game time (or until the game quits).</summary>
		public static void Run(float seconds, int fps)
		{
			int frames = (int)Math.Round(seconds * fps);
			for (int i = 0; i < frames && !QuitRequested; i++)
			{
				Frame(1f / fps);
			}
		}

		// Calls the message on every behaviour that has started and is enabled on an active object.
		private static void CallOnAll(Func<MessageTable, System.Reflection.MethodInfo> message)
		{
			foreach (MonoBehaviour behaviour in CoreLifetime.Behaviours.ToArray())
			{
				if (behaviour.m_Started && behaviour.m_OnEnableCalled && !behaviour.m_Destroyed)
				{
					System.Reflection.MethodInfo method = message(CoreMessages.Table(behaviour));
					if (method != null)
					{
						CoreMessages.Call(behaviour, method, null);
					}
				}
			}
		}

		#region Host

		/// <summary>The folder that Application.persistentDataPath gives (created if missing).</summary>
		public static void SetDataPath(string path)
		{
			Directory.CreateDirectory(path);
			Application.s_PersistentDataPath = path;
		}

		/// <summary>Input.GetButtonDown(name) is true in the next frame.</summary>
		public static void PressButton(string name) => CoreInput.PressButton(name);

		/// <summary>Input.GetKeyDown(key) is true in the next frame.</summary>
		public static void PressKey(KeyCode key) => CoreInput.PressKey(key);

		/// <summary>In the next frame the first touch, and the mouse, are at <paramref name="position"/> (screen pixels) in that phase; Began presses the mouse button, Ended releases it.</summary>
		public static void SetTouch(Vector2 position, TouchPhase phase) => CoreInput.SetTouch(position, phase);

		/// <summary>Objects created while <paramref name="build"/> runs are assets (prefabs): in no scene, never woken, for Instantiate and Resources.</summary>
		public static T BuildAsset<T>(Func<T> build)
		{
			CoreScenes.s_AssetDepth++;
			try
			{
				return build();
			}
			finally
			{
				CoreScenes.s_AssetDepth--;
			}
		}

		/// <summary>The app goes to the background (true) or comes back: OnApplicationPause(paused), then OnApplicationFocus(!paused).</summary>
		public static void SetPaused(bool paused)
		{
			CoreMessages.SendToAll("OnApplicationPause", paused);
			CoreMessages.SendToAll("OnApplicationFocus", !paused);
		}

		/// <summary>Quits: OnApplicationQuit, then every object is destroyed (OnDisable, OnDestroy) and PlayerPrefs are saved.</summary>
		public static void Quit()
		{
			if (QuitRequested)
			{
				return;
			}
			QuitRequested = true;
			CoreMessages.SendToAll("OnApplicationQuit", null);
			CoreScenes.CloseAll();
			PlayerPrefs.Save();
		}

		#endregion
	}
}

// Stand-in for UnityEngine.SceneManagement: scenes that the host registers as builders in code, loaded and unloaded by the player loop on a later frame.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	/// <summary>A scene that is loading, loaded, or the DontDestroyOnLoad one.</summary>
	internal sealed class SceneData
	{
		private static int s_NextHandle = 1;

		public readonly string m_Name;
		public readonly int m_Handle = s_NextHandle++;
		public bool m_Loaded;
		// Unloading was asked: no longer isLoaded (Unity's loadingState Unloading), its objects stay until then.
		public bool m_Unloading;
		// Its objects wake: set while it is built and while it is loaded.
		public bool m_Live;

		public SceneData(string name)
		{
			m_Name = name;
		}
	}

	internal static class CoreScenes
	{
		private sealed class Operation
		{
			public AsyncOperation m_Async;
			public SceneData m_Scene;
			public bool m_Load;
			public LoadSceneMode m_Mode;
			public int m_Frame;
		}

		internal static readonly Dictionary<string, Action> Builders = new Dictionary<string, Action>();
		// Loading and loaded scenes, in the order that their loads were asked.
		internal static readonly List<SceneData> Scenes = new List<SceneData>();
		private static readonly List<Operation> s_Operations = new List<Operation>();
		private static SceneData s_DontDestroyOnLoad;
		private static SceneData s_Active;
		private static SceneData s_Building;
		// While the host builds assets (prefabs), new objects belong to no scene.
		internal static int s_AssetDepth;

		internal static SceneData Active => s_Active != null && s_Active.m_Loaded ? s_Active : null;

		/// <summary>Where a new GameObject goes: no scene while assets are built, the scene being built, else the active scene.</summary>
		internal static SceneData TargetForNewObjects()
		{
			if (s_AssetDepth > 0)
			{
				return null;
			}
			if (s_Building != null)
			{
				return s_Building;
			}
			if (Active == null)
			{
				// Unity always has a scene; before the host loads one, objects go to an untitled one.
				var untitled = new SceneData("") { m_Loaded = true, m_Live = true };
				Scenes.Add(untitled);
				s_Active = untitled;
			}
			return s_Active;
		}

		internal static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.m_GameObject;
			if (go == null)
			{
				return;
			}
			if (!ReferenceEquals(go.m_Transform.m_Parent, null))
			{
				Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
				return;
			}
			s_DontDestroyOnLoad ??= new SceneData("DontDestroyOnLoad") { m_Loaded = true, m_Live = true };
			go.m_Scene = s_DontDestroyOnLoad;
		}

		internal static AsyncOperation Load(string name, LoadSceneMode mode)
		{
			if (!Builders.ContainsKey(name))
			{
				Debug.LogError($"Scene '{name}' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
				return null;
			}
			var scene = new SceneData(name);
			Scenes.Add(scene);
			var operation = new Operation { m_Async = new AsyncOperation(), m_Scene = scene, m_Load = true, m_Mode = mode, m_Frame = CoreTime.FrameCount };
			s_Operations.Add(operation);
			return operation.m_Async;
		}

		internal static AsyncOperation Unload(SceneData scene)
		{
			if (scene == null || !scene.m_Loaded)
			{
				Debug.LogError("Scene to unload is invalid");
				return null;
			}
			scene.m_Unloading = true;
			var operation = new Operation { m_Async = new AsyncOperation(), m_Scene = scene, m_Load = false, m_Frame = CoreTime.FrameCount };
			s_Operations.Add(operation);
			return operation.m_Async;
		}

		/// <summary>The scene step of the loop: finishes the loads and unloads asked before this frame, in order, and raises completed.</summary>
		internal static void RunOperations(bool includeThisFrame)
		{
			while (s_Operations.Count > 0 && (s_Operations[0].m_Frame < CoreTime.FrameCount || includeThisFrame))
			{
				Operation operation = s_Operations[0];
				s_Operations.RemoveAt(0);
				if (operation.m_Load)
				{
					Build(operation.m_Scene, operation.m_Mode);
				}
				else
				{
					Close(operation.m_Scene);
				}
				operation.m_Async.Internal_Complete();
			}
		}

		private static void Build(SceneData scene, LoadSceneMode mode)
		{
			if (mode == LoadSceneMode.Single)
			{
				foreach (SceneData other in Scenes.ToArray())
				{
					if (other != scene && other.m_Loaded)
					{
						Close(other);
					}
				}
			}
			SceneData previous = s_Building;
			s_Building = scene;
			scene.m_Live = true;
			try
			{
				Builders[scene.m_Name]();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
			finally
			{
				s_Building = previous;
			}
			scene.m_Loaded = true;
			if (mode == LoadSceneMode.Single || Active == null)
			{
				s_Active = scene;
			}
			if (mode == LoadSceneMode.Single)
			{
				CoreTime.LevelLoadTime = CoreTime.Time;
			}
		}

		private static void Close(SceneData scene)
		{
			if (!scene.m_Loaded)
			{
				return;
			}
			foreach (GameObject root in RootsOf(scene))
			{
				CoreLifetime.DestroyNow(root);
			}
			scene.m_Loaded = false;
			scene.m_Live = false;
			Scenes.Remove(scene);
			if (s_Active == scene)
			{
				s_Active = Scenes.Find(s => s.m_Loaded);
			}
		}

		/// <summary>Destroys every object of every scene (quitting).</summary>
		internal static void CloseAll()
		{
			foreach (SceneData scene in Scenes.ToArray())
			{
				Close(scene);
			}
			if (s_DontDestroyOnLoad != null)
			{
				foreach (GameObject root in RootsOf(s_DontDestroyOnLoad))
				{
					CoreLifetime.DestroyNow(root);
				}
			}
		}

		internal static GameObject[] RootsOf(SceneData scene)
		{
			var roots = new List<GameObject>();
			foreach (GameObject go in CoreLifetime.GameObjects)
			{
				if (ReferenceEquals(go.m_Transform.m_Parent, null) && go.m_Scene == scene)
				{
					roots.Add(go);
				}
			}
			return roots.ToArray();
		}

		internal static void SetActive(SceneData scene) => s_Active = scene;
	}
}

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode
	{
		Single = 0,
		Additive = 1
	}

	public struct Scene : IEquatable<Scene>
	{
		internal readonly SceneData m_Data;

		internal Scene(SceneData data)
		{
			m_Data = data;
		}

		public string name => m_Data?.m_Name;

		/// <summary>False while the scene is still loading.</summary>
		public bool isLoaded => m_Data != null && m_Data.m_Loaded && !m_Data.m_Unloading;

		public bool IsValid() => m_Data != null;

		public GameObject[] GetRootGameObjects() => m_Data != null ? CoreScenes.RootsOf(m_Data) : new GameObject[0];

		public bool Equals(Scene other) => ReferenceEquals(m_Data, other.m_Data);
		public override bool Equals(object other) => other is Scene scene && Equals(scene);
		public override int GetHashCode() => m_Data?.m_Handle ?? 0;
		public static bool operator ==(Scene a, Scene b) => a.Equals(b);
		public static bool operator !=(Scene a, Scene b) => !a.Equals(b);
	}

	public static class SceneManager
	{
		/// <summary>Host only: the scene <paramref name="name"/> is made by running <paramref name="builder"/>, which creates its objects.</summary>
		public static void Register(string name, Action builder)
		{
			CoreScenes.Builders[name] = builder;
		}

		/// <summary>The number of loaded scenes.</summary>
		public static int sceneCount => CoreScenes.Scenes.FindAll(s => s.m_Loaded).Count;

		public static Scene GetSceneAt(int index) => new Scene(CoreScenes.Scenes.FindAll(s => s.m_Loaded)[index]);

		/// <summary>Loads the scene at the end of this frame (Single unloads the others first).</summary>
		public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
		{
			CoreScenes.Load(sceneName, mode);
		}

		/// <summary>Loads the scene on a later frame; its objects wake as they are built, their Start runs on the next frame.</summary>
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => CoreScenes.Load(sceneName, mode);

		/// <summary>Destroys the scene's objects on a later frame.</summary>
		public static AsyncOperation UnloadSceneAsync(string sceneName) => CoreScenes.Unload(FindLoaded(sceneName));

		/// <summary>A loading or loaded scene of that name; an invalid scene if there is none.</summary>
		public static Scene GetSceneByName(string name)
		{
			SceneData unloading = null;
			foreach (SceneData scene in CoreScenes.Scenes)
			{
				if (scene.m_Name == name && !scene.m_Unloading)
				{
					return new Scene(scene);
				}
				if (scene.m_Name == name)
				{
					unloading ??= scene;
				}
			}
			return unloading != null ? new Scene(unloading) : default;
		}

		public static Scene GetActiveScene() => new Scene(CoreScenes.Active);

		/// <summary>New objects go to the active scene; only a loaded scene can be made active.</summary>
		public static bool SetActiveScene(Scene scene)
		{
			if (!scene.isLoaded)
			{
				Debug.LogError("SceneManager.SetActiveScene failed; scene is not loaded and therefore cannot be set active");
				return false;
			}
			CoreScenes.SetActive(scene.m_Data);
			return true;
		}

		private static SceneData FindLoaded(string name)
		{
			foreach (SceneData scene in CoreScenes.Scenes)
			{
				if (scene.m_Name == name && scene.m_Loaded)
				{
					return scene;
				}
			}
			return null;
		}
	}
}

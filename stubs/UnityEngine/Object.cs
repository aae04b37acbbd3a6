// Stand-in for UnityEngine's object model: Object, GameObject, Component, Behaviour, MonoBehaviour.
// Object lifetime, components and messages are kept as Unity keeps them, without an engine.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		internal bool m_Destroyed;
		private string m_Name;

		public string name
		{
			get => Internal_GetName();
			set => Internal_SetName(value);
		}

		// A component's name is its GameObject's.
		internal virtual string Internal_GetName() => m_Name;
		internal virtual void Internal_SetName(string value) => m_Name = value;

		public static implicit operator bool(Object o) => !ReferenceEquals(o, null) && !o.m_Destroyed;
		public static bool operator ==(Object a, Object b) => ReferenceEquals(a, null) || a.m_Destroyed ? (ReferenceEquals(b, null) || b.m_Destroyed) : ReferenceEquals(a, b);
		public static bool operator !=(Object a, Object b) => !(a == b);
		public override bool Equals(object other) => other is Object o ? this == o : other == null && m_Destroyed;
		public override int GetHashCode() => base.GetHashCode();
		public override string ToString() => name;

		/// <summary>Destroys the object at the end of the frame.</summary>
		public static void Destroy(Object obj) => CoreLifetime.Destroy(obj, 0f);

		/// <summary>Destroys the object after <paramref name="t"/> seconds of game time (at the end of that frame).</summary>
		public static void Destroy(Object obj, float t) => CoreLifetime.Destroy(obj, t);

		public static void DestroyImmediate(Object obj) => CoreLifetime.DestroyNow(obj);

		public static void DontDestroyOnLoad(Object target) => CoreScenes.DontDestroyOnLoad(target);

		public static T Instantiate<T>(T original) where T : Object => (T)CoreClone.Instantiate(original, null, false, default, default, false);

		public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)CoreClone.Instantiate(original, parent, true, default, default, false);

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)CoreClone.Instantiate(original, null, false, position, rotation, true);

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)CoreClone.Instantiate(original, parent, true, position, rotation, true);

		/// <summary>The first active object of the type in the loaded scenes, or null.</summary>
		public static T FindObjectOfType<T>() where T : Object
		{
			T[] found = FindObjectsOfType<T>();
			return found.Length > 0 ? found[0] : null;
		}

		/// <summary>Every active object of the type in the loaded scenes (components of inactive objects are left out).</summary>
		public static T[] FindObjectsOfType<T>() where T : Object
		{
			var found = new List<T>();
			foreach (GameObject go in CoreLifetime.GameObjects.ToArray())
			{
				if (!go.activeInHierarchy)
				{
					continue;
				}
				if (go is T asT)
				{
					found.Add(asT);
					continue;
				}
				foreach (Component component in go.m_Components)
				{
					if (component is T c)
					{
						found.Add(c);
					}
				}
			}
			return found.ToArray();
		}
	}

	public class Component : Object
	{
		internal GameObject m_GameObject;
		// Set while the component or its object is being destroyed: it counts as inactive.
		internal bool m_BeingDestroyed;
		// Whether Internal_OnActiveChanged last reported active.
		internal bool m_EngineActive;

		public GameObject gameObject => m_GameObject;
		public Transform transform => m_GameObject?.transform;

		public string tag
		{
			get => m_GameObject.tag;
			set => m_GameObject.tag = value;
		}

		internal override string Internal_GetName() => m_GameObject != null ? m_GameObject.name : base.Internal_GetName();
		internal override void Internal_SetName(string value)
		{
			if (m_GameObject != null)
			{
				m_GameObject.name = value;
			}
			else
			{
				base.Internal_SetName(value);
			}
		}

		public bool CompareTag(string tag) => m_GameObject.CompareTag(tag);

		public T GetComponent<T>() => m_GameObject.GetComponent<T>();
		public T[] GetComponents<T>() => m_GameObject.GetComponents<T>();
		public T GetComponentInChildren<T>() => m_GameObject.GetComponentInChildren<T>();
		public T[] GetComponentsInChildren<T>() => m_GameObject.GetComponentsInChildren<T>();

		// Hooks for the engine's own components (physics, rendering) in this assembly.
		internal virtual void Internal_OnAdded() { }
		internal virtual void Internal_OnActiveChanged(bool active) { }
		internal virtual void Internal_OnDestroyed() { }
		/// <summary>Called on the copy after Instantiate copied the fields of <paramref name="original"/>.</summary>
		internal virtual void Internal_OnCloned(Component original) { }
	}

	public class Behaviour : Component
	{
		internal bool m_Enabled = true;

		/// <summary>Turning it on or off while the object is active calls OnEnable or OnDisable.</summary>
		public bool enabled
		{
			get => m_Enabled;
			set
			{
				if (m_Enabled == value)
				{
					return;
				}
				m_Enabled = value;
				CoreLifetime.Refresh(this);
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool m_Awoken;
		internal bool m_OnEnableCalled;
		internal bool m_Started;
		internal bool m_StartQueued;

		/// <summary>Runs the routine up to its first yield now and then once a frame, after Update, as its yields ask.</summary>
		public Coroutine StartCoroutine(IEnumerator routine) => CoreCoroutines.Start(this, routine);

		public void StopCoroutine(Coroutine routine) => CoreCoroutines.Stop(routine);
	}

	public sealed class GameObject : Object
	{
		internal Transform m_Transform;
		internal readonly List<Component> m_Components = new List<Component>();
		internal bool m_ActiveSelf = true;
		// The scene of a root object; null for an asset (a prefab the host built with PlayerLoop.BuildAsset).
		internal SceneData m_Scene;
		private string m_Tag = "Untagged";

		public Transform transform => m_Transform;
		public GameObject gameObject => this;
		public int layer { get; set; }

		public string tag
		{
			get => m_Tag;
			set => m_Tag = value ?? "Untagged";
		}

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name) : this(name, Type.EmptyTypes)
		{
		}

		/// <summary>A new active root object in the active scene (or the scene being built), with the given components.</summary>
		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			m_Scene = CoreScenes.TargetForNewObjects();
			Type transformType = typeof(Transform);
			foreach (Type type in components)
			{
				if (typeof(Transform).IsAssignableFrom(type))
				{
					transformType = type;
				}
			}
			var transform = (Transform)Activator.CreateInstance(transformType, true);
			CoreLifetime.Register(this);
			CoreLifetime.Attach(this, transform);
			foreach (Type type in components)
			{
				if (!typeof(Transform).IsAssignableFrom(type))
				{
					AddComponent(type);
				}
			}
		}

		// For Instantiate: an empty asset-state object whose transform and components the copier adds.
		internal GameObject(string name, Transform transform)
		{
			this.name = name;
			CoreLifetime.Register(this);
			transform.m_GameObject = this;
			m_Transform = transform;
			m_Components.Add(transform);
		}

		public bool activeSelf => m_ActiveSelf;

		/// <summary>Active itself and all its parents, and in a loaded scene (an asset never is).</summary>
		public bool activeInHierarchy
		{
			get
			{
				if (m_Destroyed)
				{
					return false;
				}
				Transform t = m_Transform;
				while (true)
				{
					GameObject go = t.m_GameObject;
					if (!go.m_ActiveSelf || go.m_BeingDestroyed)
					{
						return false;
					}
					if (t.m_Parent == null)
					{
						return go.m_Scene != null && go.m_Scene.m_Live;
					}
					t = t.m_Parent;
				}
			}
		}

		// Being destroyed: counts as inactive.
		internal bool m_BeingDestroyed;

		// Active itself and all its parents, whatever its scene (for the includeInactive rules).
		internal bool ActiveFlags => m_ActiveSelf && (m_Transform.m_Parent == null || m_Transform.m_Parent.m_GameObject.ActiveFlags);

		internal SceneData SceneOfRoot
		{
			get
			{
				Transform t = m_Transform;
				while (t.m_Parent != null)
				{
					t = t.m_Parent;
				}
				return t.m_GameObject.m_Scene;
			}
		}

		public void SetActive(bool value)
		{
			if (m_ActiveSelf == value || m_Destroyed)
			{
				return;
			}
			m_ActiveSelf = value;
			CoreLifetime.RefreshTree(this);
		}

		public bool CompareTag(string tag) => m_Tag == tag;

		/// <summary>Every active object with the tag, in the loaded scenes.</summary>
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			var found = new List<GameObject>();
			foreach (GameObject go in CoreLifetime.GameObjects)
			{
				if (go.m_Tag == tag && go.activeInHierarchy)
				{
					found.Add(go);
				}
			}
			return found.ToArray();
		}

		/// <summary>The first active object with the name, in the loaded scenes.</summary>
		public static GameObject Find(string name)
		{
			foreach (GameObject go in CoreLifetime.GameObjects)
			{
				if (go.name == name && go.activeInHierarchy)
				{
					return go;
				}
			}
			return null;
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

		/// <summary>Adds the component (and first any that its [RequireComponent] asks for); Awake and OnEnable run now if the object is active.</summary>
		public Component AddComponent(Type componentType)
		{
			if (m_Destroyed)
			{
				Debug.LogError("AddComponent on a destroyed GameObject");
				return null;
			}
			if (typeof(Transform).IsAssignableFrom(componentType))
			{
				return CoreLifetime.ReplaceTransform(this, componentType);
			}
			foreach (RequireComponent require in componentType.GetCustomAttributes(typeof(RequireComponent), true))
			{
				foreach (Type required in new[] { require.m_Type0, require.m_Type1, require.m_Type2 })
				{
					if (required != null && !required.IsAbstract && GetComponent(required) == null)
					{
						AddComponent(required);
					}
				}
			}
			var component = (Component)Activator.CreateInstance(componentType, true);
			CoreLifetime.Attach(this, component);
			return component;
		}

		internal Component GetComponent(Type type)
		{
			foreach (Component component in m_Components)
			{
				if (type.IsInstanceOfType(component) && !component.m_Destroyed)
				{
					return component;
				}
			}
			return null;
		}

		public T GetComponent<T>()
		{
			foreach (Component component in m_Components)
			{
				if (component is T found && !component.m_Destroyed)
				{
					return found;
				}
			}
			return default;
		}

		public T[] GetComponents<T>()
		{
			var found = new List<T>();
			CollectComponents(found);
			return found.ToArray();
		}

		/// <summary>The first component of the type on this active object or its active children, depth first.</summary>
		public T GetComponentInChildren<T>()
		{
			var found = new List<T>();
			CollectInChildren(this, found, false, true);
			return found.Count > 0 ? found[0] : default;
		}

		public T[] GetComponentsInChildren<T>()
		{
			var found = new List<T>();
			CollectInChildren(this, found, false, false);
			return found.ToArray();
		}

		private void CollectComponents<T>(List<T> found)
		{
			foreach (Component component in m_Components)
			{
				if (component is T c && !component.m_Destroyed)
				{
					found.Add(c);
				}
			}
		}

		private static bool CollectInChildren<T>(GameObject go, List<T> found, bool includeInactive, bool firstOnly)
		{
			if (!includeInactive && !go.ActiveFlags)
			{
				return false;
			}
			go.CollectComponents(found);
			if (firstOnly && found.Count > 0)
			{
				return true;
			}
			foreach (Transform child in go.m_Transform.m_Children)
			{
				if (CollectInChildren(child.m_GameObject, found, includeInactive, firstOnly))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>Calls the method of that name on every MonoBehaviour of this object (the most derived declaration, public or not).</summary>
		public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);

		public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			if (!activeInHierarchy)
			{
				return;
			}
			bool received = CoreMessages.SendToObject(this, methodName, value, false);
			if (!received && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError($"SendMessage {methodName} has no receiver!");
			}
		}
	}

	public class UnityException : Exception
	{
		public UnityException(string message) : base(message)
		{
		}
	}

	public enum SendMessageOptions
	{
		RequireReceiver = 0,
		DontRequireReceiver = 1
	}
}

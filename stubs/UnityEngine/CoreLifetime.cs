// Stand-in for the engine's object bookkeeping: which objects exist, waking (Awake, OnEnable) and destroying them.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	internal static class CoreLifetime
	{
		// Every GameObject that is not destroyed, in the order of creation (assets included).
		internal static readonly List<GameObject> GameObjects = new List<GameObject>();
		// Every MonoBehaviour that has woken and is not destroyed, in the order of Awake.
		internal static readonly List<MonoBehaviour> Behaviours = new List<MonoBehaviour>();
		// Behaviours enabled since the last pass whose Start has not run.
		private static readonly List<MonoBehaviour> s_PendingStarts = new List<MonoBehaviour>();
		private static readonly List<Object> s_PendingDestroys = new List<Object>();
		private static readonly List<KeyValuePair<Object, double>> s_TimedDestroys = new List<KeyValuePair<Object, double>>();

		internal static void Register(GameObject go) => GameObjects.Add(go);

		// By reference: Object's Equals takes every destroyed object for null.
		internal static int IndexOfRef<T>(this List<T> list, T item) where T : class
		{
			for (int i = 0; i < list.Count; i++)
			{
				if (ReferenceEquals(list[i], item))
				{
					return i;
				}
			}
			return -1;
		}

		internal static void RemoveRef<T>(this List<T> list, T item) where T : class
		{
			int index = list.IndexOfRef(item);
			if (index >= 0)
			{
				list.RemoveAt(index);
			}
		}

		/// <summary>Attaches a new component to its object and wakes it if the object is active.</summary>
		internal static void Attach(GameObject go, Component component)
		{
			component.m_GameObject = go;
			if (component is Transform transform)
			{
				go.m_Transform = transform;
			}
			go.m_Components.Add(component);
			component.Internal_OnAdded();
			Refresh(component);
		}

		/// <summary>AddComponent of a Transform type (RectTransform): the new transform takes the old one's place, values and children.</summary>
		internal static Component ReplaceTransform(GameObject go, Type type)
		{
			Transform old = go.m_Transform;
			if (old.GetType() == type)
			{
				return old;
			}
			var transform = (Transform)Activator.CreateInstance(type, true);
			transform.m_GameObject = go;
			transform.m_LocalPosition = old.m_LocalPosition;
			transform.m_LocalRotation = old.m_LocalRotation;
			transform.m_LocalScale = old.m_LocalScale;
			transform.m_Parent = old.m_Parent;
			if (old.m_Parent != null)
			{
				List<Transform> siblings = old.m_Parent.m_Children;
				siblings[siblings.IndexOfRef(old)] = transform;
			}
			foreach (Transform child in old.m_Children)
			{
				child.m_Parent = transform;
				transform.m_Children.Add(child);
			}
			old.m_Children.Clear();
			old.m_Destroyed = true;
			go.m_Components[go.m_Components.IndexOfRef(old)] = transform;
			go.m_Transform = transform;
			transform.Internal_OnAdded();
			Refresh(transform);
			return transform;
		}

		#region Waking

		/// <summary>Brings the component's messages and hooks in line with whether it is now active: Awake, OnEnable, OnDisable, Internal_OnActiveChanged.</summary>
		internal static void Refresh(Component component)
		{
			if (component.m_Destroyed || component.m_GameObject == null)
			{
				return;
			}
			GameObject go = component.m_GameObject;
			bool objectActive = go.activeInHierarchy && !component.m_BeingDestroyed;
			if (component is MonoBehaviour behaviour)
			{
				if (objectActive && !behaviour.m_Awoken)
				{
					behaviour.m_Awoken = true;
					Behaviours.Add(behaviour);
					CoreMessages.Call(behaviour, CoreMessages.Table(behaviour).Awake, null);
					if (behaviour.m_Destroyed)
					{
						return;
					}
					objectActive = go.activeInHierarchy && !component.m_BeingDestroyed;
				}
				bool enabled = objectActive && behaviour.m_Enabled;
				if (enabled && !behaviour.m_OnEnableCalled)
				{
					behaviour.m_OnEnableCalled = true;
					if (!behaviour.m_Started && !behaviour.m_StartQueued)
					{
						behaviour.m_StartQueued = true;
						s_PendingStarts.Add(behaviour);
					}
					CoreMessages.Call(behaviour, CoreMessages.Table(behaviour).OnEnable, null);
				}
				else if (!enabled && behaviour.m_OnEnableCalled)
				{
					behaviour.m_OnEnableCalled = false;
					CoreMessages.Call(behaviour, CoreMessages.Table(behaviour).OnDisable, null);
				}
			}
			else
			{
				bool active = objectActive && (!(component is Behaviour b) || b.m_Enabled);
				if (active != component.m_EngineActive)
				{
					component.m_EngineActive = active;
					component.Internal_OnActiveChanged(active);
				}
			}
		}

		/// <summary>Refreshes every component of the object and of its children, parents first; coroutines of objects that went inactive stop.</summary>
		internal static void RefreshTree(GameObject go)
		{
			if (go.m_Destroyed)
			{
				return;
			}
			foreach (Component component in go.m_Components.ToArray())
			{
				Refresh(component);
			}
			if (!go.activeInHierarchy)
			{
				CoreCoroutines.StopAllOn(go);
			}
			foreach (Transform child in go.m_Transform.m_Children.ToArray())
			{
				RefreshTree(child.m_GameObject);
			}
		}

		/// <summary>Runs Start on the behaviours that were enabled since the last pass (and are still enabled).</summary>
		internal static void RunPendingStarts()
		{
			if (s_PendingStarts.Count == 0)
			{
				return;
			}
			MonoBehaviour[] pending = s_PendingStarts.ToArray();
			s_PendingStarts.Clear();
			foreach (MonoBehaviour behaviour in pending)
			{
				behaviour.m_StartQueued = false;
				if (behaviour.m_Destroyed || behaviour.m_Started || !behaviour.m_OnEnableCalled)
				{
					continue;
				}
				behaviour.m_Started = true;
				object result = CoreMessages.Call(behaviour, CoreMessages.Table(behaviour).Start, null);
				if (result is System.Collections.IEnumerator routine)
				{
					behaviour.StartCoroutine(routine);
				}
			}
		}

		#endregion

		#region Destroying

		internal static void Destroy(Object obj, float t)
		{
			if (ReferenceEquals(obj, null) || obj.m_Destroyed)
			{
				return;
			}
			if (t > 0f)
			{
				s_TimedDestroys.Add(new KeyValuePair<Object, double>(obj, CoreTime.Time + t));
			}
			else if (s_PendingDestroys.IndexOfRef(obj) < 0)
			{
				s_PendingDestroys.Add(obj);
			}
		}

		/// <summary>The end-of-frame step: destroys what Destroy asked for this frame and what is due.</summary>
		internal static void RunPendingDestroys()
		{
			for (int i = s_TimedDestroys.Count - 1; i >= 0; i--)
			{
				if (s_TimedDestroys[i].Value <= CoreTime.Time)
				{
					Object obj = s_TimedDestroys[i].Key;
					s_TimedDestroys.RemoveAt(i);
					DestroyNow(obj);
				}
			}
			while (s_PendingDestroys.Count > 0)
			{
				Object obj = s_PendingDestroys[0];
				s_PendingDestroys.RemoveAt(0);
				DestroyNow(obj);
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (ReferenceEquals(obj, null) || obj.m_Destroyed)
			{
				return;
			}
			switch (obj)
			{
				case GameObject go:
					DestroyGameObject(go);
					break;
				case Transform _:
					Debug.LogError("Destroying the Transform component is not permitted. Destroy the GameObject instead.");
					break;
				case Component component:
					DestroyComponent(component);
					break;
				case ScriptableObject asset:
					CoreMessages.Call(asset, CoreMessages.Table(asset).OnDisable, null);
					CoreMessages.Call(asset, CoreMessages.Table(asset).OnDestroy, null);
					asset.m_Destroyed = true;
					break;
				default:
					obj.m_Destroyed = true;
					break;
			}
		}

		private static void DestroyComponent(Component component)
		{
			if (component.m_BeingDestroyed)
			{
				return;
			}
			component.m_BeingDestroyed = true;
			Refresh(component);
			if (component is MonoBehaviour behaviour)
			{
				CoreCoroutines.StopAllOf(behaviour);
				if (behaviour.m_Awoken)
				{
					CoreMessages.Call(behaviour, CoreMessages.Table(behaviour).OnDestroy, null);
				}
				Behaviours.RemoveRef(behaviour);
			}
			component.Internal_OnDestroyed();
			component.m_GameObject.m_Components.RemoveRef(component);
			component.m_Destroyed = true;
		}

		private static void DestroyGameObject(GameObject go)
		{
			if (go.m_BeingDestroyed)
			{
				return;
			}
			var tree = new List<GameObject>();
			Collect(go, tree);
			foreach (GameObject member in tree)
			{
				member.m_BeingDestroyed = true;
			}
			// First everything goes inactive (OnDisable), then OnDestroy.
			foreach (GameObject member in tree)
			{
				CoreCoroutines.StopAllOn(member);
				foreach (Component component in member.m_Components.ToArray())
				{
					Refresh(component);
				}
			}
			foreach (GameObject member in tree)
			{
				foreach (Component component in member.m_Components.ToArray())
				{
					if (component is MonoBehaviour behaviour)
					{
						if (behaviour.m_Awoken)
						{
							CoreMessages.Call(behaviour, CoreMessages.Table(behaviour).OnDestroy, null);
						}
						Behaviours.RemoveRef(behaviour);
					}
					component.m_BeingDestroyed = true;
					component.Internal_OnDestroyed();
				}
			}
			Transform parent = go.m_Transform.m_Parent;
			if (!ReferenceEquals(parent, null))
			{
				parent.m_Children.RemoveRef(go.m_Transform);
			}
			foreach (GameObject member in tree)
			{
				foreach (Component component in member.m_Components)
				{
					component.m_Destroyed = true;
				}
				member.m_Destroyed = true;
				GameObjects.RemoveRef(member);
			}
		}

		private static void Collect(GameObject go, List<GameObject> tree)
		{
			tree.Add(go);
			foreach (Transform child in go.m_Transform.m_Children)
			{
				Collect(child.m_GameObject, tree);
			}
		}

		#endregion
	}
}

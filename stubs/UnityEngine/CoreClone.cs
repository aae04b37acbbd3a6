// Stand-in for Object.Instantiate: copies a GameObject hierarchy (or an asset) with its inspector values, re-pointing references inside it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class CoreClone
	{
		internal static Object Instantiate(Object original, Transform parent, bool hasParent, Vector3 position, Quaternion rotation, bool placed)
		{
			if (ReferenceEquals(original, null) || original.m_Destroyed)
			{
				throw new ArgumentException("The Object you want to instantiate is null.");
			}
			GameObject originalObject = original as GameObject ?? (original as Component)?.m_GameObject;
			if (originalObject == null)
			{
				return CloneAsset(original);
			}
			var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject root = CopyTree(originalObject, map);
			root.name = originalObject.name + "(Clone)";
			foreach (KeyValuePair<Object, Object> pair in map)
			{
				if (pair.Key is Component from && !(from is Transform))
				{
					var to = (Component)pair.Value;
					CoreSerialization.CopyFields(from, to, map, 0);
					if (from is Behaviour fromBehaviour)
					{
						((Behaviour)to).m_Enabled = fromBehaviour.m_Enabled;
					}
					to.Internal_OnCloned(from);
				}
				else if (pair.Key is Transform fromTransform)
				{
					((Transform)pair.Value).Internal_OnCloned(fromTransform);
				}
			}
			// The copy is placed first, then wakes where it is.
			if (hasParent && parent != null)
			{
				root.m_Transform.Internal_SetParentRaw(parent);
			}
			else
			{
				root.m_Scene = CoreScenes.TargetForNewObjects();
			}
			if (placed)
			{
				root.m_Transform.position = position;
				root.m_Transform.rotation = rotation;
			}
			CoreLifetime.RefreshTree(root);
			return map[original];
		}

		// New objects, transforms and components like the original's, not yet woken nor in a scene.
		private static GameObject CopyTree(GameObject original, Dictionary<Object, Object> map)
		{
			Transform from = original.m_Transform;
			var transform = (Transform)Activator.CreateInstance(from.GetType(), true);
			transform.m_LocalPosition = from.m_LocalPosition;
			transform.m_LocalRotation = from.m_LocalRotation;
			transform.m_LocalScale = from.m_LocalScale;
			var copy = new GameObject(original.name, transform)
			{
				m_ActiveSelf = original.m_ActiveSelf,
				layer = original.layer,
				tag = original.tag
			};
			map[original] = copy;
			map[from] = transform;
			foreach (Transform child in from.m_Children)
			{
				GameObject childCopy = CopyTree(child.m_GameObject, map);
				childCopy.m_Transform.m_Parent = transform;
				transform.m_Children.Add(childCopy.m_Transform);
			}
			transform.Internal_OnAdded();
			foreach (Component component in original.m_Components)
			{
				if (component is Transform || component.m_Destroyed)
				{
					continue;
				}
				var componentCopy = (Component)Activator.CreateInstance(component.GetType(), true);
				componentCopy.m_GameObject = copy;
				copy.m_Components.Add(componentCopy);
				componentCopy.Internal_OnAdded();
				map[component] = componentCopy;
			}
			return copy;
		}

		/// <summary>
		/// A copy of an asset (a material, a ScriptableObject): through the type's copy constructor if it has one, else with every
		/// field copied (lists, arrays and dictionaries as new ones).
		/// </summary>
		private static Object CloneAsset(Object original)
		{
			Type type = original.GetType();
			Object copy;
			ConstructorInfo copyConstructor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new[] { type }, null);
			if (copyConstructor != null)
			{
				copy = (Object)copyConstructor.Invoke(new object[] { original });
			}
			else
			{
				copy = (Object)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
				for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
				{
					foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						object value = field.GetValue(original);
						if (value is Array array)
						{
							value = array.Clone();
						}
						else if (value is ICollection && value.GetType().IsGenericType)
						{
							ConstructorInfo fromCollection = FindCollectionConstructor(value.GetType());
							value = fromCollection != null ? fromCollection.Invoke(new[] { value }) : value;
						}
						field.SetValue(copy, value);
					}
				}
			}
			copy.name = original.name + "(Clone)";
			if (copy is ScriptableObject asset)
			{
				ScriptableObject.Internal_Wake(asset);
			}
			return copy;
		}

		// List<T>(IEnumerable<T>) or Dictionary<K, V>(IDictionary<K, V>).
		private static ConstructorInfo FindCollectionConstructor(Type type)
		{
			foreach (ConstructorInfo constructor in type.GetConstructors())
			{
				ParameterInfo[] parameters = constructor.GetParameters();
				if (parameters.Length == 1 && parameters[0].ParameterType.IsAssignableFrom(type) && parameters[0].ParameterType.IsInterface)
				{
					return constructor;
				}
			}
			return null;
		}
	}
}

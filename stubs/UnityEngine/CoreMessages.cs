// Stand-in for the engine's messages: methods such as Awake, Update or OnCollisionEnter found by name on the most derived declaration and called.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>The message methods of one script type, found once.</summary>
	internal sealed class MessageTable
	{
		public MethodInfo Awake, OnEnable, Start, Update, FixedUpdate, LateUpdate, OnDisable, OnDestroy;
	}

	internal static class CoreMessages
	{
		private const BindingFlags DECLARED = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		private static readonly Dictionary<Type, MessageTable> s_Tables = new Dictionary<Type, MessageTable>();
		private static readonly Dictionary<(Type, string, bool), MethodInfo> s_Methods = new Dictionary<(Type, string, bool), MethodInfo>();

		internal static MessageTable Table(Object script)
		{
			Type type = script.GetType();
			if (!s_Tables.TryGetValue(type, out MessageTable table))
			{
				table = new MessageTable
				{
					Awake = Find(type, "Awake", false, true),
					OnEnable = Find(type, "OnEnable", false, true),
					Start = Find(type, "Start", false, true),
					Update = Find(type, "Update", false, true),
					FixedUpdate = Find(type, "FixedUpdate", false, true),
					LateUpdate = Find(type, "LateUpdate", false, true),
					OnDisable = Find(type, "OnDisable", false, true),
					OnDestroy = Find(type, "OnDestroy", false, true)
				};
				s_Tables[type] = table;
			}
			return table;
		}

		/// <summary>
		/// The method named <paramref name="name"/> declared nearest to <paramref name="type"/> (public or not), that takes no
		/// argument or one; with <paramref name="withArgument"/> one that takes an argument is preferred, else one that takes none.
		/// </summary>
		internal static MethodInfo Find(Type type, string name, bool withArgument, bool strict = false)
		{
			var key = (type, name, withArgument);
			if (strict)
			{
				return FindStrict(type, name);
			}
			if (s_Methods.TryGetValue(key, out MethodInfo found))
			{
				return found;
			}
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(Object); t = t.BaseType)
			{
				MethodInfo fallback = null;
				foreach (MethodInfo method in t.GetMethods(DECLARED))
				{
					if (method.Name != name || method.IsGenericMethodDefinition)
					{
						continue;
					}
					int count = method.GetParameters().Length;
					if (count == (withArgument ? 1 : 0))
					{
						found = method;
						break;
					}
					if (count <= 1)
					{
						fallback = method;
					}
				}
				found ??= fallback;
				if (found != null)
				{
					break;
				}
			}
			s_Methods[key] = found;
			return found;
		}

		// A lifecycle message: only a declaration without parameters counts.
		private static MethodInfo FindStrict(Type type, string name)
		{
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(Object); t = t.BaseType)
			{
				MethodInfo method = t.GetMethod(name, DECLARED, null, Type.EmptyTypes, null);
				if (method != null)
				{
					return method;
				}
			}
			return null;
		}

		/// <summary>Calls the message; an exception that it throws is logged, as Unity does, and the caller goes on.</summary>
		internal static object Call(Object target, MethodInfo method, object argument)
		{
			if (method == null)
			{
				return null;
			}
			object[] arguments;
			ParameterInfo[] parameters = method.GetParameters();
			if (parameters.Length == 0)
			{
				arguments = null;
			}
			else
			{
				Type parameterType = parameters[0].ParameterType;
				if (argument == null && parameterType.IsValueType)
				{
					argument = Activator.CreateInstance(parameterType);
				}
				arguments = new[] { argument };
			}
			try
			{
				return method.Invoke(target, arguments);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e, target);
				return null;
			}
		}

		/// <summary>Calls the message on every MonoBehaviour of the object (only the enabled ones if asked); whether any had it.</summary>
		internal static bool SendToObject(GameObject go, string name, object argument, bool onlyEnabled)
		{
			bool received = false;
			foreach (Component component in go.m_Components.ToArray())
			{
				if (component is MonoBehaviour behaviour && !behaviour.m_Destroyed && (!onlyEnabled || behaviour.m_OnEnableCalled))
				{
					MethodInfo method = Find(behaviour.GetType(), name, argument != null);
					if (method != null)
					{
						received = true;
						Call(behaviour, method, argument);
					}
				}
			}
			return received;
		}

		/// <summary>Calls the message on every woken behaviour whose object is active (application messages).</summary>
		internal static void SendToAll(string name, object argument)
		{
			foreach (MonoBehaviour behaviour in CoreLifetime.Behaviours.ToArray())
			{
				if (!behaviour.m_Destroyed && behaviour.m_GameObject.activeInHierarchy)
				{
					Call(behaviour, Find(behaviour.GetType(), name, argument != null), argument);
				}
			}
		}
	}

	/// <summary>Messages that the engine's own parts (physics) send to scripts.</summary>
	internal static class Internal_Messages
	{
		/// <summary>Calls the message by name on every enabled MonoBehaviour of the object, with the argument if the method takes one.</summary>
		public static void Send(GameObject go, string message, object arg)
		{
			if (go != null && go.activeInHierarchy)
			{
				CoreMessages.SendToObject(go, message, arg, true);
			}
		}
	}
}

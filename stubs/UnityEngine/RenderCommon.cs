// Stand-in for the engine's own copying of its components' state when an object is instantiated.
using System;
using System.Reflection;

namespace UnityEngine
{
	internal static class RenderCommon
	{
		/// <summary>
		/// Copies the fields that the stand-in engine types (render, audio, UI) declare, from the original
		/// to its copy; the core's Component, Behaviour, MonoBehaviour and Transform fields and the game's own are left
		/// to Instantiate.
		/// </summary>
		public static void CopyEngineFields(Component original, Component copy)
		{
			Assembly engine = typeof(RenderCommon).Assembly;
			for (Type type = copy.GetType(); type != null && type != typeof(MonoBehaviour) && type != typeof(Behaviour) && type != typeof(Component) && type != typeof(Transform); type = type.BaseType)
			{
				if (type.Assembly != engine || !type.IsInstanceOfType(original))
				{
					continue;
				}
				foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					field.SetValue(copy, field.GetValue(original));
				}
			}
		}
	}
}

// Stand-in for UnityEngine.Resources: assets by path, from a registry that the host fills.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Resources
	{
		private static readonly Dictionary<string, Object> s_Assets = new Dictionary<string, Object>();

		/// <summary>Host only: makes <paramref name="asset"/> loadable at <paramref name="path"/> (as under a Resources folder, without extension).</summary>
		public static void Register(string path, Object asset)
		{
			s_Assets[path] = asset;
		}

		/// <summary>The asset at the path if it is of the type, else null.</summary>
		public static Object Load(string path, Type systemTypeInstance)
		{
			return s_Assets.TryGetValue(path, out Object asset) && asset && systemTypeInstance.IsInstanceOfType(asset) ? asset : null;
		}

		public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
	}
}

// Stand-in for UnityEngine.ScriptableObject: data assets made in code (Awake and OnEnable run when one is made).
using System;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

		public static ScriptableObject CreateInstance(Type type)
		{
			var asset = (ScriptableObject)Activator.CreateInstance(type, true);
			asset.name = "";
			Internal_Wake(asset);
			return asset;
		}

		internal static void Internal_Wake(ScriptableObject asset)
		{
			CoreMessages.Call(asset, CoreMessages.Table(asset).Awake, null);
			CoreMessages.Call(asset, CoreMessages.Table(asset).OnEnable, null);
		}
	}
}

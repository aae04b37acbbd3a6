// The "Loading" and "System" scenes.
using UnityEngine;

namespace Host
{
	public static partial class Scenes
	{
		static void Loading()
		{
			var root = Make.Root("Loading");
			root.Add<DropnUp.Loading>();
			root.SetActive(true);
		}

		static void System()
		{
		}
	}
}

// Stand-in for UnityEngine.LayerMask: layer names by number, Unity's built-in layers and the ones that the game names.
namespace UnityEngine
{
	public struct LayerMask
	{
		private static readonly string[] s_Names = new string[32];

		static LayerMask()
		{
			s_Names[0] = "Default";
			s_Names[1] = "TransparentFX";
			s_Names[2] = "Ignore Raycast";
			s_Names[4] = "Water";
			s_Names[5] = "UI";
			s_Names[8] = "Splashscreen";
			s_Names[9] = "Sky Particles";
			s_Names[10] = "GameplayFX";
		}

		/// <summary>The layer's number, or -1 for a name that is no layer.</summary>
		public static int NameToLayer(string layerName)
		{
			for (int i = 0; i < s_Names.Length; i++)
			{
				if (s_Names[i] != null && s_Names[i] == layerName)
				{
					return i;
				}
			}
			return -1;
		}
	}
}

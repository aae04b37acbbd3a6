// The prefabs that the game's code instantiates.
namespace Host
{
	public static partial class Assets
	{
		static void RegisterPrefabs()
		{
		}
	}
}

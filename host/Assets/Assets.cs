// The game's assets, built in code and registered for Resources.Load and the scene builders.
namespace Host
{
	public static partial class Assets
	{
		public static void Register()
		{
			RegisterProfiles();
			RegisterPrefabs();
		}
	}
}

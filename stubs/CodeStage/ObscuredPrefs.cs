// Stand-in for Anti-Cheat Toolkit's storage namespace (CodeStage.AntiCheat.Storage): the game names it in using lines but calls none of ObscuredPrefs' methods.
namespace CodeStage.AntiCheat.Storage
{
	public static class ObscuredPrefs
	{
	}
}

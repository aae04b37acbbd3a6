// Piece and background profiles (ScriptableObjects under Resources "Pieces/" and "Backgrounds/").
namespace Host
{
	public static partial class Assets
	{
		static void RegisterProfiles()
		{
		}
	}
}

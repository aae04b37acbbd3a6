// The scenes that the game's code names, built in code as the host's stand-in for scene files.
using UnityEngine.SceneManagement;

namespace Host
{
	public static partial class Scenes
	{
		public static void Register()
		{
			Assets.Register();
			SceneManager.Register("Loading", Loading);
			SceneManager.Register("System", System);
			SceneManager.Register("Game", Game);
			SceneManager.Register("Main Menu", MainMenu);
			SceneManager.Register("Pre-Game Menu", PreGameMenu);
			SceneManager.Register("In-Game Menu", InGameMenu);
			SceneManager.Register("Pause Menu", PauseMenu);
			SceneManager.Register("Game Over Menu", GameOverMenu);
		}
	}
}

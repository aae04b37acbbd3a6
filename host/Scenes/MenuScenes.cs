// The "Main Menu", "Pause Menu" and "Game Over Menu" scenes.
using UnityEngine;

namespace Host
{
	public static partial class Scenes
	{
		static void MainMenu()
		{
		}

		static void PauseMenu()
		{
		}

		static void GameOverMenu()
		{
		}
	}
}

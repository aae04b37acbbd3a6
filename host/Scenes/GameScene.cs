// The "Game" scene and the menus that a round loads: "Pre-Game Menu" and "In-Game Menu".
using UnityEngine;

namespace Host
{
	public static partial class Scenes
	{
		static void Game()
		{
		}

		static void PreGameMenu()
		{
		}

		static void InGameMenu()
		{
		}
	}
}

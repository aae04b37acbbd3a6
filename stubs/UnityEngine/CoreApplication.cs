// Stand-in for UnityEngine.Application and Screen: the device the game runs on, as the host sets it (an Android phone unless said).
using System;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXPlayer = 1,
		IPhonePlayer = 8,
		Android = 11,
		WSAPlayerX86 = 18,
		WSAPlayerX64 = 19,
		WSAPlayerARM = 20,
		tvOS = 31
	}

	public enum SystemLanguage
	{
		English = 10
	}

	public static class Application
	{
		internal static string s_PersistentDataPath = "";

		public static RuntimePlatform platform => RuntimePlatform.Android;
		public static SystemLanguage systemLanguage => SystemLanguage.English;
		public static string identifier => "com.fennevo.dropnup";

		/// <summary>The folder for saves and PlayerPrefs; the host sets it with PlayerLoop.SetDataPath.</summary>
		public static string persistentDataPath => s_PersistentDataPath;

		public static void OpenURL(string url)
		{
			Console.Out.WriteLine("[Application] OpenURL " + url);
		}

		/// <summary>Asks the player loop to quit at the end of this frame (OnApplicationQuit, then every object is destroyed).</summary>
		public static void Quit()
		{
			Console.Out.WriteLine("[Application] Quit");
			PlayerLoop.s_QuitAsked = true;
		}
	}

	public static class Screen
	{
		/// <summary>Screen width in pixels (a portrait phone unless the host or SetResolution says otherwise).</summary>
		public static int width { get; private set; } = 1080;
		public static int height { get; private set; } = 1920;

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			Screen.width = width;
			Screen.height = height;
		}
	}
}

// Stand-in for UnityEngine.PlayerPrefs: values kept in PlayerPrefs.json in Application.persistentDataPath, written on every change.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		private static Dictionary<string, object> s_Values;
		private static string s_LoadedFrom;

		private static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

		// Reads the file of the current data folder the first time it is needed (and again if the folder changed).
		private static Dictionary<string, object> Values
		{
			get
			{
				if (s_Values == null || s_LoadedFrom != FilePath)
				{
					s_LoadedFrom = FilePath;
					s_Values = !string.IsNullOrEmpty(Application.persistentDataPath) && File.Exists(FilePath)
						? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath)) ?? new Dictionary<string, object>()
						: new Dictionary<string, object>();
				}
				return s_Values;
			}
		}

		public static bool HasKey(string key) => Values.ContainsKey(key);

		public static void SetInt(string key, int value)
		{
			Values[key] = value;
			Save();
		}

		public static void Save()
		{
			if (s_Values == null || string.IsNullOrEmpty(Application.persistentDataPath))
			{
				return;
			}
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllText(FilePath, JsonConvert.SerializeObject(s_Values, Formatting.Indented));
		}
	}
}

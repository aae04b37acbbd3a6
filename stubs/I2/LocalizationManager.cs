// Stand-in for I2 Localization's LocalizationManager (I2.Loc): English only, with the terms read from Localization/Terms.txt beside the game's assembly.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace I2.Loc
{
	public static class LocalizationManager
	{
		private const string TermsFile = "Localization/Terms.txt";
		private const string English = "English";
		private const string EnglishCode = "en";

		private static Dictionary<string, string> s_Terms;

		/// <summary>The code of the language in use; only a language that the data has ("en") can be set.</summary>
		public static string CurrentLanguageCode
		{
			get => s_CurrentLanguageCode;
			set
			{
				if (value == EnglishCode)
				{
					s_CurrentLanguageCode = value;
				}
			}
		}
		private static string s_CurrentLanguageCode = EnglishCode;

		/// <summary>The code of a language by its name ("English" gives "en"); empty for a language that the data lacks.</summary>
		public static string GetLanguageCode(string language)
		{
			return language == English ? EnglishCode : string.Empty;
		}

		/// <summary>The name of the language with that code, or null when the data lacks it.</summary>
		public static string GetLanguageFromCode(string code)
		{
			return code == EnglishCode ? English : null;
		}

		/// <summary>Whether the data has the language; with <paramref name="allowDiscartingRegion"/> "English (Canada)" counts as English.</summary>
		public static bool HasLanguage(string language, bool allowDiscartingRegion = true)
		{
			if (language == null)
			{
				return false;
			}
			if (allowDiscartingRegion)
			{
				int region = language.IndexOf('(');
				if (region >= 0)
				{
					language = language.Substring(0, region).Trim();
				}
			}
			return language == English;
		}

		/// <summary>The text of the term in the current language, or null when the data has no such term.</summary>
		public static string GetTranslation(string term)
		{
			if (term == null)
			{
				return null;
			}
			return Terms.TryGetValue(term, out string translation) ? translation : null;
		}

		private static Dictionary<string, string> Terms => s_Terms ??= Load();

		/// <summary>Reads "Term&lt;TAB&gt;Text" lines; "\n" in a text stands for a line break.</summary>
		private static Dictionary<string, string> Load()
		{
			Dictionary<string, string> terms = new Dictionary<string, string>();
			string path = FindTermsFile();
			if (path == null)
			{
				UnityEngine.Debug.LogWarning($"I2 Localization: {TermsFile} was not found; every term reads as missing.");
				return terms;
			}
			foreach (string line in File.ReadAllLines(path))
			{
				int tab = line.IndexOf('\t');
				if (tab <= 0)
				{
					continue;
				}
				terms[line.Substring(0, tab)] = line.Substring(tab + 1).Replace("\\n", "\n");
			}
			return terms;
		}

		/// <summary>Looks beside the running program, then beside the loaded game assembly.</summary>
		private static string FindTermsFile()
		{
			List<string> folders = new List<string> { AppContext.BaseDirectory };
			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				if (assembly.GetName().Name == "DropnUp" && !string.IsNullOrEmpty(assembly.Location))
				{
					folders.Add(Path.GetDirectoryName(assembly.Location));
				}
			}
			foreach (string folder in folders)
			{
				string path = Path.Combine(folder, TermsFile);
				if (File.Exists(path))
				{
					return path;
				}
			}
			return null;
		}
	}
}

// Stand-in for I2 Localization's LocalizationManager (I2.Loc): one language, English, whose terms
// (term -> text) come from Resources/I2Languages.json beside the build (src/Resources/I2Languages.json).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace I2.Loc
{
	public static class LocalizationManager
	{
		public delegate void OnLocalizeCallback();

		/// <summary>Raised when every text is (re)localized: at start (LocalizeAll) and when the language changes.</summary>
		public static event OnLocalizeCallback OnLocalizeEvent;

		static Dictionary<string, string> terms;

		public static string CurrentLanguageCode => "en";

		/// <summary>The term's text, or null when there is no such term.</summary>
		public static string GetTranslation(string Term)
		{
			if (terms == null)
			{
				string file = Path.Combine(AppContext.BaseDirectory, "Resources", "I2Languages.json");
				terms = File.Exists(file) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file)) : new Dictionary<string, string>();
			}
			return Term != null && terms.TryGetValue(Term, out string text) ? text : null;
		}

		/// <summary>What the engine's start-up of the localization does once the first scene is up.</summary>
		public static void LocalizeAll()
		{
			OnLocalizeEvent?.Invoke();
		}
	}
}

/*
 * Carries a translation request and flags marking auto-translated entries.
 */
using UnityEngine;

namespace I2.Loc
{
	public struct TranslationRequest
	{
		public string			Term;
		public string			Text;
		public string			LanguageCode;
		public string[]			TargetLanguagesCode;
		public string[]			Results;
	}

	public enum TranslationFlag : byte
	{
		AutoTranslated_Normal		= 1,
		AutoTranslated_Touch		= 2,
		/// <summary>
		/// 255 sets every bit, so it covers Normal (1) and Touch (2).
		/// </summary>
		AutoTranslated_All			= 255,
	}
}

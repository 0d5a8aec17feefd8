/*
 * Declares localization option enums: language data flags, term types, spreadsheet update modes,
 * and plural and input tags.
 */
using UnityEngine;

namespace I2.Loc
{
	public enum eLanguageDataFlags
	{
		/// <summary>
		/// Values 1, 2 and 4 each use one bit, so they can be combined bitwise.
		/// </summary>
		DISABLED		= 1,
		KEEP_LOADED		= 2,
		NOT_LOADED		= 4
	}

	public enum eTermType
	{
		Text ,
		Font ,
		Texture ,
		AudioClip ,
		GameObject ,
		Sprite ,
		Material ,
		TextMeshPFont,
		Object
	}

	public enum eSpreadsheetUpdateMode
	{
		None,
		Replace,
		Merge,
		AddNewTerms
	}

	public enum eTransTag_Plural
	{
		Any,
		Zero,
		One,
		Many
	}

	public enum eTransTag_Input
	{
		Any,
		PC,
		Touch
	}
}

/*
 * Declares a language-change callback, localized object kinds ending in INVALID, and a pair of
 * strings.
 */
using UnityEngine;

public delegate void ChangeLanguageEventHandler(LanguageManager thisLanguage);

public enum LocalizedObjectType
{
	STRING = 0,
	GAME_OBJECT = 1,
	AUDIO = 2,
	TEXTURE = 3,
	INVALID = 4
};

internal struct r_element
{
	public string r_type;
	public string r_arg;
}

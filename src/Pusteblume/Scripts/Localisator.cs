using UnityEngine;

public static class Localisator
{
	public static string Localize(string german, string french, string english)
	{
		// no Unity == here: a destroyed PusteblumePrefs compares equal to null but still knows the language
		PusteblumePrefs prefs = PusteblumePrefs.Instance;
		SystemLanguage language = ReferenceEquals(prefs, null) ? SystemLanguage.English : prefs.GetLanguage();
		switch (language)
		{
			case SystemLanguage.German:
				return german;
			case SystemLanguage.French:
				return french;
			default:
				return english;
		}
	}
}

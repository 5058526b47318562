using System.Globalization;
using UnityEngine;

/// <summary>
/// The device's language when the engine reports none, read from the system's locale.
/// </summary>
public static class AndroidLocaleDetection
{
	public static SystemLanguage GetAsUnitySystemLanguage()
	{
		switch (CultureInfo.CurrentUICulture.TwoLetterISOLanguageName)
		{
		case "en":
			return SystemLanguage.English;
		case "th":
			return SystemLanguage.Thai;
		case "es":
			return SystemLanguage.Spanish;
		case "id":
			return SystemLanguage.Indonesian;
		case "vi":
			return SystemLanguage.Vietnamese;
		default:
			return SystemLanguage.Unknown;
		}
	}
}

/*
 * Picks a UI font, a text size multiplier and a language string for the game locale stored in
 * ClientSetting, and serves them through getters. On the first Awake it detects a locale from the
 * system language if none has been stored. UpdateFonts then maps the locale name to a FontObject
 * entry. Setters let other code override each value separately.
 */
using System.Collections.Generic;
using UnityEngine;

public class FontManager : Singleton<FontManager>
{
    public enum locale
    {
        en_us,
        th_th,
        es_mx,
        id_id,
        vi_vi
    }
    /// <summary>
    /// Indexed by the locale enum's ordinal, so entries must stay in enum order, with en_us first
    /// and vi_vi fifth.
    /// </summary>
    [SerializeField]
    List<FontObject> fontObjects;
    private Font currentFont;
    private float currentSizeMultiplier;
    private string currentLanguage;
    void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
            DontDestroyOnLoad(gameObject);

            bool? isSet = Singleton<LocalDataService>.Instance.GetBoolFromFile("languageSet", "locale");
            // Auto-detection runs when the flag is false or was never stored: null makes the
            // second test true, false makes the first true, and only true skips it.
            if (!(isSet ?? true) ||
                isSet == null)
            {
                SetLanguageAuto();
            }
            UpdateFonts();
        }
    }

    void SetLanguageAuto()
    {
        string locale = "en_US";

        SystemLanguage systemLanguage = Application.systemLanguage;
        if (systemLanguage == SystemLanguage.Unknown)
        {
            systemLanguage = AndroidLocaleDetection.GetAsUnitySystemLanguage();
        }

        switch (systemLanguage)
        {
            case SystemLanguage.English:
                break;
            case SystemLanguage.Thai:
                locale = "th_TH";
                break;
            default:
                // Only Thai changes the default, and lowercasing below yields "th_th" or "en_us",
                // which match the enum names.
                locale = "en_US";
                break;
        }

        ClientSetting.Instance.SetGameLocale(locale.ToLower());
    }

    public void UpdateFonts()
    {
        // Enum.Parse is case-sensitive here, so a stored locale that is not exactly one of the
        // enum names throws ArgumentException.
        SetCurrentFont(fontObjects[(int)(locale)System.Enum.Parse(typeof(locale), ClientSetting.Instance.GetGameLocale())].font);
        SetCurrentSizeMultiplier(fontObjects[(int)(locale)System.Enum.Parse(typeof(locale), ClientSetting.Instance.GetGameLocale())].sizeMultiplier);
        SetCurrentLanguage(fontObjects[(int)(locale)System.Enum.Parse(typeof(locale), ClientSetting.Instance.GetGameLocale())].language);
    }

    public Font GetCurrentFont()
    {
        return currentFont;
    }

    public void SetCurrentFont(Font font)
    {
        currentFont = font;
    }

    public void SetCurrentSizeMultiplier(float sizeMultiplier)
    {
        currentSizeMultiplier = sizeMultiplier;
    }

    public float GetCurrentSizeMultiplier()
    {
        return currentSizeMultiplier;
    }

    public void SetCurrentLanguage(string language)
    {
        currentLanguage = language;
    }

    public string GetCurrentLanguage()
    {
        return currentLanguage;
    }
}

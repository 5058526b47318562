/*
 * Language choice button: a prefab-built ImageDialogButton that holds a locale string and a
 * checkmark. SelectLanguage turns the checkmark on, and nothing in this class turns it off again.
 */
using UnityEngine;
using UnityEngine.UI;

public class LanguageItem : ImageDialogButton 
{
    public Image checkmark;
    public string locale;

    public static new LanguageItem CreateObject(GameObject parent) 
    {
        prefabName = "DarkLanguageItem";
        return CreateButton<LanguageItem>(parent);
    }

    public static new LanguageItem CreateObject(string prefabName, GameObject parent) 
    {
        // The parameter hides the static field, so the field is reached through the base class
        // name.
        SimpleDialogButton.prefabName = prefabName;
        return CreateButton<LanguageItem>(parent);
    }

    public void SetLocale(string locale) 
    {
        this.locale = locale;
    }

    public void SelectLanguage() 
    {
        checkmark.enabled = true;
    }
}

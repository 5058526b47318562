/*
 * Builds a key-to-text table from the CMS word list for the current game locale and looks texts up
 * by key.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using LitJson;

public class GameWordService : CSharpSingleton<GameWordService>
{
    private Dictionary<string, string> words = new Dictionary<string, string>();
    private Dictionary<string, LanguageVO> languages = new Dictionary<string, LanguageVO>();

    public void Clear()
    {
        languages.Clear();
        words.Clear();
    }

    public void ProcessWord()
    {
        JsonData word_cms = CSharpSingleton<CMSinfoService>.Instance.cmsInfo.game_word;
        string gameLocale = ClientSetting.Instance.GetGameLocale();
        for (int i = 0; i < word_cms.Count; i++)
        {
            if (word_cms[i] == null || !word_cms[i].Keys.Contains("key") || !word_cms[i].Keys.Contains(gameLocale))
            {
                continue;
            }

            // Rows missing the key or the locale column are skipped, and a later row with the same
            // key overwrites an earlier one; nothing is removed here, so Clear is needed to drop
            // words from a previous locale.
            words[word_cms[i]["key"].ToString()] = word_cms[i][gameLocale].ToString();
        }
    }

    public string GameWords(string key)
    {
        if (words.ContainsKey(key))
        {
            return words[key].Replace("\\n", "\n"); //for multiline case, "\n" on cms
        }

        // Null for an unknown key.
        return null;
    }
}

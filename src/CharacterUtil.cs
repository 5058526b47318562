/*
 * Builds a PlayerCharacterRO that holds only the id and level. When abilities are given, it first
 * writes them comma-joined into the shared CMS character entry with that id and calls
 * ResetAbilities on it.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CharacterUtil {
    public static PlayerCharacterRO GetPlayerCharacter(string character_id, int level, List<string> abilities = null) {
        if (!abilities.IsNullOrEmpty()) {
            var result = CSharpSingleton<CMSinfoService>.Instance.cmsInfo.characters.Find(c => c.id == character_id);
            result.abilities = string.Join(",", abilities.ToArray());
            result.ResetAbilities();
        }
        return new PlayerCharacterRO { character_cms_id = character_id, level = level };
    }
}

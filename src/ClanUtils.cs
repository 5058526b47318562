using System.Collections.Generic;
using UnityEngine;

public class ClanUtils
{
    static string GetBadgeName(int badgeIndex)
    {
        string name = badgeIndex.ToString();
        // Pads single digits to two, e.g. 7 gives prefix + "07" and 12 gives prefix + "12".
        if (name.Length == 1)
            name = "0" + name;

        return AppConfig.Instance.SpriteSettings.badgeNamePrefix + name;
    }

    public static Sprite GetBadgeSpriteByIndex(int badgeId)
    {
        // Maps 0 to the no-flag sprite; the string overload also comes through here.
        if (badgeId == 0) // no badge
            return SpriteManager.Instance.GetImage("guild_flag_no_flag", true);

        string spriteName = GetBadgeName(badgeId);
        return SpriteManager.Instance.GetImage(spriteName, true);
    }

    public static Sprite GetBadgeSpriteByIndex(string badgeId)
    {
       // TryParse writes 0 on failure, so the initial 1 is overwritten: bad input yields the
       // no-flag sprite, not badge "01".
       int id = 1;

        int.TryParse(badgeId, out id);

        return GetBadgeSpriteByIndex(id);
    }

    public static Sprite[] GetBadgeSprites()
    {
        List<Sprite> badges = new List<Sprite>();
        // Starts at 1 to skip the no-badge index; with badgesAmount 10 this returns badges 1 to 9.
        for (int sprite = 1; sprite < AppConfig.Instance.SpriteSettings.badgesAmount; sprite++)
        {
            badges.Add(GetBadgeSpriteByIndex(sprite));
        }

        return badges.ToArray();
    }
}

/*
 * Caches sprites in one dictionary, keyed either by resource path or, after LoadAllAtlas, by the
 * sprite names inside the listed atlases. GetImage tries the cache, then Resources at the exact
 * name, then the shortest pathToSprite entry containing the name, then the empty sprite. Friend
 * map sprites live in a separate dictionary filled only through AddFriendSprite. The single
 * instance is created by a static field initialiser.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class SpriteManager
{
    /// <summary>
    /// Resource paths whose sprites LoadAllAtlas adds to the cache by sprite name.
    /// </summary>
    public string[] pathToAtlas = new string[]
	{
		"Chars/characters_C",
		"Image/notification_icons",
        "CharacterClasses",
	};

    /// <summary>
    /// Resource paths searched by substring when a requested name has no exact match.
    /// </summary>
    public string[] pathToSprite = new string[]
	{
		//EmptySprite
		"empty_sprite",
		//ATK_All
		"3up",
		"Around1",
		"Around2",
		"Butterfly_Wing_Up",
		"Cross",
		"CrossX",
		"Double_up",
		"Line_Horizontal",
		"Line_Vertical",
		"Shotgun_up",
		//ATK_Red
		"3upRed",
		"Around1Red",
		"Around2Red",
		"Butterfly_Wing_UpRed",
		"CrossRed",
		"CrossXRed",
		"Double_upRed",
		"Line_HorizontalRed",
		"Line_VerticalRed",
		"Shotgun_upRed",
		//EmoticonSprite
		"attack",
		"anvil",
		"shield",
		"check_mark",
		"coin",
		"fame",
		"common_scroll",
		"rare_scroll",
		"CardSlot",
		"cross_mark",
		"fire_icon",
		"gem",
		"healIcon",
		"health",
		"new_flag",
		"reward1",
		"reward1_chest_open",
		"reward2",
		"reward2_chest_open",
		"reward3",
		"reward3_chest_open",
		"stamina",
		"water_icon",
		"wood_icon",
		"dialog_glow_bg",
		"trophy",
		"dialog_glow_bg",
		"english",
		"thai",
		//FriendOnMapSprite
		"fake_friend_1",
		"fake_friend_2",
		"fake_friend_3",
		"fake_friend_4",
		"fake_friend_5",
		"fake_friend_6",

		"blue_chat_box",
		"red_chat_box",
		"gray_chat_box",
		"green_chat_box",
		"invite_chat_box",
		"our_chat_box",
		"their_chat_box",
		//Language
		"level_completed_en_US",
		"level_completed_glow_en_US",
		//Materials
		"material",
		"rune",
		//Texts
		"block_chance_up",
		"burn_immune",
		"burn",
		"critical_chance_up",
		"critical_damage_up",
		"debuff_immune",
		"physical_defense_up",
		"physical_defense_down",
		"magical_defense_up",
		"magical_defense_down",
		"disease",
		"freeze_immune",
		"frozen",
		"magical_attack_up",
		"magical_barrier",
		"magical_damage_down",
		"magical_damage_up",
		"physical_attack_up",
		"physical_barrier",
		"physical_damage_down",
		"physical_damage_up",
		"poison_immune",
		"poison",
		"regen",
		"silence",
		"stun_immune",
		"stun",
		"blind",
		"taunt",
		"aoe_barrier",
		"nature_damage_up",
		"water_damage_up",
		"fire_damage_up",
		"burn_damage_up",
		"poison_damage_up",
		"target_weight_up",
		"target_weight_down",
		"heal_potency_up",
		"defense_ignore",
		"magical_attack_down",
		"physical_attack_down",
		"water_damage_down",
		"nature_damage_down",
		"fire_damage_down"
	};


    /// <summary>
    /// Values may be null, because GetSpriteFromResource can store failed loads so they are not
    /// retried.
    /// </summary>
    private Dictionary<string, Sprite> spriteCollection;
    private Dictionary<string, Sprite> friendOnMapCollection;
    private Sprite emptySprite;

    private static SpriteManager instance = new SpriteManager();
    public static SpriteManager Instance
    {
        get { return instance; }
    }

    public Sprite EmptySprite
    {
        get
        {
            if (this.emptySprite == null)
            {
                // Goes through GetSpriteFromResource, so it is also cached under the path
                // empty_sprite.
                this.emptySprite = GetSpriteFromResource("empty_sprite");
            }
            return emptySprite;
        }
    }

    public Sprite GetImage(string imageName, bool returnEmptySpriteIfDoesNotExist = true)
    {
        if (this.spriteCollection == null)
        {
            this.spriteCollection = new Dictionary<string, Sprite>();
        }

        Sprite result = null;

        // check image name
        if (!string.IsNullOrEmpty(imageName))
        {
            this.spriteCollection.TryGetValue(imageName, out result);
        }

        // if not find get from resource
        if (result == null && !string.IsNullOrEmpty(imageName))
        {
            // A cached null also lands here; passing false keeps a failed exact-name load out of
            // the cache.
            result = GetSpriteFromResource(imageName, false);
        }

        if (result == null && !string.IsNullOrEmpty(imageName))
        {
            // file name or path that use search image name
            var foundPath = pathToSprite.Where(path => path.ToLower().Contains(imageName.ToLower())).OrderBy(path => path.Length).FirstOrDefault();

            if (foundPath != null)
            {
                result = GetSpriteFromResource(foundPath);
            }
        }

        if (result == null && returnEmptySpriteIfDoesNotExist)
        {
            result = EmptySprite;
        }

        return result;
    }

    /// <summary>
    /// Static, but it always works on the shared instance's cache. A cache hit, including a cached
    /// null, skips Resources. On a miss, a loaded sprite is stored, and a failed load is stored as
    /// null only when addEmpty is true.
    /// </summary>
    public static Sprite GetSpriteFromResource(string pathToSprite, bool addEmpty = true)
    {
        if (SpriteManager.Instance.spriteCollection == null)
        {
            SpriteManager.Instance.spriteCollection = new Dictionary<string, Sprite>();
        }

        Sprite result = null;

        if (!SpriteManager.Instance.spriteCollection.ContainsKey(pathToSprite))
        {
            result = Resources.Load<Sprite>(pathToSprite);

            if (result != null || addEmpty)
            {
                SpriteManager.Instance.spriteCollection[pathToSprite] = result;
            }
        }
        else
        {
            result = SpriteManager.Instance.spriteCollection[pathToSprite];
        }

        return result;
    }

    public void LoadAllAtlas()
    {
        if (this.spriteCollection == null)
        {
            this.spriteCollection = new Dictionary<string, Sprite>();
        }

        foreach (string item in this.pathToAtlas)
        {
            // Sprites are keyed by their own name, so a same-named sprite from a later atlas, or
            // one added earlier, is overwritten.
            Sprite[] res = Resources.LoadAll<Sprite>(item);
            string[] pathKey = new string[res.Length];
            for (int i = 0; i < pathKey.Length; i++)
            {
                spriteCollection[res[i].name] = res[i];
            }
        }
    }

    public void AddFriendSprite(string spriteName, Sprite sprite)
    {
        if (this.friendOnMapCollection == null)
        {
            this.friendOnMapCollection = new Dictionary<string, Sprite>();
        }

        this.friendOnMapCollection[spriteName] = sprite;
    }

    public Sprite GetFriendSprite(string spriteName)
    {
        // Returns null, not the empty sprite, for a name never added.
        if (this.friendOnMapCollection != null && this.friendOnMapCollection.ContainsKey(spriteName))
        {
            return this.friendOnMapCollection[spriteName];
        }
        return null;
    }

    public void AddSprite(string spriteName, Sprite sprite)
    {
        if (this.spriteCollection == null)
        {
            this.spriteCollection = new Dictionary<string, Sprite>();
        }

        this.spriteCollection[spriteName] = sprite;
    }

    /// <summary>
    /// Resolves a CMS asset id to its src path and loads it through GetImage. Missing CMS data, an
    /// empty or unknown id, or an empty src all give the empty sprite.
    /// </summary>
    public Sprite GetItemSprite(string itemCMSId)
    {
        if (CMSinfoService.Instance.cmsInfo == null ||
                CMSinfoService.Instance.cmsInfo.asset_type == null ||
                string.IsNullOrEmpty(itemCMSId))
        {
            return Instance.EmptySprite;
        }

        var assetTypeVO = CMSinfoService.Instance.cmsInfo.asset_type.Find(asset => asset.id == itemCMSId);

        if (assetTypeVO == null || string.IsNullOrEmpty(assetTypeVO.src))
        {
            return Instance.EmptySprite;
        }

        return Instance.GetImage(assetTypeVO.src);
    }
}

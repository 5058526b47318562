/*
 * String constants for tags and a layer name shared across gameplay scripts. Each value has to
 * match a tag or layer defined in the Unity project for lookups by it to succeed.
 */
using UnityEngine;

public class GlobalVariables : MonoBehaviour
{
	public static string TAG_MONSTER = "Monster";
    public static string TAG_BOSS = "Boss";
    public static string TAG_SLOW_MOTION = "Slow";

    //item effect
    public static string TAG_ITEM_HEAL = "HealItem";
    public static string TAG_ITEM_SWORD = "SwordItem";
    public static string TAG_ITEM_HEART_S = "SmallHeartItem";
    public static string TAG_ITEM_HEART_B = "BigHeartItem";

    //items
    public static string TAG_ABILITY = "AbilityActivator";

    public static string TAG_FIGHT_END = "FightEnd";
}

public class GameLayers
{
    public static string Slots = "Slots";
}

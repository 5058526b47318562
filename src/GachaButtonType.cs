/*
 * Distinguishes the gacha button that draws once from the one drawing several.
 */
public enum GachaButtonType
{
    Single,
    Multiple
}

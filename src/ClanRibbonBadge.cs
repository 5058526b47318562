/*
 * Sets the badge image to the sprite that ClanUtils returns for an index.
 */
using UnityEngine;
using UnityEngine.UI;

public class ClanRibbonBadge : MonoBehaviour 
{
    public Image clanBadge;
    public void SetBadge(int badgeNum)
    {
        clanBadge.sprite = ClanUtils.GetBadgeSpriteByIndex(badgeNum);
    }
}

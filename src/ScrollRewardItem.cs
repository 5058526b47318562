/*
 * Drives one reward scroll. SetCharacter fills the character view and the new banner.
 * HideCharacter and ShowCharacter swap between the closed scroll image and the character. isNew
 * must be assigned before SetCharacter, which reads it for the label and banner.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScrollRewardItem : MonoBehaviour
{
    public CharacterReward characterReward;
    public Image scrollImage;
    public Image banner;
    public bool isNew;

    public static ScrollRewardItem CreateObject(Transform parent)
    {
        return Util.CreatePrefab<ScrollRewardItem>("ScrollRewardItem", parent);
    }

    public void SetCharacter(CharBaseInfoVO baseVO)
    {
        characterReward.SetImage(baseVO.src);
        characterReward.SetElement(baseVO.element_type);
        characterReward.SetText(isNew);
        ShowBanner( isNew );
    }

    public void ShowBanner( bool isNew )
    {
        // The banner image is enabled only for new characters.
        banner.enabled = isNew ;
    }

    public void ShowCharacter()
    {
        characterReward.gameObject.SetActive(true);
        scrollImage.enabled = false;
    }

    public void HideCharacter()
    {
        characterReward.gameObject.SetActive(false);
        scrollImage.enabled = true;
    }

    public void SetRarity(Rarity rarity)
    {        
        // Only Common and Rare replace the sprite; any other rarity keeps the scroll image already
        // set.
        switch (rarity)
        {
            case Rarity.Common:
                scrollImage.sprite = SpriteManager.Instance.GetImage("common_scroll", true);
                break;
            case Rarity.Rare:
                scrollImage.sprite = SpriteManager.Instance.GetImage("rare_scroll", true);
                break;
            default:
                break;
        }
    }
}

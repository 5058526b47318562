/*
 * Fills a character detail panel and shows or hides it through an Animator bool. Show writes the
 * name and elemental ability first. For a non-null character it then fills abilities, stars, stats
 * and icon. A null character clears both text fields and sets the empty sprite, but the other
 * widgets keep the previous character's content. Description scrolls restart on Show and pause on
 * Hide.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameplayCharacterInfoPanel : MonoBehaviour 
{
    /// <summary>
    /// The Animator must define a bool parameter with this name; Show sets it true and Hide sets it
    /// false.
    /// </summary>
    private const string animDisplayBool = "Display";
    
    public Text nameText;
    public Animator animator;
    public CharacterSlotsAbility abilities;
    public ItemDialogStarsController stars;
    public CharacterDialogTabStats stats;
    public Image elementalPatternIcon;
    public Text elementalPatternText;
    public CharacterButton icon;
    
    public ScrollingContent[] descriptionContents;
    
    public void Show(PlayerCharacterRO character)
    {
        UpdateName(character);
        UpdateElementalAbility(character);

        // Without this guard the calls below would dereference a null character. When it is
        // skipped, abilities, stars, stats and icon still display whatever was set before.
        if (character != null)
        {
            abilities.SetCharacter(character);
            stars.UpdateStars(character.characterInfo, false);
            stats.SetStats(character);
            
            icon.SetItem(character);
        }

        // Each scroll is unpaused and reset, so descriptions start from the beginning every time
        // the panel opens, not where Hide paused them.
        foreach (ScrollingContent scrollingContent in descriptionContents) 
        {
            scrollingContent.isPause = false;
            scrollingContent.Reset();
        }
        
        animator.SetBool(animDisplayBool, true);
    }
    
    public void Hide()
    {
        foreach (ScrollingContent scrollingContent in descriptionContents) 
        {
            // Scrolls are only paused here, not reset; the reset happens on the next Show.
            scrollingContent.isPause = true;
        }
        
        animator.SetBool(animDisplayBool, false);
    }
    
    private void UpdateName(PlayerCharacterRO character)
    {
        string name = string.Empty;
        if (character != null)
        {
            name = character.characterInfo.Name;
        }
        nameText.text = name;
    }
    
    private void UpdateElementalAbility(PlayerCharacterRO character)
    {
        if (character != null)
        {
            // The icon is looked up from the element ability's src. A null character gets
            // EmptySprite instead, so no stale icon from an earlier character remains.
            elementalPatternIcon.sprite = SpriteManager.Instance.GetImage(character.characterInfo.ElementAbility.src, true);
        }
        else
        {
            elementalPatternIcon.sprite = SpriteManager.Instance.EmptySprite;
        }
        // The text defaults to empty so that a null character also clears the ability name.
        string text = string.Empty;
        if (character != null)
        {
            text = character.characterInfo.ElementAbility.Name;
        }
        elementalPatternText.text = text;
    }
}

/*
 * Character cell for the inventory grid: it shows the element badge, party and leader icons, a
 * scroll placeholder state and a helper layout. UpdateGraphic recomputes which icons apply and
 * restarts the icon cycle. When both icons apply, Update cross-fades between them every
 * showTeamIconDuration seconds with DOTween fades. UpdatePartyIcon must run before
 * UpdateLeaderIcon, because the leader icon's first fade depends on the party flag.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class CharacterButton : InventoryEntryButton
{
    public Image element;
    public Image elementBackground;
    public Image helperIcon;

    public ElementSpritePair[] elementBgSprites;
    public ElementSpritePair[] elementIconSprites;

    public Image partyIcon;
    public Image leaderIcon;

    public bool hidePartyIcon;
    public bool hideLeaderIcon;

    /// <summary>
    /// Whether each icon applies to the current character.
    /// </summary>
    private bool isShowPartyIcon;
    private bool isShowLeaderIcon;
    /// <summary>
    /// Which of the two icons is currently faded in while they alternate.
    /// </summary>
    private bool isShowingPartyIcon;
    private float showTeamIconElapsed;

    public float showTeamIconDuration = 1.5f;
    public float fadePartyIconDuration = 0.7f;
    public float fadeLeaderIconDuration = 0.7f;

    public static CharacterButton CreateObject(GameObject parent)
    {
        // Sets prefabName before the base CreateButton is called.
        prefabName = "CharacterButton";
        return CreateButton<CharacterButton>(parent);
    }

    /// <summary>
    /// Any hide flag stops the cycle. With the default of 1.5 seconds, UpdateGraphic starts with
    /// the party icon shown, so after 1.5 seconds the party icon fades to 0 and the leader icon to
    /// 1; after another 1.5 seconds they swap back.
    /// </summary>
    void Update()
    {
        if (hideInfoIcon || hidePartyIcon || hideLeaderIcon)
        {
            return;
        }

        if (isShowPartyIcon && isShowLeaderIcon)
        {
            showTeamIconElapsed += Time.deltaTime;
            if (showTeamIconElapsed >= showTeamIconDuration)
            {
                isShowingPartyIcon = !isShowingPartyIcon;

                float partyIconOpacity = 0f;
                float leaderIconOpacity = 1f;
                
                if (isShowingPartyIcon)
                {
                    partyIconOpacity = 1f;
                    leaderIconOpacity = 0f;
                }

                // The two fades run at the same time, each with its own duration.
                partyIcon.DOFade(partyIconOpacity, fadePartyIconDuration);
                leaderIcon.DOFade(leaderIconOpacity, fadeLeaderIconDuration);

                showTeamIconElapsed = 0;
            }
        }
    }

    /// <summary>
    /// Hides the portrait and element and shows a scroll background instead; Reveal undoes every
    /// one of these changes.
    /// </summary>
    public override void SetAsScroll()
    {
        image.enabled = false;
        elementBackground.enabled = false;
        element.enabled = false;      
        slotBG.sprite = SpriteManager.Instance.GetImage("common_scroll", true);
    }

    public override void Reveal()
    {
        image.enabled = true;
        elementBackground.enabled = true;
        element.enabled = true;
        slotBG.sprite = SpriteManager.Instance.GetImage("CardSlot", true);
    }

	public override void UpdateGraphic()
	{
		base.UpdateGraphic();

		if (Item == null)
        {
            SetElement(ElementalTypes.None);
        }
        else
        {
            // The cast goes through object because TypedItem.item has a generic type.
            SetElement(((PlayerCharacterRO)(object)TypedItem.item).characterInfo.elemental);         
        }

        UpdatePartyIcon();
        UpdateLeaderIcon();

        // Restarts the cycle from the state just set: when the party icon applies it counts as
        // shown, so Update's first swap shows the leader icon.
        showTeamIconElapsed = 0;
        isShowingPartyIcon = isShowPartyIcon;
	}

    void UpdatePartyIcon()
    {
        // The party icon is shown only for a character in some team, and only when neither hide
        // flag is set.
        isShowPartyIcon = !hideInfoIcon && !hidePartyIcon && Item != null && CSharpSingleton<TeamService>.Instance.IsInAnyTeam(Item.item.IUID);
        if (partyIcon.gameObject.activeSelf != isShowPartyIcon)
        {
            partyIcon.gameObject.SetActive(isShowPartyIcon);
        }
        if (isShowPartyIcon)
        {
            // Stops any running fade, sets alpha to 0, and fades back in, so every refresh replays
            // the appearance.
            partyIcon.DOKill();
            Color color = partyIcon.color;
            color.a = 0;
            partyIcon.color = color;

            partyIcon.DOFade(1, fadePartyIconDuration);
        }
    }

    void UpdateLeaderIcon()
    {
        isShowLeaderIcon = !hideInfoIcon && !hideLeaderIcon && SetLeaderService.IsLeader(Item);
        if (leaderIcon.gameObject.activeSelf != isShowLeaderIcon)
        {
            leaderIcon.gameObject.SetActive(isShowLeaderIcon);
        }
        if (isShowLeaderIcon)
        {
            leaderIcon.DOKill();
            Color color = leaderIcon.color;
            color.a = 0;
            leaderIcon.color = color;

            // When the party icon also applies, the leader icon stays at alpha 0 until Update's
            // cycle fades it in.
            if (!isShowPartyIcon)
            {
                leaderIcon.DOFade(1, fadeLeaderIconDuration);
            }
        }
    }

    public void SetAsHelper()
    {
        helperIcon.enabled = true;
        title.alignment = TextAnchor.MiddleLeft;
        SetTitleOffset();
    }

	/// <summary>
	/// None hides both images; any other element looks up its sprites in the two arrays.
	/// </summary>
	public void SetElement(ElementalTypes elementType)
    {
        if (elementType == ElementalTypes.None)
        {
            elementBackground.enabled = false;
            element.enabled = false;
        }
        else
        {
            elementBackground.sprite = ElementSpritePair.GetSpriteByElement(elementType, elementBgSprites);
            elementBackground.enabled = true;

            element.sprite = ElementSpritePair.GetSpriteByElement(elementType, elementIconSprites);
            element.enabled = true;
        }
    }

    public void SelectCharacter(bool isHighlighted = true)
    {
        selectedFrame.SetActive(isHighlighted);
    }
}

[System.Serializable]
public class CharacterClassPair
{
    public CharacterInfoVO.CharacterClass characterClass;
    public Sprite sprite;

    /// <summary>
    /// Returns the sprite of the first matching pair, or null when no pair matches.
    /// </summary>
    public static Sprite GetSpriteByCharacterClass(CharacterInfoVO.CharacterClass characterClass, CharacterClassPair[] characterClassPair)
    {
        foreach (CharacterClassPair c in characterClassPair)
        {
            if (c.characterClass == characterClass)
            {
                return c.sprite;
            }
        }

        return null;
    }
}

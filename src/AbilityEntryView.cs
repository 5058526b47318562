/*
 * Renders one ability slot button with an ability icon, an optional highlight, an "equipped"
 * marker and an owner icon inside its own container. Awake hides the highlight and routes button
 * clicks through RaiseEntryClikedEvent, which forwards a click only while IsClickable is set. The
 * UpdateEntry overloads and SetDefaultEntry fill the images. Both marker helpers check the
 * ShowEquipIcon and ShowUserIcon flags first, so a host that clears a flag keeps that marker
 * hidden whatever the data says.
 */
using UnityEngine;
using UnityEngine.UI;

public class AbilityEntryView : MonoBehaviour
{
    public delegate void OnEntryClikedHandler();
    /// <summary>
    /// Public delegate field, so hosts subscribe with += and must remove themselves; it is invoked
    /// only when IsClickable is true.
    /// </summary>
    public OnEntryClikedHandler OnEntryClickedEvent;

    public Image hightLight;
    public Image abilityIcon;
    public Image ownerIcon;
    public Image isEquipIcon;
    public Button abilityButton;
    public GameObject abilityOwnerContainer;

    public bool IsClickable = true;
    public bool ShowEquipIcon = true;
    public bool ShowUserIcon = true;

    public void RaiseEntryClikedEvent()
    {
        if (this.IsClickable && this.OnEntryClickedEvent != null)
        {
            this.OnEntryClickedEvent();
        }
    }

    void Awake()
    {
        this.hightLight.gameObject.SetActive(false);

        this.abilityButton.onClick.RemoveAllListeners();
        // RemoveAllListeners first drops any listeners already on the button, so clicks reach this
        // view only through this one handler.
        this.abilityButton.onClick.AddListener(() => { this.RaiseEntryClikedEvent(); });
    }

    public void UpdateEntry(PlayerAbilityClusterRO playerAbility)
    {
        // A null cluster resets the entry to the empty look instead of reading its fields.
        if (playerAbility == null)
        {
            this.SetDefaultEntry();
            return;
        }

        this.SetEquipIcon(playerAbility.equiped);

        this.abilityIcon.sprite = SpriteManager.Instance.GetImage(playerAbility.ability.GetAbilitySrc(), true);
        // The owner sprite is replaced only when a source item exists; otherwise the old sprite
        // stays, but SetUserIcon(false) hides its container.
        if (playerAbility.source != null)
        {
            this.ownerIcon.sprite = playerAbility.source.itemInfo.Sprite;
        }
        this.SetUserIcon(playerAbility.source != null);
    }

    /// <summary>
    /// Used for a bare ability with no player data, so it also clears the equip marker, the
    /// highlight and the owner container.
    /// </summary>
    public void UpdateEntry(AbilityVO abiltiy)
    {
        this.abilityIcon.sprite = SpriteManager.Instance.GetImage(abiltiy.GetAbilitySrc(), true);
        this.SetEquipIcon(false);
        this.ShowHighLight(false);
        this.SetUserIcon(false);
    }

    public void SetDefaultEntry()
    {
        this.SetEquipIcon(false);
        this.SetUserIcon(false);
        this.abilityIcon.sprite = SpriteManager.Instance.EmptySprite;
        this.ownerIcon.sprite = SpriteManager.Instance.EmptySprite;
    }

    private void SetEquipIcon(bool isEquiped)
    {
        // With the flag off, the marker is forced hidden even for an equipped ability.
        if (!this.ShowEquipIcon)
        {
            this.isEquipIcon.gameObject.SetActive(false);
            
            return;
        }

        this.isEquipIcon.gameObject.SetActive(isEquiped);
    }

    private void SetUserIcon(bool hasUser)
    {
        if (!this.ShowUserIcon)
        {
            this.abilityOwnerContainer.gameObject.SetActive(false);

            return;
        }

        this.abilityOwnerContainer.gameObject.SetActive(hasUser);
    }

    public void ShowHighLight(bool isShow)
    {
        this.hightLight.gameObject.SetActive(isShow);
    }

    void OnDestroy()
    {
        // Drops the listener added in Awake when the object is destroyed.
        this.abilityButton.onClick.RemoveAllListeners();
    }
}

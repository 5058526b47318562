/// <summary>
/// Slot variants wrap a lobby character record and decide how a character button is drawn. The base
/// view clears the button's title, item, centre text and selection, and the two owner variants then
/// mark the button selected. Clicking any of these four slots does nothing. The base class can open
/// the co-op character list dialog: an item click sets a destroy callback and then closes the
/// dialog, so the caller's action runs on destroy. GetPlayerCharacter turns the slot record into a
/// player character, or null for EmptySlotItem and AddSlotItem.
/// </summary>
public class GuestSlotItem : SlotItemAbstract
{
    public GuestSlotItem(LobbyCharacterInfoVO slotItem)
        : base(slotItem)
    {

    }

    public override void OnClickSlotAction()
    {
    }
}

public class GuestSlotItemForOwner : SlotItemAbstract
{
    public GuestSlotItemForOwner(LobbyCharacterInfoVO slotItem)
        : base(slotItem)
    {

    }

    public override void OnClickSlotAction()
    {
    }

    public override void SetupItemView(CharacterCoopItem charItem)
    {
        base.SetupItemView(charItem);
        // This must come after the base call, because the base view always deselects the button.
        charItem.characterButton.SelectCharacter(true);
    }
}

public class HostSlotItem : SlotItemAbstract
{
    public HostSlotItem(LobbyCharacterInfoVO slotItem)
        : base(slotItem)
    {

    }

    public override void OnClickSlotAction()
    {
    }
}

public class HostSlotItemForOwner : SlotItemAbstract
{
    public HostSlotItemForOwner(LobbyCharacterInfoVO slotItem)
        : base(slotItem)
    {

    }

    public override void OnClickSlotAction()
    {
    }

    public override void SetupItemView(CharacterCoopItem charItem)
    {
        base.SetupItemView(charItem);
        charItem.characterButton.SelectCharacter(true);
    }
}

public abstract class SlotItemAbstract
{
    public LobbyCharacterInfoVO slotInfo;

    public System.Action OnSelectNewCharacterAction;

    public abstract void OnClickSlotAction();

    public SlotItemAbstract(LobbyCharacterInfoVO slotItem)
    {
        slotInfo = slotItem;
    }

    /// <summary>
    /// This constructor leaves slotInfo null, so GetPlayerCharacter would throw for such a slot
    /// unless it is an empty or add slot.
    /// </summary>
    public SlotItemAbstract()
    {

    }

    public virtual void SetupItemView(CharacterCoopItem charItem)
    {
        charItem.characterButton.SetTitle(string.Empty);
        charItem.characterButton.SetItem(null);
        charItem.characterButton.SetCenterText(string.Empty);
        charItem.characterButton.SelectCharacter(false);
    }

    public void OpenSelectCharacterDialog(InfinityDialogAbstractClass.DestroyDialogAction OnSelectNewCharacterAction)
    {
        LondonCharacterListForCoopPlayDialog charListDialog = LondonCharacterListForCoopPlayDialog.Init();
        charListDialog.Show();
        charListDialog.itemsClickEvent = new LondonCharacterListForCoopPlayDialog.ItemClickEvent(() =>
        {
            // The callback is set only on an item click, so closing the dialog any other way never
            // runs it.
            charListDialog.SetOnDestroyAction(() => { OnSelectNewCharacterAction(); });
            charListDialog.DestroyDialog();
        });
    }

    public PlayerCharacterRO GetPlayerCharacter()
    {
        if (this is EmptySlotItem || this is AddSlotItem)
            return null;

        // The amount is always 1, and every other field is copied straight from slotInfo.
        return new PlayerCharacterRO()
        {
            amount = 1,
            character_cms_id = slotInfo.character_cms_id,
            level = slotInfo.level,
            owner_id = slotInfo.owner_id,
            iuid = slotInfo.iuid
        };
    }
}

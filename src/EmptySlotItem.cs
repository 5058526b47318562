/// <summary>
/// A lobby slot no member's character fills yet: it shows "Empty" and does nothing on a click.
/// Its record is blank, so the lobby lists read no character from it.
/// </summary>
public class EmptySlotItem : SlotItemAbstract
{
    public EmptySlotItem()
        : base(new LobbyCharacterInfoVO())
    {
    }

    public override void OnClickSlotAction()
    {
    }

    public override void SetupItemView(CharacterCoopItem charItem)
    {
        base.SetupItemView(charItem);
        charItem.characterButton.SetCenterText(Util.GetWord("lobby_slot_empty", "Empty"));
    }
}

/// <summary>
/// A lobby slot where the local player may put one more character: a click opens the co-op
/// character list, and the chosen character is reported through OnSelectNewCharacterAction.
/// </summary>
public class AddSlotItem : SlotItemAbstract
{
    public AddSlotItem()
        : base(new LobbyCharacterInfoVO())
    {
    }

    public override void OnClickSlotAction()
    {
        OpenSelectCharacterDialog(() =>
        {
            if (OnSelectNewCharacterAction != null)
            {
                OnSelectNewCharacterAction();
            }
        });
    }

    public override void SetupItemView(CharacterCoopItem charItem)
    {
        base.SetupItemView(charItem);
        charItem.characterButton.SetCenterText("+");
    }
}

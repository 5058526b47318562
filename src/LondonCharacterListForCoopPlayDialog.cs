/*
 * Reuses the hero list to pick a hero for a co-op lobby slot. The caller may first pass IUIDs
 * already taken, which SetCharacterList leaves out. A click fills selectedCharacter with a
 * LobbyCharacterInfoVO and fires itemsClickEvent instead of opening the detail dialog. The
 * exclusion list is cleared on closing, so it has to be set again for each opening.
 */
using System.Collections.Generic;

public class LondonCharacterListForCoopPlayDialog : LondonCharacterListDialog
{
    public string CUID;
    public int slotPosition;
    private string[] selectedCharacters;

    public delegate void ItemClickEvent();
    public ItemClickEvent itemsClickEvent;
    public LobbyCharacterInfoVO selectedCharacter;
    public ClosedDialogAction CloseOnSelectCharacterAction;

    public static LondonCharacterListForCoopPlayDialog Init(MainDialogsSet ds)
    {
        LondonCharacterListForCoopPlayDialog dialog = Init<LondonCharacterListForCoopPlayDialog>(AppConfig.Instance.DialogSettings.simpleDialog, ds, AppConfig.Instance.DialogSettings.gridList);
        return dialog;
    }
    public static LondonCharacterListForCoopPlayDialog Init()
    {
        LondonCharacterListForCoopPlayDialog dialog = Init<LondonCharacterListForCoopPlayDialog>(AppConfig.Instance.DialogSettings.simpleDialog, AppConfig.Instance.DialogSettings.gridList);
        return dialog;
    }

    public void SetSelectedCharacters(string[] characters)
    {
        selectedCharacters = characters;
    }

    protected override void Closing()
    {
        base.Closing();
        selectedCharacters = null;
    }

    public override void SetCharacterList()
    {
        // A null or empty exclusion list falls back to the full inventory list.
        if (selectedCharacters != null && selectedCharacters.Length > 0)
        {
            List<PlayerCharacterRO> fillCharacters = new List<PlayerCharacterRO>();
            bool isCompere = false;

            List<PlayerCharacterRO> all = CSharpSingleton<InventoryService>.Instance.GetCharacters ();
            // A hero is skipped when its IUID string equals any selected entry, and the flag is
            // reset for the next hero; inventory A, B, C with selection {B} leaves A and C.
            for (int i = 0; i < all.Count; i++)
            {
                string id = all[i].IUID.ToString();
                foreach (string s in selectedCharacters)
                {
                    if (s.ToString() == id)
                    {
                        isCompere = true;
                    }
                }

                if (isCompere)
                {
                    isCompere = false;
                }
                else
                {
                    fillCharacters.Add(all[i]);
                }
            }
            fillCharacters.Sort(SortByPower);
            allChar = fillCharacters;
        }
        else
        {
            base.SetCharacterList();
        }
    }

    public override void ClickCharacterItem (PlayerCharacterRO character){
        // The VO combines the clicked hero with the current user's uuid and name; appending an
        // empty string turns a null username into "".
        LobbyCharacterInfoVO newSelected = new LobbyCharacterInfoVO();
        newSelected.characterImageSrc = character.itemInfo.src;
        newSelected.level = character.Level;
        newSelected.character_cms_id = character.characterInfo.id;
        newSelected.iuid = character.iuid;
        newSelected.owner_id = ApiHandleService<PlayerService>.Instance.player.user.uuid;
        newSelected.playerName = ApiHandleService<PlayerService>.Instance.player.user.username + string.Empty;
        selectedCharacter = newSelected;
        // This dialog is not hidden here; handlers read selectedCharacter after the event fires.
        if (itemsClickEvent != null) {
            itemsClickEvent.Invoke();
        }
    }
}

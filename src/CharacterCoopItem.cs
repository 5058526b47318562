/*
 * Shows one co-op lobby slot as a character button and a player name label. Start swaps the
 * prefab's placeholder button for a newly created one stretched over its container and leaves it
 * empty. UpdateCharacterInfo(SlotItemAbstract) lets the slot item set up this view, then fills the
 * character and name only when the slot has a character id, and rebinds the button click to the
 * slot's own action.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class CharacterCoopItem	: MonoBehaviour
{
    public GameObject characterButtonContainer;
    public CharacterButton characterButton;
    public Text playerName;

    private void Start()
    {
        Destroy(characterButton.gameObject);
        characterButton = CharacterButton.CreateObject(characterButtonContainer);
        Util.FitRectTransformToParent(characterButton.GetComponent<RectTransform>());

        SetCharacterSlot(null);

        characterButton.centerLevel = true;
    }

    public void SetCharacterSlot(PlayerCharacterRO playerCharacter)
    {
		characterButton.SetItem(playerCharacter);
    }

    public void SetPlayerName(string playerName)
    {
        // Appending string.Empty turns a null name into an empty string, so the label never
        // receives null.
        this.playerName.text = playerName + string.Empty;
    }

    public void UpdateCharacterInfo(LobbyCharacterInfoVO lobbyPlayerCharacter, PlayerCharacterRO playerCharacter)
    {
        SetCharacterSlot(playerCharacter);
        SetPlayerName(lobbyPlayerCharacter.playerName);
    }

    public void UpdateCharacterInfo(SlotItemAbstract lobbyItem)
    {
        lobbyItem.SetupItemView(this);
        if (!String.IsNullOrEmpty(lobbyItem.slotInfo.character_cms_id))
        {
            UpdateCharacterInfo(lobbyItem.slotInfo, lobbyItem.GetPlayerCharacter());
        }
        // Listeners are removed first so repeated updates do not stack click handlers. Clicks do
        // nothing once the lobby reports that all players are ready.
        characterButton.button.onClick.RemoveAllListeners();
        characterButton.button.onClick.AddListener(
            () => {
                if(!LobbyManager.Instance.IsPlayersReady())lobbyItem.OnClickSlotAction();
            }
        );

    }
}

/*
 * Shows a co-op label over a character: the owner's name, or a ready text for characters belonging
 * to another player. Init binds the label to the unit and hides it when the unit dies.
 * SetupFeedback chooses colours and visibility depending on whether the owner is the current user.
 * The ready calls change only labels of other players' characters.
 */
using UnityEngine;
using UnityEngine.UI;

public class CoopFeedbackObject : MonoBehaviour {

    public Text ownerNameText;
    public Text readyEffectText;
    
    bool isOwnCharacter = false;

    public void Init(PlayerCharacterUnit unit) {
        unit.coopFeedback = this;
        Util.SetActive(gameObject, true);
        unit.OnDead += Hide;
    }

    public void SetupFeedback(int ownerID, string playerName) {
        readyEffectText.text = Util.GetWord("coop_ready", "Ready");
        // Ownership is decided by comparing ownerID with the logged-in player's uuid.
        isOwnCharacter = ApiHandleService<PlayerService>.Instance.player.user.uuid == ownerID;

        // An empty or null name falls back to "You" for the current user and "Friend" otherwise.
        if(string.IsNullOrEmpty(playerName)) {
            playerName = "Friend";
            if(isOwnCharacter) {
                playerName = "You";
            }
        }

        Util.SetActive(readyEffectText.gameObject, false);
        Util.SetActive(ownerNameText.gameObject, true);
        string cuttedPlayerName = playerName;
        // The shown name goes through Cut with a limit of 8 and a ".." marker.
        cuttedPlayerName = cuttedPlayerName.Cut(8, "..");
        ownerNameText.text = cuttedPlayerName;
        if(isOwnCharacter) {
            readyEffectText.color = ActiveAbilityButtonPlayerName.CurrentPlayerColor;
            ownerNameText.color = ActiveAbilityButtonPlayerName.CurrentPlayerColor;
        }
        else {
            readyEffectText.color = ActiveAbilityButtonPlayerName.FriendColor;
            ownerNameText.color = ActiveAbilityButtonPlayerName.FriendColor;
            // Another player's name starts hidden, and the ready calls keep it hidden; the current
            // user's own name stays visible.
            Util.SetActive(ownerNameText.gameObject, false);
        }
    }

    /// <summary>
    /// The current user's own label never switches to the ready text.
    /// </summary>
    public void SetupIsReady() {
        if(!isOwnCharacter) {
            Util.SetActive(readyEffectText.gameObject, true);
            Util.SetActive(ownerNameText.gameObject, false);
        }
    }

    public void SetupIsNotReady() {
        if(!isOwnCharacter) {
            Util.SetActive(readyEffectText.gameObject, false);
            Util.SetActive(ownerNameText.gameObject, false);
        }
    }

    void Hide(BaseCharacterUnit unit) {
        Util.SetActive(gameObject, false);
    }
}

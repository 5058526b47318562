/*
 * Displays one Facebook friend row. Init fills the name, level, ids, portrait, character sprite
 * and character level, and stores the friend's PlayerRO. InitButtons then reads that PlayerRO to
 * wire the request and info buttons, so Init must run first. When the friend can receive fame, the
 * request button sends fame through SendFameManager, and the row listens to FameService's fame
 * event so it can disable the button once the friend no longer can; OnDestroy drops that
 * subscription. Otherwise, or with no PlayerRO, the request button is shown disabled as
 * "Requested".
 */
using UnityEngine;
using UnityEngine.UI;

public class CFacebookPlayerFriendItem : MonoBehaviour
{
    /// <summary>
    /// Set by Init and read by InitButtons and UpdateSendFameButton; a null value makes InitButtons
    /// disable the request button.
    /// </summary>
    public PlayerRO playerFriendVO;

    public Text txtFriendName;
    public Text txtFriendLevel;
    public Text txtSequence;
    public Text requestButtonText;
    public Button requestButton;
    public Image requestButtonIcon;
    public Sprite requestButtonIconPrefab;
    public Sprite requestButtonIconDisabledPrefab;
    public Button infoButton;
    public GameObject requestButtonImageWrapper;
    public Image requestButtonImage;
    public Text amountRewardInvite;
    public Text friendJoinText;
    public Text inviteButtonLabel;

    /// <summary>
    /// Backing field for FriendLevel, kept so the getter need not parse the label.
    /// </summary>
    private int friendLevel;
    private string facebookID;
    private int uuid;

    public string FriendName
    {
        get { return txtFriendName.text; }
        set { txtFriendName.text = value; }
    }
    /// <summary>
    /// Round-trips through the label: setting 3 writes "3.", and reading strips every dot and
    /// parses "3" back; label text that is not a number after stripping makes int.Parse throw.
    /// </summary>
    public int Sequence
    {
        get { return int.Parse(txtSequence.text.Replace(".", string.Empty)); }
        set { txtSequence.text = string.Format("{0}.", value); }
    }
    public int FriendLevel
    {
        get { return friendLevel; }
        set { friendLevel = value; txtFriendLevel.text = value.ToString(); }
    }
    public string FacebookID
    {
        get { return facebookID; }
        set { facebookID = value; }
    }
    public int UUID
    {
        get { return uuid; }
        set { uuid = value; }
    }

    public Image imgFriend;
    public Image imgCharacter;
    public Text txtCharacterLevel;

    public void SetSpriteFriend(Sprite img)
    {
        imgFriend.sprite = img;
    }
    public void SetSpriteCharacter(Sprite img)
    {
        imgCharacter.sprite = img;
    }
    /// <summary>
    /// Looks the sprite up by name in SpriteManager; an empty name only logs a warning and keeps
    /// the current sprite.
    /// </summary>
    public void SetSpriteCharacterBySource(string imageName)
    { 
	    if (imageName.Length>0){
			SetSpriteCharacter(SpriteManager.Instance.GetImage(imageName));
		}else{
			ConsoleLog.LogWarning("SetSpriteCharacterBySource >> imageName is empty");
		}
    }
	
	public void SetSpriteCharacterByCharacterId(string characterId)
    {
		// Searches the CMS character list for a matching id before checking the id's length; when
		// the id is empty or no character matches, only a warning is logged and the sprite is
		// kept.
		var character = CSharpSingleton<CMSinfoService>.Instance.cmsInfo.characters.Find(c=>c.id == characterId);
        if (characterId.Length >0 && character != null){
			SetSpriteCharacterBySource(character.src);
		}else{
			ConsoleLog.LogWarning("SetSpriteCharacterByCharacterId >> characterId is empty");
		}
		
    }

    public void SetCharacterLevel(int level)
    {
        // The localized format receives the level as {0}, so level 5 shows "Lv. 5" with the
        // default text.
        txtCharacterLevel.text = string.Format(Util.GetWord("character_level", "Lv. {0}"), level);
    }

    public void DisableButtons()
    {
        DisableSendFameButton();

        infoButton.interactable = false;
    }

    /// <summary>
    /// Used both for the disabled state and by the fame event handler: the button can't be clicked,
    /// reads "Requested", hides its image wrapper and swaps to the disabled icon.
    /// </summary>
    private void DisableSendFameButton()
    {
        requestButton.interactable = false;
        requestButtonText.text = Util.GetWord("requested", "Requested");
        requestButtonImageWrapper.gameObject.SetActive(false);
        requestButtonIcon.sprite = requestButtonIconDisabledPrefab;
    }

    public void Init(PlayerRO playerFriendVO, string friendName, int friendLevel, string friendFacebookId, int uuid, Sprite friendSprite, Sprite characterSprite, int characterLevel)
    {
        FriendName = friendName;
        FriendLevel = friendLevel;
        FacebookID = friendFacebookId;
        UUID = uuid;

        SetSpriteFriend(friendSprite);
        SetSpriteCharacter(characterSprite);
        SetCharacterLevel(characterLevel);

        // Resets the label to "Request" but leaves the button's interactable state and listeners
        // to InitButtons.
        requestButtonText.text = Util.GetWord("request", "Request");

        this.playerFriendVO = playerFriendVO;
    }

    public void InitButtons()
    {
        if (playerFriendVO == null || !playerFriendVO.СanReceiveFame())
        {
            DisableSendFameButton();
        }
        else
        {
            // Subscribed only on this branch; OnDestroy removes the handler, so the shared service
            // stops calling this row once it is destroyed.
            ApiHandleService<FameService>.Instance.OnReceiveFameForFriendHelpingEvent += UpdateSendFameButton;
            // Clearing listeners first keeps a repeat call from stacking send handlers on the
            // button.
            requestButton.onClick.RemoveAllListeners();
            requestButton.onClick.AddListener(() => {
                Singleton<SendFameManager>.Instance.SendFameToFriend(playerFriendVO);
            });
        }
        infoButton.onClick.RemoveAllListeners();
        infoButton.onClick.AddListener(() =>
        {
            // Falls back to uuid 0 when the row has no PlayerRO, and the profile dialog is still
            // opened with that value.
            int uuid = 0;
            if (playerFriendVO != null)
            {
                uuid = playerFriendVO.user.uuid;
            }
            LondonProfileDialog dialog = LondonProfileDialog.Init(uuid);
            dialog.Show();
        });
    }

    /// <summary>
    /// Ignores the send result and rechecks the friend's own state, so the button turns off only
    /// when the friend can no longer receive fame.
    /// </summary>
    private void UpdateSendFameButton(APISendFame.SentFameResult resultOfFameSending)
    {
        if (playerFriendVO.СanReceiveFame() == false)
        {
            DisableSendFameButton();
        }
    }

    private void OnDestroy()
    {
        ApiHandleService<FameService>.Instance.OnReceiveFameForFriendHelpingEvent -= UpdateSendFameButton;
    }
}

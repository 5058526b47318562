/*
 * Shows one inbox entry: header and message text, the friend's picture, and a reward icon and
 * amount inside the action block. It also raises a delete request carrying the message id. Most
 * properties read and write the UI labels directly, and only the reward id and reward value are
 * kept in fields.
 */
using UnityEngine;
using UnityEngine.UI;


public class CInboxItem : MonoBehaviour
{
    public InboxItemActionBlock actionBlock;
    public Text                 txtHeaderMessage;
    public Text                 txtInboxMessage;

    private int rewardId;
    public string              HeaderMessage
    {
        get { return txtHeaderMessage.text; }
        set { txtHeaderMessage.text = value; }
    }

    public string InboxMessage
    {
        get { return txtInboxMessage.text; }
        set { txtInboxMessage.text = value; }
    }

    public int RewardId
    {
        get { return rewardId; }
        set { rewardId = value; }
    }
    
    [SerializeField] public SenderData senderData;

    public Image imgFriend;

    public void SetSpriteFriend(Sprite img)
    {
        imgFriend.sprite = img;
    }

    public void SetSpriteReward(string img)
    {
        // Looks the sprite up by name through the shared sprite manager and uses it as the reward
        // currency icon.
        actionBlock.currencyImage.sprite = SpriteManager.Instance.GetImage(img, true);
    }
    
    public string RewardAction
    {
        get { return actionBlock.actionTextButton.text; }
        set { actionBlock.actionTextButton.text = value; }
    }
    
    public string ProceedAction
    {
        get { return actionBlock.actionProceedText.text; }
        set { actionBlock.actionProceedText.text = value; }
    }

    int rewardValue;
    
    public int RewardValue
    {
        get { return rewardValue; }
        set
        {
            rewardValue = value;
            // Only positive rewards are shown, with a plus sign: 50 becomes "+50", while 0 or a
            // negative value clears the label; the field keeps the number either way.
            if (value > 0)
            {
                actionBlock.rewardValue.text = "+" + value;
            }
            else
            {
                actionBlock.rewardValue.text = string.Empty;
            }
        }
    }

    public string fbId;
    public string messageId;
    
    public void DeleteMessage()
    {
        // Subscribers get the message id and do the removal. With none attached nothing is sent,
        // but the block still switches to its loader mode.
        if (DeleteInboxItemEvent != null)
        {
            DeleteInboxItemEvent.Invoke(messageId);
        }
        
        actionBlock.SetContainerMode(InboxItemActionBlock.ContainerMode.Loader);
    }

    public event DeleteInboxItemHandler DeleteInboxItemEvent;

    public delegate void DeleteInboxItemHandler(string messageID);

    public class SenderData
    {
        public int uuid;
        public string fbId;
        public string name;
    }
}

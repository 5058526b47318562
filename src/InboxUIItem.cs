/*
 * Renders one inbox message row in a looping scroll list: reward sprite and amount, localized
 * title and formatted body, a live expiration countdown, the sender's avatar, and a claim or send
 * button with a loading spinner. The scroll list gives the row its index and passes an entry
 * through SetInboxEntry. A null or already-claimed entry hides the row instead of rendering it.
 * The action button asks InboxService to claim the entry and then updates the button and spinner
 * from the entry's claimInProgress and claimed flags.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class InboxUIItem : MonoBehaviour, ILoopScrollable
{
    /// <summary>
    /// Looked for inside the message key to decide whether the first format parameter is a
    /// promotion pack id or a topup milestone id, which is then replaced by its display name.
    /// </summary>
    public const string InboxPackagePrefix = "PACKAGE_";
    public const string InboxMilestonePrefix = "MILESTONE_";

    public GameObject hidingContainer;
    public LayoutElement rootLayoutElement;
    public Image rewardImage;
    public Text amountText;
    public Text titleText;
    public Text detailText;
    public Text expirationText;
    public Button claimButton;
    public Button sendButton;
    public GameObject rootAvatarBlock;
    public Image avatarImage;
    public GameObject loadingPrefab;
    public Transform loadingContainer;

    public Animator animator;
    public RectTransform particleContainer;
    [HideInInspector]public ParticleController particleController;

    /// <summary>
    /// May be null; the row is then hidden.
    /// </summary>
    private InboxEntryRO entry;

    private GameObject loadingObject;

    /// <summary>
    /// Set by the scroll list through ScrollCellIndex; the tab dialog uses it as the index into the
    /// inbox data list.
    /// </summary>
    protected int scrollIndex;

    public InboxEntryRO Entry
    {
        get { return this.entry; }
    }
    public int ScrollIndex { get { return scrollIndex; } }
    public void ScrollCellIndex(int idx) { this.scrollIndex = idx; }

    public void SetInboxEntry(InboxEntryRO entry)
    {
        this.entry = entry;
        RenderEntry();
    }

    public void OnActionButton()
    {
        // The button is updated after the claim call, so it reads the entry's flags as they are
        // once ClaimItem returns.
        ApiHandleService<InboxService>.Instance.ClaimItem(this.entry);
        UpdateActionButton();
    }

    private void RenderEntry()
    {
        if (this.entry == null || this.entry.claimed)
        {
            SetVisible(false);
            return;
        }

        UpdateRewardDetail();
        UpdateActionButton();
        UpdateDetail();
        UpdateAvatar();

        SetVisible(true);
        return;
    }

    private void UpdateRewardDetail()
    {
        if (this.rewardImage != null)
        {
            this.rewardImage.sprite = ApiHandleService<InboxService>.Instance.GetMessageRewardSprite(this.entry);
        }

        // The amount shows only for a positive qty, so a qty of 0 hides the text; enabled is
        // written only when it changes.
        if (this.entry.qty > 0)
        {
            this.amountText.text = this.entry.qty.ToString();
            if (!this.amountText.enabled)
            {
                this.amountText.enabled = true;
            }
        }
        else
        {
            if (this.amountText.enabled)
            {
                this.amountText.enabled = false;
            }
        }
    }

    public void UpdateActionButton()
    {
        Button button = null;

        // Claim entries show the claim button and every other action type the send button; the
        // visible one is interactable only while no claim is pending and the entry is unclaimed.
        if (this.entry.action_type == ActionType.Claim)
        {
            this.claimButton.gameObject.SetActive(true);
            this.sendButton.gameObject.SetActive(false);
            button = this.claimButton;
        }
        else
        {
            this.claimButton.gameObject.SetActive(false);
            this.sendButton.gameObject.SetActive(true);
            button = this.sendButton;
        }

        button.interactable = (!entry.claimInProgress && !entry.claimed);

        UpdateLoading();
    }

    private void UpdateDetail()
    {
        if (this.titleText != null)
            this.titleText.text = Util.GetWord(this.entry.title, this.entry.title);

        if (this.detailText != null)
        {
            string content = Util.GetWord(this.entry.message, this.entry.message);
            object[] contentParams = (object[])entry.message_params.Clone();
            // The package prefix is checked first and wins when both prefixes appear; only
            // parameter 0 is replaced before the localized text is used as the format string.
            if (entry.message.Contains(InboxPackagePrefix))
            {
                // This works on a copy of the entry's parameter array, so a later render formats
                // using the original values.
                contentParams[0] = ApiHandleService<PromotionPackService>.Instance.GetName(contentParams[0].ToString());
            }
            else if (entry.message.Contains(InboxMilestonePrefix))
            {
                contentParams[0] = ApiHandleService<TopupMilestoneService>.Instance.GetName(contentParams[0].ToString());
            }
            this.detailText.text = String.Format(content, contentParams);
        }

        if (this.expirationText != null)
        {
            UpdateExpiration();
        }
    }

    /// <summary>
    /// Redraws the countdown every frame while the text is active in the hierarchy.
    /// </summary>
    void Update()
    {
        if (this.expirationText == null || !this.expirationText.gameObject.activeInHierarchy)
        {
            return;
        }
        UpdateExpiration();
    }

    private void UpdateExpiration()
    {
        if (this.entry == null)
        {
            return;
        }

        // Seconds left in game time, clamped at zero; for example, an entry that expired 90
        // seconds ago shows 0 rather than -90.
        int timeLeft = (int)(this.entry.expiration_time - Singleton<TimeManager>.Instance.GetGameTime()).TotalSeconds;

        if (timeLeft < 0)
        {
            timeLeft = 0;
        }

        this.expirationText.text = Util.GetWord("expire_in", "Expire in") + " " + Singleton<TimeManager>.Instance.SecToTime(timeLeft, false);
    }

    private void UpdateAvatar()
    {
        // A from value of 0 or less means there is no sender. Otherwise a cached sprite is used at
        // once, or a load starts while the block stays visible; the tab dialog re-renders when
        // OnAvatarLoaded fires.
        if (this.entry.from <= 0)
        {
            this.rootAvatarBlock.SetActive(false);
        }
        else
        {
            Sprite avatarSprite = SocialFriendsService.Instance.GetCachedFriendAvatarSprite(this.entry.from);

            if (avatarSprite != null)
            {
                this.avatarImage.sprite = avatarSprite;
            }
            else
            {
                SocialFriendsService.Instance.LoadAvatarSprite(this.entry.from);
            }

            this.rootAvatarBlock.SetActive(true);
        }
    }

    private void UpdateLoading()
    {
        // The spinner shows only for an unclaimed entry with a claim in progress; it is created on
        // first need and reused.
        bool shouldShowLoading = entry != null && !entry.claimed && entry.claimInProgress;

        if (!shouldShowLoading)
        {
            if (this.loadingObject != null)
            {
                this.loadingObject.SetActive(false);
                return;
            }
        }
        else
        {
            if (this.loadingObject == null)
            {
                this.loadingObject = Util.CreatePrefab(this.loadingPrefab, this.loadingContainer);
            }
            this.loadingObject.SetActive(true);
        }
    }

    private void SetVisible(bool value)
    {
        // The LayoutElement is toggled along with the container, so a hidden row also drops out of
        // the layout; each is written only when its state changes.
        if (rootLayoutElement != null && rootLayoutElement.enabled != value)
        {
            this.rootLayoutElement.enabled = value;
        }

        if (this.hidingContainer.activeSelf != value)
        {
            this.hidingContainer.SetActive(value);
        }
    }
}

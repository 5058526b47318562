/*
 * Inbox tab that lists InboxService entries in a looping scroll view, with an empty-state block, a
 * loading spinner and a Claim All button. On Start it subscribes to service and avatar events,
 * marks everything read, requests a refresh and then blocks further refreshing until OnDestroy
 * allows it again. A successful claim disables scrolling, updates the visible rows that were
 * claimed and plays a claim animation on them. When the animation completes, the claimed entries
 * are removed from the data list and the list is re-rendered. Each row binds to data through its
 * scroll index into InboxDataList.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class LondonInboxTabDialog : TabContent
{
    public GameObject inboxItemPrefab;
    public LoopVerticalScrollRect scrollRect;
    public GameObject emptyInboxBlock;
    public GameObject loadingContainer;
    public GameObject loadingPrefab;
    public Button claimAllButton;
    public InboxAnimationController animationController;

    private GameObject loadingObject;

    /// <summary>
    /// Rows currently instantiated by the scroll rect, kept up to date by EntryInstantiated and
    /// EntryRemoved; used to find which claimed entries are on screen.
    /// </summary>
    private List<InboxUIItem> uiEntries = new List<InboxUIItem>();
    /// <summary>
    /// Claimed entries held until the claim animation completes and they are removed from the data
    /// list.
    /// </summary>
    private List<InboxEntryRO> claimAnimatingEntries = new List<InboxEntryRO>();

    protected void Start()
    {
        InitScrollRect();
        UpdateEmptyInboxBlock();
        ApiHandleService<InboxService>.Instance.OnClaimed += HandleOnClaimed;
        ApiHandleService<InboxService>.Instance.OnRefreshed += HandleOnRefreshed;
        ApiHandleService<InboxService>.Instance.OnLoadingStatusChanged += UpdateInboxLoadingSpinner;
        SocialFriendsService.Instance.OnAvatarLoaded += HandleOnAvatarLoaded;

        animationController.OnAnimationCompleted += this.HandleOnAnimationCompleted;
        claimAllButton.onClick.RemoveAllListeners();
        claimAllButton.onClick.AddListener(OnClaimAllClicked);

        ApiHandleService<InboxService>.Instance.MarkAllAsRead();

        // The refresh is requested before BlockRefreshing, and the spinner is updated in between
        // to show any loading it started.
        ApiHandleService<InboxService>.Instance.RefreshInboxData();
        UpdateInboxLoadingSpinner();
        ApiHandleService<InboxService>.Instance.BlockRefreshing();
    }

    private void OnClaimAllClicked()
    {
        ApiHandleService<InboxService>.Instance.ClaimAll();
    }

    private void UpdateInboxLoadingSpinner()
    {
        // The spinner prefab is created once and kept; after that only its container is toggled.
        if (ApiHandleService<InboxService>.Instance.Loading)
        {
            if (this.loadingObject == null)
            {
                this.loadingObject = Util.CreatePrefab(this.loadingPrefab, this.loadingContainer.transform);
            }
            this.loadingContainer.SetActive(true);
        }
        else
        {
            this.loadingContainer.SetActive(false);
        }
        UpdateClaimAllButton();
    }

	private void UpdateClaimAllButton()
	{
		// Claim All is disabled while loading or when the list is empty.
		if (ApiHandleService<InboxService>.Instance.Loading || ApiHandleService<InboxService>.Instance.InboxDataList.Count == 0)
		{
			claimAllButton.interactable = false;
		}
		else
		{
			claimAllButton.interactable = true;
		}
	}

    private void HandleOnAvatarLoaded(SocialFriendsService sender, int uuid, Sprite avatar)
    {
        // Re-renders only when an avatar actually arrived.
        if (avatar != null)
        {
            RenderItems();
        }
    }

    private void HandleOnRefreshed(InboxService sender, bool success)
    {
        if (success)
        {
            RenderItems();
        }
    }

    private void HandleOnClaimed(bool success, List<InboxEntryRO> entries, PlayerRO result, string errorMessage)
    {
        // A null entry list is ignored even on failure, so no error message appears in that case.
        if (entries == null)
        {
            return;
        }

        if (success)
        {
            // Scrolling stays disabled until HandleOnAnimationCompleted turns it back on.
            scrollRect.enabled = false;

            List<InboxUIItem> uiEntries = GetVisibleUIEntries(entries);
            foreach (InboxUIItem uiEntry in uiEntries)
            {
                uiEntry.UpdateActionButton();
            }

            // Claimed entries without an on-screen row are removed at once because they have
            // nothing to animate; for example, claiming 5 entries with 2 visible removes 3 now and
            // animates 2.
            List<InboxEntryRO> invisibleEntries = entries.ToList();
            foreach (InboxUIItem uiEntry in uiEntries)
            {
                invisibleEntries.Remove(uiEntry.Entry);
            }
            ApiHandleService<InboxService>.Instance.InboxDataList.RemoveRange(invisibleEntries);

            animationController.PlayClaimAnimation(uiEntries);

            // Every claimed entry, visible or not, is queued for removal when the animation
            // completes.
            claimAnimatingEntries.AddRange(entries);
        }
        else
        {
            Singleton<InGameNotificationManager>.Instance.ShowMessage(errorMessage, InGameNotificationManager.MessageColor.Red);
        }
    }

    private List<InboxUIItem> GetVisibleUIEntries(List<InboxEntryRO> entries)
    {
        List<InboxUIItem> ret = new List<InboxUIItem>();
        // Uses the list's Contains on each row's entry to pick the rows showing a claimed entry.
        foreach (InboxUIItem uiEntry in uiEntries)
        {
            if (entries.Contains(uiEntry.Entry))
            {
                ret.Add(uiEntry);
            }
        }
        return ret;
    }

    private void HandleOnAnimationCompleted()
    {
        // Removes the entries, then re-enables scrolling, then re-renders with the shorter list.
        ApiHandleService<InboxService>.Instance.InboxDataList.RemoveRange(claimAnimatingEntries);
		claimAnimatingEntries.Clear();
        scrollRect.enabled = true;
        RenderItems();
    }

    void OnDestroy()
    {
        // Undoes Start: refreshing is allowed again and every handler is unsubscribed.
        ApiHandleService<InboxService>.Instance.AllowRefreshing();
        ApiHandleService<InboxService>.Instance.OnClaimed -= HandleOnClaimed;
        ApiHandleService<InboxService>.Instance.OnRefreshed -= HandleOnRefreshed;
        ApiHandleService<InboxService>.Instance.OnLoadingStatusChanged -= UpdateInboxLoadingSpinner;
        SocialFriendsService.Instance.OnAvatarLoaded -= HandleOnAvatarLoaded;
        animationController.OnAnimationCompleted -= HandleOnAnimationCompleted;
        claimAllButton.onClick.RemoveAllListeners();
    }

    private void InitScrollRect()
	{
        // EntryInstantiated and EntryRemoved bind and unbind rows as the scroll rect creates and
        // recycles them.
        scrollRect.InitLoopScrollSinglePrefab(inboxItemPrefab.name, 20, ApiHandleService<InboxService>.Instance.InboxDataList.Count, EntryInstantiated, EntryRemoved);
    }

    protected void EntryInstantiated(GameObject go)
    {
        InboxUIItem entryButton = go.GetComponent<InboxUIItem>();

        InboxEntryRO data = null;
        // An index past the end of the list gives a null entry, which hides the row.
        if (entryButton.ScrollIndex < ApiHandleService<InboxService>.Instance.InboxDataList.Count)
        {
            data = ApiHandleService<InboxService>.Instance.InboxDataList[entryButton.ScrollIndex];
        }

        entryButton.SetInboxEntry(data);

        animationController.PlayIdle(entryButton);

        // Each row is added only once, even when the scroll rect instantiates the same object
        // again.
        if (!uiEntries.Contains(entryButton))
        {
            uiEntries.Add(entryButton);
        }
    }

    protected void EntryRemoved(GameObject go)
    {
        InboxUIItem entryButton = go.GetComponent<InboxUIItem>();
        // Clearing the entry hides the recycled row before it leaves the tracked list.
        entryButton.SetInboxEntry(null);
        uiEntries.Remove(entryButton);
    }

    public void RenderItems()
    {
        UpdateEmptyInboxBlock();
        scrollRect.UpdateEntriesSource(ApiHandleService<InboxService>.Instance.InboxDataList.Count);
        UpdateClaimAllButton();
    }

    private void UpdateEmptyInboxBlock()
    {
        if (emptyInboxBlock == null)
        {
            return;
        }

        // The empty block shows only when the list is empty and no load is running, so during the
        // first refresh the spinner shows instead.
        bool needShowInboxBlock = ApiHandleService<InboxService>.Instance.InboxDataList.Count == 0 && !ApiHandleService<InboxService>.Instance.Loading;

        if (this.emptyInboxBlock.activeSelf != needShowInboxBlock)
        {
            this.emptyInboxBlock.SetActive(needShowInboxBlock);
        }
    }
}

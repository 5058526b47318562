/*
 * Shows an item's lock state and toggles it on a tap. Init stores the item and wires the button. A
 * tap sends the opposite state through LockItemService, and isSending plus the disabled button
 * block repeated taps until one of the callbacks runs. While the controller is enabled, lock
 * changes from PlayerEventService for the same IUID also refresh it. RefreshItem takes the
 * inventory's copy of the item and redraws.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Lock switch of an item in its dialog: a tap asks the backend for the opposite state; a locked
/// item cannot be sold or consumed.
/// </summary>
public class LockItemController : MonoBehaviour
{
    public Button lockButton;
    public GameObject lockedIcon;
    public GameObject unlockedIcon;
    public Text lockText;

    PlayerItemRO item;
    bool isSending;

    public void Init(PlayerItemRO item)
    {
        this.item = item;
        // Clears earlier listeners, so calling Init again for another item does not stack
        // handlers.
        lockButton.onClick.RemoveAllListeners();
        lockButton.onClick.AddListener(OnLockButton);
        UpdateView();
    }

    void OnEnable()
    {
        CSharpSingleton<PlayerEventService>.Instance.OnItemLockStatusChanged += OnItemLockStatusChanged;
    }

    void OnDisable()
    {
        CSharpSingleton<PlayerEventService>.Instance.OnItemLockStatusChanged -= OnItemLockStatusChanged;
    }

    void OnLockButton()
    {
        if (isSending || item == null)
        {
            return;
        }
        isSending = true;
        lockButton.interactable = false;
        PlayerItemRO.LockType newState = ApiHandleService<LockItemService>.Instance.GetOppositeLockState(item.lockState);
        // The first callback re-reads the item and redraws it. The second only unlocks the button.
        ApiHandleService<LockItemService>.Instance.SetLockState(item, newState, new Action[]
        {
            () =>
            {
                isSending = false;
                lockButton.interactable = true;
                RefreshItem();
            },
            () =>
            {
                isSending = false;
                lockButton.interactable = true;
            }
        });
    }

    void OnItemLockStatusChanged(PlayerItemRO oldItem, PlayerItemRO newItem)
    {
        // Matches by IUID because the event's object need not be the same instance as the held
        // one.
        if (item != null && newItem != null && newItem.IUID == item.IUID)
        {
            RefreshItem();
        }
    }

    /// <summary>
    /// The merged item in the inventory holds the state the backend confirmed.
    /// </summary>
    void RefreshItem()
    {
        PlayerItemRO current = CSharpSingleton<InventoryService>.Instance.GetItem(item.IUID);
        if (current != null)
        {
            // If the inventory has no such item, the old copy is kept but still redrawn.
            item = current;
        }
        UpdateView();
    }

    void UpdateView()
    {
        // A null item is drawn as unlocked.
        bool locked = item != null && item.lockState == PlayerItemRO.LockType.Locked;
        lockedIcon.SetActive(locked);
        unlockedIcon.SetActive(!locked);
        if (lockText != null)
        {
            lockText.text = locked ? Util.GetWord("item_locked", "Locked") : Util.GetWord("item_unlocked", "Unlocked");
        }
    }
}

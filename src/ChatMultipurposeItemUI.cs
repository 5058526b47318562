/*
 * One reusable chat cell that reshapes itself for each kind of message. SetItemType first resets
 * padding, height and every optional part, then turns on the background, padding, height and parts
 * that the kind needs. It also points the ChatEntryUI on the same object at the Text that should
 * get the message. So SetItemType must run before that entry's setup writes messageText.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class ChatMultipurposeItemUI : MonoBehaviour, ILoopScrollable
{
	public ItemType itemType;

    public LayoutElement multipurposeChatItemLayout;
	public Image itemBackground;
	public RectTransform itemWrapperRect;

    public ClanRibbonBadge clanBadge;

	public GameObject messageHeader;
	public Text userNameText;
	public Text clanRoleText;
	public Text timeSentText;
	public Text messageText;

	public Text notificationMessage;

	public ChatEntryJoinCoopButton joinCoopButton;
	public ChatEntryJoinClanButtons joinClanButtons;
	public Text joinMessage;

	public GameObject loadingIcon;

	/// <summary>
	/// Fetched from the same GameObject in SetItemType; its messageText field is redirected for
	/// each item type.
	/// </summary>
	ChatEntryUI chatEntryUI;

	private int scrollIndex;
	public int ScrollIndex => scrollIndex;
	public void ScrollCellIndex(int idx) => scrollIndex = idx;

	/// <summary>
	/// Returns the cell to the collapsed 160 height with no padding and every optional part hidden.
	/// This stops layout left by a previous message from carrying over when the cell is reused.
	/// </summary>
	private void ResetChatItem()
    {
		ResetPadding();
		CollapseChatItem();

		clanBadge.gameObject.SetActive(false);
		joinCoopButton.gameObject.SetActive(false);
		joinClanButtons.gameObject.SetActive(false);

		messageHeader.SetActive(false);
		messageText.gameObject.SetActive(false);
		joinMessage.gameObject.SetActive(false);
		notificationMessage.gameObject.SetActive(false);

	}

	public void SetItemType(ItemType itemType, string message = null)
	{
		ResetChatItem();

		chatEntryUI = GetComponent<ChatEntryUI>();

		// Without a ChatEntryUI, the cell stays in its reset state and no background is set.
		if (chatEntryUI == null)
		{
			return;
		}

		switch (itemType)
		{
			case ItemType.CURRENT_USER:
				SetBackground("our_chat_box");
				AddPaddingToRightSide();

				messageHeader.SetActive(true);
				messageText.gameObject.SetActive(true);
				chatEntryUI.messageText = messageText;

				break;

			case ItemType.USER:
				messageHeader.SetActive(true);
				messageText.gameObject.SetActive(true);
				chatEntryUI.messageText = messageText;

				AddPaddingToLeftSide();
				SetBackground("their_chat_box");

				break;

			case ItemType.CHANGED_ROLE:
				notificationMessage.gameObject.SetActive(true);
				chatEntryUI.messageText = notificationMessage;
				// Only the exact value "clan_chat_promotion" gives green; any other value, null
				// included, gives red.
				if (message == "clan_chat_promotion")
				{
					SetBackground("green_chat_box");
				}
				else
				{
					SetBackground("red_chat_box");
				}

				break;

			case ItemType.JOIN_IMMEDIATE:
			case ItemType.JOIN_ACCEPTED:
				SetBackground("blue_chat_box");
				notificationMessage.gameObject.SetActive(true);
				chatEntryUI.messageText = notificationMessage;

				break;

			case ItemType.REJECT:
			case ItemType.LEAVE:
			case ItemType.KICK_OUT:
				SetBackground("red_chat_box");
				notificationMessage.gameObject.SetActive(true);
				chatEntryUI.messageText = notificationMessage;

				break;

			// Both invite kinds share the 248 height, side padding, badge and join text. They
			// differ only in which button group is shown.
			case ItemType.JOIN:
			case ItemType.JOIN_COOP_ROOM:
				SetBackground("invite_chat_box");
				ExpandChatItem();
				AddPaddingToSides();

                clanBadge.gameObject.SetActive(true);
				joinMessage.gameObject.SetActive(true);
				chatEntryUI.messageText = joinMessage;

				if (itemType == ItemType.JOIN_COOP_ROOM)
				{
					joinCoopButton.gameObject.SetActive(true);
				}

				if (itemType == ItemType.JOIN)
				{
					joinClanButtons.gameObject.SetActive(true);
				}

				break;

		}
	}

	private void ResetPadding()
	{
		itemWrapperRect.sizeDelta = Vector2.zero;
		itemWrapperRect.anchoredPosition = Vector2.zero;
	}

	private void AddPaddingToRightSide()
	{
		// The width shrinks by 36 and the wrapper shifts 18 left, so with a centred pivot there is
		// a 36 gap on the right and none on the left.
		itemWrapperRect.sizeDelta = new Vector2(-36f, 0f);
		itemWrapperRect.anchoredPosition = new Vector2(-18f, 0f);
	}

	private void AddPaddingToLeftSide()
	{
		itemWrapperRect.sizeDelta = new Vector2(-36f, 0f);
		// This mirrors the right-side padding: the same 36 shrink, moved 18 right, leaves the gap
		// on the left.
		itemWrapperRect.anchoredPosition = new Vector2(18f, 0f);
	}

	private void AddPaddingToSides()
	{
		// The width shrinks by 52 with no shift, which gives 26 on each side with a centred pivot;
		// ResetPadding has already zeroed the position.
		itemWrapperRect.sizeDelta = new Vector2(-52f, 0f);
	}

	private void SetBackground(string sprite)
    {
		itemBackground.sprite = SpriteManager.Instance.GetImage(sprite, true);
    }

	private void ExpandChatItem()
    {
		// Invite cells need room for the badge and the buttons, so the layout element keeps them
		// at least 248 tall.
		multipurposeChatItemLayout.minHeight = 248f;
    }

	private void CollapseChatItem()
	{
		multipurposeChatItemLayout.minHeight = 160f;
	}
}

/*
 * Base for inventory slot buttons that draws a SelectableItemTO as an icon with a caption or
 * stars, a stack amount and a lock icon, and greys the slot out when it is checked or disabled.
 * Awake records the title offset, the title and button colors and each sprite's color so
 * UpdateBlackFade can restore them later. Assigning an item through SetItem or SetSelectableItem
 * calls UpdateGraphic, which hides the slot when isButtonInvisible is set and otherwise calls the
 * subclass UpdateText, then UpdateAmount and UpdateLockIcon. ScrollIndex keeps the cell index
 * passed in through ScrollCellIndex.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public abstract class BaseInventoryEntryButton : ImageDialogButton, ILoopScrollable
{
	/// <summary>
	/// Cast to CharacterSortingOptions by InventoryEntryButton.UpdateText to choose between stars,
	/// the max-level label and a caption.
	/// </summary>
	[HideInInspector]
	public int sortingType;
	/// <summary>
	/// When true, UpdateGraphic hides the slot background and returns before drawing anything else.
	/// </summary>
	[HideInInspector]
	public bool isButtonInvisible;

	public Animator animator;
	public Image slotBG;
	public GameObject checkmarkObject;
	public GameObject selectedFrame;
	public GameObject disableObject;
	public Text amount;
	public Text maxLevelText;
	public Text centerText;
	public GameObject titleObject;
	public Image levelBackground;
	public bool centerLevel;
	protected RectTransform titleRect;
	protected Vector2 titleInitialOffset;
	protected Color initialTextColor;
	protected Color initialButtonColor;

	[SerializeField]
		public SelectableItemTO Item;
	public GameObject lockIcon;

	public bool hideInfoIcon = false;
	public bool hideInfo = false;

	public Image[] allSprites;
	/// <summary>
	/// Overwritten in Awake with one entry per allSprites element, so index i always holds the
	/// starting color of allSprites[i].
	/// </summary>
	public Color[] initialColors;
	public Color  disabledSpriteColor;

	public GameObject starContainer;
	public GameObject[] stars;

	private int scrollIndex;
	protected abstract void UpdateText();

	public float titleOffset = 14;

	public int ScrollIndex
	{
		get { return scrollIndex; }
	}

	public void ScrollCellIndex(int idx)
	{
		this.scrollIndex = idx;
	}

	/// <summary>
	/// Must run before UpdateBlackFade or SetTitleOffset, because both read the values captured
	/// here.
	/// </summary>
	void Awake()
	{
		
		titleRect = title.GetComponent<RectTransform>();
		titleInitialOffset = titleRect.offsetMin;
		initialTextColor = title.color;
		initialButtonColor = button.colors.normalColor;

		initialColors = new Color[allSprites.Length];
		for (int i = 0; i < allSprites.Length; i++)
			initialColors [i] = allSprites [i].color;
	}

	public void SetCenterText(string text)
	{
		centerText.text = text;
	}

	public void HideLevelBackground()
	{
		levelBackground.enabled = false;
	}

	/// <summary>
	/// A checked slot is drawn with the same dimmed colors as a disabled one.
	/// </summary>
	public void SetCheckmark(bool check)
	{
		if (checkmarkObject.activeSelf != check)
		{
			checkmarkObject.SetActive(check);
		}
		UpdateBlackFade();
	}

	public void SetSelected(bool selected)
	{
		if (selectedFrame.activeSelf != selected)
		{
			selectedFrame.SetActive(selected);
		}
	}

	public void SetDisable(bool disable)
	{
		if (disableObject.activeSelf != disable)
		{
			disableObject.SetActive(disable);
		}
		// Turning off the Button component makes a disabled slot unclickable as well as dimmed.
		button.enabled = !disable;
		UpdateBlackFade();
	}

	/// <summary>
	/// The original colors come back only when neither the disable overlay nor the checkmark is
	/// active; otherwise every sprite, the title and the button's normal color all take
	/// disabledSpriteColor.
	/// </summary>
	void UpdateBlackFade()
	{
		bool shouldHighlight = !disableObject.activeSelf && !checkmarkObject.activeSelf;

		for (int i = 0;i < allSprites.Length;i++)
		{		
			if(shouldHighlight)
			{
				allSprites[i].color = initialColors[i];
			}else{
				allSprites[i].color = disabledSpriteColor;
			}
		}

		if (shouldHighlight)
		{
			title.color = initialTextColor;

			var colors = button.colors;
			colors.normalColor = initialButtonColor;
			button.colors = colors;
		}
		else
		{
			title.color = disabledSpriteColor;

			var colors = button.colors;
			colors.normalColor = disabledSpriteColor;
			button.colors = colors;
		}
	}

	public void MakeUnclickable()
	{
		button.enabled = false;
	}

	void UpdateLockIcon()
	{
		// The lock icon shows only for a locked item while hideInfoIcon is false.
		bool isLock = Item != null && Item.item.lockState == PlayerItemRO.LockType.Locked;
		bool isShowLockIcon = !hideInfoIcon && isLock;

		if (lockIcon.activeSelf != isShowLockIcon)
		{
			lockIcon.SetActive(isShowLockIcon);
		}
	}

	public virtual void UpdateGraphic ()
	{
		UpdateButtonVisibility();
		if (isButtonInvisible)
		{
			return;
		}
		// Stars and title start hidden; UpdateText turns one of them back on through ShowStars or
		// SetTitle.
		starContainer.SetActive (false);
		titleObject.SetActive(false);
		if (Item == null)
		{
			SetImage(null);
			titleObject.SetActive(false);
			maxLevelText.gameObject.SetActive(false);
		}
		else
		{
			SetImage(this.Item.item.itemInfo.src);
			// centerLevel centers the caption; otherwise it is left aligned and shifted right by
			// titleOffset.
			if (centerLevel)
			{
				title.alignment = TextAnchor.MiddleCenter;
			}
			else
			{
				title.alignment = TextAnchor.MiddleLeft;
				SetTitleOffset();
			}

			UpdateText();
		}

		UpdateAmount();

		UpdateLockIcon();
	}

	protected virtual void UpdateButtonVisibility()
	{
		if (isButtonInvisible)
		{
			if (slotBG.gameObject.activeSelf)
			{
				slotBG.gameObject.SetActive(false);
			}
		}
		else
		{
			if (!slotBG.gameObject.activeSelf)
			{
				slotBG.gameObject.SetActive(true);
			}
		}
	}

	/// <summary>
	/// UpdateGraphic hides the title object first, so setting a caption must make it visible again.
	/// </summary>
	public override void SetTitle (string title)
	{
		titleObject.SetActive(true);
		base.SetTitle (title);
	}

	/// <summary>
	/// The item's own star count replaces starAmount when the item has info; with 3 stars and five
	/// star objects, indexes 0 to 2 are shown and 3 and 4 hidden. The title is hidden because the
	/// stars take its place.
	/// </summary>
	public void ShowStars(int starAmount = 0)
	{
		if (stars == null){
			return;
		}

		int star = starAmount;

		if (Item != null && Item.item.itemInfo != null)
			star = Item.item.itemInfo.stars;

		for (int i = 0; i < stars.Length; i++) 
		{
			GameObject starObj = stars[i];
			bool active = (i < star);
			starObj.SetActive(active);
		}
		starContainer.SetActive (true);
		titleObject.SetActive (false);
	}

	/// <summary>
	/// Starts from the offset captured in Awake, so repeated calls do not add up: an initial x of 5
	/// with titleOffset 14 gives 19 every time.
	/// </summary>
	protected void SetTitleOffset()
	{
		var offset = titleInitialOffset;
		offset.x += titleOffset;
		titleRect.offsetMin = offset;
	}

	public void StartShakeAnimation()
	{
		animator.SetBool("isShake", true);
		SetRandomAnimationTime();
	}
	
	public void StopShakeAnimation()
	{
		animator.SetBool("isShake", false);
	}

	public void SetSelectableItem(SelectableItemTO item)
	{
		Item = item;
		UpdateGraphic ();
	}

	/// <summary>
	/// A null item empties the slot; otherwise the item is wrapped in a new cell whose amount
	/// starts at the item's own amount.
	/// </summary>
	public void SetItem(PlayerItemRO item)
	{
		if (item == null)
		{
			this.Item = null;
		}
		else
		{
			this.Item = new SelectableItemTO(item);
		}
		UpdateGraphic ();
	}

	void SetRandomAnimationTime()
	{
		StartCoroutine(RandomAnimationRoutine());
	}

	IEnumerator RandomAnimationRoutine()
	{
		yield return new WaitForSeconds(0.2f);
			// After 0.2 seconds the current state on layer 0 restarts at a random normalized time
			// between 0 and 0.9, so buttons that start shaking together do not move in step.
			animator.Play(animator.GetCurrentAnimatorStateInfo(0).shortNameHash, 0, Util.GetRandomRange(0.0f, 0.9f));
	}

	void UpdateAmount()
	{
		if (amount == null)
			return;
		// The amount appears only for stackable items with more than one in the cell; a stack of 1
		// shows no number.
		if (Item != null && amount != null && Item.item.itemInfo.IsStackable() &&  Item.amount > 1)
		{
			amount.gameObject.SetActive(true);
			amount.text = Item.amount.ToString();
		} else {
			amount.gameObject.SetActive(false);
		}
	}
}

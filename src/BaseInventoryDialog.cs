/*
 * Shared base for inventory dialogs: a grid of item buttons, an optional sell controller, a
 * context menu, and a front overlay that lifts a chosen button above a black backdrop. The first
 * Showing builds the components through the abstract InitComponents, for which
 * InitBaseComponents<T> and InitFrontSelectedItemButton<T> are the helpers; later showings only
 * re-render the grid and reset the state. Grid render events resize the background, and grid
 * button actions go to HandleOnListButtonAction. Tapping the backdrop or the front button closes
 * the overlay and returns to Idle. OnDestroy detaches the handlers that InitBaseComponents and
 * InitContextMenu attached.
 */
using UnityEngine;

public abstract class BaseInventoryDialog : LondonBaseDarkDialog
{
    public enum DialogState
    {
        Idle,
        Switching,
        Selling
    }

    public bool IsSelling
    {
        get { return this.dialogState == DialogState.Selling; }
    }

    [Header("General")]
    public LoopVerticalScrollRect scroller;
    public Transform frontUIContainer;
    public UnityEngine.UI.Button blackBackground;
    public InventorySorting sorting;
    public Transform contextMenuContainer;

    [Header("Controller")]
    public BaseInventorySellController sellController;

    [Header("Grid")]
    public GameObject itemGrid;
    public RectTransform itemGridBackground;
    /// <summary>
    /// Added below the scroller's total content height when the grid background is resized.
    /// </summary>
    public float itemGridBottomPadding;

    [Header("Prefab")]
    public InventoryButtonContextMenu contextMenuPrefab;

    /// <summary>
    /// Read by IsSelling and HandleOnBackgroundTap; this class only reads it and never assigns it.
    /// </summary>
    protected DialogState dialogState;
    /// <summary>
    /// Captured once from the background's height and used as the floor in
    /// UpdateItemGridListBackgroundSize, so the background never shrinks below its designed size.
    /// </summary>
    protected float itemGridInitialHeight;
    /// <summary>
    /// Set after the first setup in Showing, so InitComponents runs once per dialog instance; if
    /// setup throws, it stays false and the next Showing tries again.
    /// </summary>
    protected bool initialized;
    /// <summary>
    /// While true, background taps are ignored; this class only reads it.
    /// </summary>
    protected bool animating;
    protected InventoryEntryButton frontSelectedItemButton;
    protected InventoryButtonContextMenu contextMenu;
    private InventoryRequestManager requestManager = new InventoryRequestManager();

    public InventoryRequestManager RequestManager { get { return this.requestManager; } }

    public BaseInventoryGridView InventoryItemGrid
    {
        get;
        private set;
    }

    public override void InitializeDialog()
    {
        // These flags are set before base.InitializeDialog runs, so any read of them during the
        // base setup already sees true.
        disableYButton = true;
        disableNButton = true;
        disableCButton = true;
        disableQuestionButton = true;
        
        base.InitializeDialog();
        SetOnShowingAction(() =>
        {
        });
    }

    protected override void Showing()
    {
        base.Showing();
        // The first showing builds everything and starts with the overlay hidden and the state
        // Idle; later showings go through RefreshDialog instead.
        if (initialized)
        {
            RefreshDialog();
        }
        else
        {
            InitComponents();
            CloseFrontOverlay();
            ChangeDialogState(DialogState.Idle);
            initialized = true;
        }
    }

    abstract protected void InitComponents();

    protected void InitBaseComponents<T>() where T : BaseInventoryGridView
    {
        // Created first because every later step in this method uses InventoryItemGrid.
        InventoryItemGrid = BaseInventoryGridView.CreateNew<T>(this.transform);

        if (itemGridBackground != null)
        {
            // The height is recorded and the resize handler subscribed only when a background
            // exists; OnDestroy unsubscribes under the same condition.
            this.itemGridInitialHeight = itemGridBackground.GetHeight();
            InventoryItemGrid.OnRender += UpdateItemGridListBackgroundSize;
        }

        InventoryItemGrid.OnButtonAction += HandleOnListButtonAction;
        // Handlers are attached before Init, so they are in place for any render or button action
        // from Init onward.
        InventoryItemGrid.Init(scroller, itemGrid);
        InitSorting();

        if (this.blackBackground != null)
        {
            // Clearing the listeners before adding keeps exactly one tap handler on the backdrop.
            this.blackBackground.onClick.RemoveAllListeners();
            this.blackBackground.onClick.AddListener(HandleOnBackgroundTap);
        }

        InitContextMenu();

        // The sell controller is optional and receives this dialog as its owner.
        if (this.sellController != null)
        {
            this.sellController.Init(this);
        }
    }

    abstract protected void HandleOnListButtonAction(InventoryEntryButton entry);

    protected virtual void InitSorting()
    {
        // Default sort is character level, descending; subclasses can override it for other item
        // kinds.
        InventoryItemGrid.InitSorting<CharacterSortingOptions>(this.sorting, CharacterSortingOptions.sort_level, SortingDirection.Descending);
    }

    protected void InitFrontSelectedItemButton<T>(string prefabName) where T : InventoryEntryButton
    {
        // Sized to one grid cell so that, once moved to the original button's position, it covers
        // that button; tapping it acts like tapping the backdrop.
        frontSelectedItemButton = Util.CreatePrefab<T>(prefabName, frontUIContainer);

        var rect = frontSelectedItemButton.GetComponent<RectTransform>();
        rect.SetWidth(scroller.Grid.cellSize.x);
        rect.SetHeight(scroller.Grid.cellSize.y);
        frontSelectedItemButton.button.onClick.RemoveAllListeners();
        frontSelectedItemButton.button.onClick.AddListener(HandleOnBackgroundTap);
    }

    private void InitContextMenu()
    {
        // Created at most once; a missing prefab or container leaves contextMenu null, which
        // OnDestroy tolerates.
        if (this.contextMenu != null)
        {
            return;
        }

        if (this.contextMenuPrefab == null || this.contextMenuContainer == null)
        {
            return;
        }

        this.contextMenu = Util.CreatePrefab(this.contextMenuPrefab, this.contextMenuContainer, false);
        this.contextMenu.OpenInfoEvent += OpenInfoDialog;
        this.contextMenu.SwitchCharacterEvent += StartSwitchCharacter;
        this.contextMenu.SetLeaderEvent += SetLeader;
    }

    protected void UpdateItemGridListBackgroundSize()
    {
        // Example: content height 800 plus padding 40 gives 840, but with an initial height of
        // 1000 the background stays at 1000.
        var totalHeight = scroller.GetTotalHeight() + itemGridBottomPadding;
        totalHeight = Mathf.Max(totalHeight, itemGridInitialHeight);

        this.itemGridBackground.SetHeight(totalHeight);
    }

    protected virtual void CloseFrontOverlay()
    {
        if (this.blackBackground != null)
        {
            this.blackBackground.gameObject.SetActive(false);
        }

        if (this.frontUIContainer != null)
        {
            this.frontUIContainer.gameObject.SetActive(false);
        }
    }

    protected void ShowFrontSelectedItemButton(InventoryEntryButton originalButton)
    {
        // Unlike CloseFrontOverlay, this requires blackBackground, frontUIContainer and the front
        // button to be non-null, so InitFrontSelectedItemButton must have run.
        this.blackBackground.gameObject.SetActive(true);
        this.frontUIContainer.gameObject.SetActive(true);

        frontSelectedItemButton.sortingType = sorting.CurrentSortingTypeInt;
        frontSelectedItemButton.hideInfoIcon = originalButton.hideInfoIcon;
        frontSelectedItemButton.SetSelectableItem(originalButton.Item);
        frontSelectedItemButton.transform.position = originalButton.transform.position;

        // Party and leader icon flags are copied only when both buttons are CharacterButton.
        if (originalButton is CharacterButton && frontSelectedItemButton is CharacterButton)
        {
            CharacterButton originalCharactButton = originalButton as CharacterButton;
            CharacterButton frontCharactButton = frontSelectedItemButton as CharacterButton;
            frontCharactButton.hidePartyIcon = originalCharactButton.hidePartyIcon;
            frontCharactButton.hideLeaderIcon = originalCharactButton.hideLeaderIcon;
        }
    }

    /// <summary>
    /// The sell controller is optional, as in InitBaseComponents.
    /// </summary>
    public void RefreshDialog()
    {
        // Re-renders the grid, then resets to Idle, then leaves sell mode.
        InventoryItemGrid.RenderItemList();
        this.ChangeDialogState(DialogState.Idle);
        if (this.sellController != null) this.sellController.EndSellMode();
    }

    public abstract void ChangeDialogState(DialogState dialogState);

    protected void UpdateButtonsGraphic(string iuid)
    {
        // Linear search by IUID that skips buttons with no item; only the first match is redrawn,
        // and an unknown id changes nothing.
        foreach (InventoryEntryButton entryButton in InventoryItemGrid.ItemButtons)
        {
            if (entryButton.Item == null) continue;

            if (entryButton.Item.item.IUID == iuid)
            {
                entryButton.UpdateGraphic();
                break;
            }
        }
    }

    protected void HandleOnBackgroundTap()
    {
        // Taps during an animation are dropped entirely, leaving the overlay open.
        if (animating)
        {
            return;
        }

        CloseFrontOverlay();
        // ChangeDialogState runs only when the dialog is leaving a non-Idle state.
        if (this.dialogState != DialogState.Idle)
        {
            ChangeDialogState(DialogState.Idle);
        }
    }

    /// <summary>
    /// Empty hooks for the context-menu events wired in InitContextMenu; subclasses override them.
    /// </summary>
    virtual protected void OpenInfoDialog()
    {
    }

    virtual protected void StartSwitchCharacter()
    {
    }

    virtual protected void SetLeader()
    {
    }

    virtual protected void OnDestroy()
    {
        // InventoryItemGrid is still null if the dialog was never shown, so nothing was
        // subscribed.
        if (InventoryItemGrid != null)
        {
            if (itemGridBackground != null)
            {
                InventoryItemGrid.OnRender -= UpdateItemGridListBackgroundSize;
            }

            InventoryItemGrid.OnButtonAction -= HandleOnListButtonAction;
        }

        if (this.contextMenu != null)
        {
            this.contextMenu.OpenInfoEvent -= OpenInfoDialog;
            this.contextMenu.SwitchCharacterEvent -= StartSwitchCharacter;
            this.contextMenu.SetLeaderEvent -= SetLeader;
        }
    }
}

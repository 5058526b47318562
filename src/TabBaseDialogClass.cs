/*
 * Runs a dialog whose body is switched among TabContent pages by a row of buttons.
 * InitializeDialog can build one button per TabContent prefab. SetInitialTab then instantiates a
 * page per prefab, wires each button to ChangeTab with its position, and opens the chosen tab
 * once. ChangeTab pairs pages and buttons by list position, hides the old page, shows the new one
 * and moves the buttons between the foreground and background containers. A running count of
 * visible buttons hides the button row when one or fewer remain.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Класс окна с табами.
/// По сути набор табов представляет из себя набор TabContent'ов,
/// логика которых переключается по нажатию кнопок на subheader'е
/// </summary>
public abstract class TabBaseDialogClass : InfinityBaseDialogClass
{

    [Header("Tabs Parameters")]
    public bool blockAutomaticTitleChange;

    public List<Button> tabButtons;
    public List<TabContent> tabContentPrefabs;

    public Transform tabContentParent;

    public GameObject tabButtonsPrefab;

    public Transform foregroundTabContainer;
    public Transform backgroundTabContainer;

    /// <summary>
    /// Pages are keyed by their runtime type, so a second prefab of the same class replaces the
    /// first entry.
    /// </summary>
    protected Dictionary<System.Type, TabContent> tabs = new Dictionary<System.Type, TabContent>();
    /// <summary>
    /// -1 means no tab has been opened yet, so ChangeTab skips hiding a previous page and button.
    /// </summary>
    protected int currentTabIndex = -1;

    private TabContent currentTab;
    private bool tabIsInitialized;

    private int numberOfActiveTabButtons;

    public TabContent CurrentTab
    {
        get { return currentTab; }
    }

    public override void InitializeDialog()
    {
        base.InitializeDialog();

        if (tabButtons == null) {
            tabButtons = new List<Button>();
        }

        // Buttons are generated only when a prefab is set; otherwise the tabButtons list is used
        // as assigned.
        if (tabButtonsPrefab != null) {
            EraseList(tabButtonsContainer.transform);
            tabButtons.Clear();

            for (int buttonIndex = 0; buttonIndex < tabContentPrefabs.Count; buttonIndex++) {
                Button temporaryButton = tabContentPrefabs [buttonIndex].CreateTabButton(tabButtonsPrefab, tabButtonsContainer.transform);
                tabButtons.Add(temporaryButton);
                numberOfActiveTabButtons++;
            }
            CheckForSingleTabButton();
        }
    }

    protected virtual void TabChanged(TabContent newTab)
    {
        
    }

    /// <summary>
    /// Returns false when index is already current. An out-of-range index falls back to 0: for
    /// example, 5 with three pages opens page 0. TabShown runs before the page is activated, and
    /// TabChanged runs last, after the buttons are moved.
    /// </summary>
    protected virtual bool ChangeTab(int index)
    {
        if (index == currentTabIndex) {
            return false;
        }

        if (index >= tabs.Count || index < 0) {
            index = 0;
        }

        // Pages are found by position in this list and buttons by the same position in tabButtons.
        // Null prefabs make no page, so tabs.Count can be below the button count.
        List<TabContent> tabList = tabs.Values.ToList();
            
        Button underButton = null;

        if (currentTabIndex >= 0) {
            if (tabList [currentTabIndex] != null) {
                tabList [currentTabIndex].gameObject.SetActive(false);
            }
            tabButtons [currentTabIndex].interactable = true;
            underButton = tabButtons [currentTabIndex];
        }

        if (title != null && !blockAutomaticTitleChange) {
            title.text = tabList [index].GetTabTitle();
        }

        tabButtons [index].interactable = false;

        Button overButton = tabButtons [index];
            
        currentTabIndex = index;

        if (tabList [currentTabIndex] != null) {
            tabList [currentTabIndex].TabShown();
            tabList [currentTabIndex].gameObject.SetActive(true);
        }

        currentTab = tabList [currentTabIndex];

        // SetParent keeps world positions, so buttons change container without moving on screen.
        if (underButton != null && backgroundTabContainer != null) {
            underButton.transform.SetParent(backgroundTabContainer, true);
        }

        if (overButton != null && foregroundTabContainer != null) {
            overButton.transform.SetParent(foregroundTabContainer, true);
        }

        TabChanged(currentTab);
        return true;
    }

    public void HideButtons(params int[] indexes)
    {
        ConsoleLog.Log(">>> hide buttons!" + indexes);

        // Each index lowers the active count once, so passing the same index twice lowers it
        // twice.
        for (int buttonIndex = 0; buttonIndex < indexes.Length; buttonIndex++) {
            tabButtons [indexes [buttonIndex]].gameObject.SetActive(false);
            numberOfActiveTabButtons--;
        }

        CheckForSingleTabButton();
    }

    public void ShowAllButtons()
    {
        // This resets the count and re-shows the generated buttons' container hidden by
        // CheckForSingleTabButton, unless only one button remains.
        numberOfActiveTabButtons = tabButtons.Count;
        if (tabButtonsPrefab != null) {
            tabButtonsContainer.gameObject.SetActive(true);
        }
        CheckForSingleTabButton();

        for (int buttonIndex = 0; buttonIndex < tabButtons.Count; buttonIndex++) {
            tabButtons [buttonIndex].gameObject.SetActive(true);
        }
    }

    public virtual void InitializeTabDialog()
    {
        for (int tabIndex = 0; tabIndex < tabContentPrefabs.Count; tabIndex++) {
            // A copy of the loop variable is captured so that each button's callback keeps its own
            // index rather than the value left after the loop.
            int index = tabIndex;

            SetButton(tabButtons [tabIndex],
                      () => {
                          ChangeTab(index);
                      },
                tabContentPrefabs [tabIndex] != null ? tabContentPrefabs [tabIndex].GetTabTitle() : null);
                
            if (tabContentPrefabs [tabIndex] != null) {
                // Each page is parented under tabContentParent, scaled to one and fitted to it,
                // then kept inactive until ChangeTab shows it.
                TabContent newTab = Instantiate(tabContentPrefabs [tabIndex]) as TabContent;

                newTab.dialogSet = dialogSet;
                newTab.dialog = this;

                newTab.transform.SetParent(tabContentParent);
                newTab.transform.localScale = Vector3.one;
                FitToParent(newTab.GetComponent<RectTransform>());

                tabs [newTab.GetType()] = newTab;

                newTab.gameObject.SetActive(false);
            }
        }
    }

    protected T GetTab<T>() where T: TabContent
    {
        // The lookup is by exact type, so T must be the page's own class, not a base class of it.
        if (tabs.ContainsKey(typeof(T))) {
            return (T)tabs [typeof(T)];
        }

        return null;
    }

    /// <summary>
    /// Builds the pages and opens the tab only on the first call; later calls do nothing, even with
    /// another index.
    /// </summary>
    public void SetInitialTab(int index)
    {
        if (!tabIsInitialized) {                      
            InitializeTabDialog();
            ChangeTab(index);
            tabIsInitialized = true;
        }

    }

    private void CheckForSingleTabButton()
    {
        // This only hides the row; ShowAllButtons is what turns it back on.
        if (numberOfActiveTabButtons <= 1 && tabButtonsPrefab != null) {
            tabButtonsContainer.gameObject.SetActive(false);
        }
    }
}

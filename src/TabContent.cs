/*
 * A page shown inside a tab dialog that can also create and fill its own tab button from its title
 * and sprite.
 */
using UnityEngine;
using UnityEngine.UI;

public class TabContent : InfinityFrameDialog
{
    public string tabTitle;
    public Sprite buttonImage;
    public bool showFooter;
    [HideInInspector]
    public InfinityBaseDialogClass dialog;

    public virtual Button CreateTabButton(GameObject buttonPrefab, Transform parent)
    {
        Button newButton = Util.CreatePrefab<Button>(buttonPrefab, parent);

        SetButtonFields(newButton);

        return newButton;
    }

    public virtual void SetButtonFields(Button newBUtton)
    {
        TabButton tabButton = newBUtton.GetComponent<TabButton>();

        // Requires a TabButton with text and icon on the button. The label uses the same
        // Util.GetWord lookup as GetTabTitle, so the button and the dialog title agree.
        tabButton.tabText.text = Util.GetWord(tabTitle, tabTitle);
        tabButton.icon.sprite = buttonImage;
    }

    public string GetTabTitle()
    {
        return Util.GetWord(tabTitle, tabTitle);
    }

    public virtual void TabShown()
    {
    }
}

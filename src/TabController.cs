/*
 * Keeps one selected TabButton out of a list. Awake gives every non-null button OnTabButton as its
 * handler and selects the first. Each selection selects the chosen button, unselects the others
 * and raises OnTabChanged.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TabController : MonoBehaviour
{
    public List<TabButton> tabButtons;
    private TabButton currentButton;

    public event Action OnTabChanged;

    public TabButton CurrentButton
    {
        get { return currentButton; }
    }

    void Awake()
    {
        if (tabButtons == null) {
            tabButtons = new List<TabButton>();   
        }

        foreach (TabButton button in tabButtons) {
            if (button == null) {
                continue;
            }

            // Null entries are skipped here and in SelectButton's loop.
            button.Init(OnTabButton);
        }

        // If entry 0 is null, SelectButton gets null, which equals the starting currentButton, so
        // nothing is selected.
        SelectButtonByIndex(0);
    }

    private void SelectButtonByIndex(int newIndex)
    {
        // Indexes at or past the count are ignored, so an empty list selects nothing.
        if (newIndex >= tabButtons.Count) {
            return;
        }

        TabButton selectingButton = tabButtons[newIndex];
        SelectButton(selectingButton);
    }

    private void SelectButton(TabButton selectingButton)
    {
        if (currentButton == selectingButton) {
            return;
        }

        foreach (TabButton button in tabButtons) {
            if (button == null) {
                continue;
            }

            if (button == selectingButton) {
                button.Select();
            } else {
                button.Unselect();
            }
        }

        currentButton = selectingButton;

        if (OnTabChanged != null) {
            OnTabChanged();
        }
    }

    private void OnTabButton(TabButton selectingButton)
    {
        SelectButton(selectingButton);
    }


}

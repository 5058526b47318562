/*
 * Gives one tab button a selected and an unselected look by swapping pivots, icon position, and
 * text and icon colors. Init records the starting values as the unselected look and stores the
 * handler. Select and Unselect flip the state, restyle through UpdatePosition and toggle an
 * optional content object, and only Select reports to the handler. Repeating Select or Unselect in
 * the same state does nothing.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class TabButton : MonoBehaviour
{
    public Button tabButton;
    public Text tabText;
    public Image icon;


    public Vector2 selectedPivotOffset;
    public Vector2 selectedTextPivot;
    public Vector2 selectedIconPivot;
    public Vector2 selectedIconPosition;
    public Color selectedTextColor;
    public Color selectedIconColor;

    public GameObject associatedContent;

    /// <summary>
    /// When true, only colors change between states; pivots and the icon position stay as they are.
    /// </summary>
    public bool lockPivot;

    [SerializeField] int tabIndex;

    private Action<TabButton> actionHandler;

    private RectTransform rect;
    private RectTransform textRect;
    private RectTransform iconRect;
    private Image iconImage;

    private Vector2 initialPivot;
    private Vector2 initialTextPivot;
    private Vector2 initialIconPivot;
    private Vector2 initialIconPosition;

    private bool initialized;
    private bool selected;

    private Color initialTextColor;
    private Color initialIconColor;

    public int TabIndex
    {
        get {
            return tabIndex;
        }
    }

    /// <summary>
    /// Must run before styling works, since it caches the RectTransforms that UpdatePosition
    /// writes. The closing Unselect returns at once on a fresh button because selected starts
    /// false, so no restyle happens here.
    /// </summary>
    public void Init(Action<TabButton> actionHandler)
    {
        this.actionHandler = actionHandler;

        rect = tabButton.GetComponent<RectTransform>();
        initialPivot = rect.pivot;

        if (icon) {
            iconImage = icon.GetComponent<Image>();
            iconRect = icon.GetComponent<RectTransform>();

            initialIconPivot = iconRect.pivot;
            initialIconPosition = iconRect.anchoredPosition;

            initialIconColor = iconImage.color;
        }

        if (tabText) {
            textRect = tabText.GetComponent<RectTransform>();
            initialTextColor = tabText.color;

            initialTextPivot = textRect.pivot;
        }

        initialized = true;

        Unselect();
    }

    public void Unselect()
    {
        if (!selected) {
            return;
        }

        tabButton.interactable = true;

        selected = false;

        UpdatePosition();

        if (associatedContent != null) {
            associatedContent.SetActive(false);
        }
    }

    public void Select()
    {
        if (selected) {
            return;
        }

        tabButton.interactable = false;

        selected = true;


        UpdatePosition();

        if (associatedContent != null) {
            associatedContent.SetActive(true);
        }

        // With TabController as the handler, this re-enters its SelectButton; the repeated Select
        // on this button returns early because selected is already true.
        if (actionHandler != null) {
            actionHandler(this);
        }
    }

    private void UpdatePosition()
    {
        // Before Init the cached rects are null, so styling is skipped, although the selected flag
        // still changes.
        if (!initialized) {
            return;
        }

        if (!selected) {

            if (!lockPivot) {
                rect.pivot = initialPivot;
            }

            if (tabText) {
                tabText.color = initialTextColor;
            }

            if (!lockPivot && textRect) {
                textRect.pivot = initialTextPivot;
            }

            // The icon color is keyed on iconRect, which Init sets only when an icon exists.
            if (iconRect) {
                iconImage.color = initialIconColor;
            }

            if (!lockPivot && iconRect) {
                iconRect.pivot = initialIconPivot;
                iconRect.anchoredPosition = initialIconPosition;
            }
        } else {
            if (!lockPivot) {
                rect.pivot = selectedPivotOffset;
            }

            if (tabText) {
                tabText.color = selectedTextColor;
            }

            if (!lockPivot && textRect) {
                textRect.pivot = selectedTextPivot;
            }

            if (iconRect) {
                iconImage.color = selectedIconColor;
            }

            if (!lockPivot && iconRect) {
                iconRect.pivot = selectedIconPivot;
                iconRect.anchoredPosition = selectedIconPosition;
            }
        }


    }
}

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Menu of buttons shown next to a list entry. A tap outside its buttons closes it when
/// tapAnywhereToClose is set.
/// </summary>
public class BaseContextMenu : MonoBehaviour
{
    public Button buttonPrefab;
    public bool tapAnywhereToClose = true;

    protected bool destroyed;

    /// <summary>
    /// Puts the menu under parent; subclasses place it against positionReference.
    /// </summary>
    public virtual void SetPosition(RectTransform positionReference, Transform parent)
    {
        transform.SetParent(parent, false);
        transform.localScale = Vector3.one;
    }

    public virtual void DestroyContextMenu(bool tapButton)
    {
        if (destroyed || !tapAnywhereToClose && !tapButton)
        {
            return;
        }
        destroyed = true;
        Destroy(gameObject);
    }

    protected virtual Button InstantiateButton(Button prefab, string text, ButtonCallback callback)
    {
        Button button = Instantiate(prefab, transform, false);
        button.gameObject.SetActive(true);
        button.onClick.RemoveAllListeners();
        button.onClick.AddListener(() => callback());

        Text label = button.GetComponentInChildren<Text>(true);
        if (label != null)
        {
            label.text = text;
        }
        return button;
    }

    int tapFrame = -1;

    void OnEnable()
    {
        tapFrame = -1;
    }

    /// <summary>
    /// A tap closes the menu one frame later, so a tap on one of its buttons is handled (and closes
    /// it as a button tap) first.
    /// </summary>
    void Update()
    {
        if (tapFrame >= 0 && Time.frameCount > tapFrame)
        {
            tapFrame = -1;
            DestroyContextMenu(false);
        }
        if (Input.GetMouseButtonDown(0))
        {
            tapFrame = Time.frameCount;
        }
    }
}

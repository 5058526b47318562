/*
 * Switches a button between an active and an inactive look. SetState stores the flag, then updates
 * the Image sprite and the label text. Each side falls back to what is already shown when its
 * sprite or key is unset. An unconfigured side therefore keeps the current sprite and the label
 * text captured in Awake.
 */
using UnityEngine;
using UnityEngine.UI;

public class ToggleButtonWithoutCheck : MonoBehaviour {
    public Sprite activeSprite;
    public string activeKey;
    public string activeDefault;

    public Sprite inactiveSprite;
    public string inactiveKey;
    public string inactiveDefault;

    public Text label;
    private Image image;
    private string defaultText;

    [SerializeField] private bool isActive = true;

    void Awake() {
        image = GetComponent<Image>();

        if(label != null) {
            // The label's starting text is the fallback whenever the key for the current state is
            // empty.
            defaultText = label.text;
        }
    }

    public void SetState(bool isActive) {
        this.isActive = isActive;

        UpdateButton();
    }

    private void UpdateButton() {
        UpdateButtonImage();
        UpdateButtonLabel();
    }

    private void UpdateButtonImage() {
        if(image == null) {
            return;
        }

        // Starting from the current sprite means a missing sprite for this state leaves the image
        // as it is.
        Sprite sprite = image.sprite;

        if (isActive && activeSprite != null) {
            sprite = activeSprite;
        }else if (!isActive && inactiveSprite != null) {
            sprite = inactiveSprite;
        }

        // Both fields are set because an assigned overrideSprite takes precedence over sprite when
        // drawing.
        image.overrideSprite = sprite;
        image.sprite = sprite;
    }

    private void UpdateButtonLabel() {
        if (label == null) {
            return;
        }

        string labelText = defaultText;

        if (isActive && !string.IsNullOrEmpty(activeKey)) {
            labelText = Util.GetWord(activeKey, activeDefault);
        }else if (!isActive && !string.IsNullOrEmpty(inactiveKey)) {
            labelText = Util.GetWord(inactiveKey, inactiveDefault);
        }

        this.label.text = labelText;
    }
}

/*
 * Action area of an inbox row that shows exactly one of three blocks: an action button, a loader
 * or a proceed message. SetContainerMode records the mode, hides everything, then turns on the
 * block for that mode, so None leaves all of them hidden. Clicks on the action button raise
 * ActionButtonClick with the item held in currentItem at the moment of the click.
 */
using UnityEngine;
using UnityEngine.UI;

public class InboxItemActionBlock : MonoBehaviour {
    public CInboxItem currentItem;

    [Header("Action Button Block")]
    public GameObject actionButtonContainer;
    public Image currencyImage;
    public Text rewardValue;
    public Button actionButton;
    public Text actionTextButton;

    [Header("Loader Block")]
    public GameObject loaderContainer;
    public GameObject loader;

    [Header("Action Proceed Block")]
    public GameObject actionProceedContainer;
    public Text actionProceedText;

    public enum ContainerMode {
        None, ActionButton, Loader, ActionProceed
    }

    [HideInInspector]
    public ContainerMode containerMode = ContainerMode.None;

    public delegate void ClickEventHandler(CInboxItem currentItem);
    public event ClickEventHandler ActionButtonClick;

    void Start() {
        // The listener is added once, in Start. It reads currentItem only when clicked, so the
        // item can be assigned or replaced afterwards.
        actionButton.onClick.AddListener(() => {
            if (ActionButtonClick != null) {
                ActionButtonClick(currentItem);
            }
        });
    }

    public void SetContainerMode(ContainerMode containerMode = ContainerMode.None) {
        this.containerMode = containerMode;
        DisableContainers();
        switch (containerMode) {
        case ContainerMode.ActionButton:
            actionButtonContainer.SetActive(true);
            break;
        case ContainerMode.ActionProceed:
            actionProceedContainer.SetActive(true);
            break;
        case ContainerMode.Loader:
            // The loader object is switched on separately because DisableContainers turns it off
            // along with its container.
            loaderContainer.SetActive(true);
            loader.SetActive(true);
            break;
        }
    }

    void DisableContainers() {
        actionButtonContainer.SetActive(false);
        loaderContainer.SetActive(false);
        actionProceedContainer.SetActive(false);
        loader.SetActive(false);
    }
}

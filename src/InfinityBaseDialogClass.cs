/*
 * A Unity UI dialog that builds its header from a prefab, shows or hides its header and
 * yes/no/cancel parts from inspector flags, wires back and close buttons to the dialog set, and
 * drives an animator through open and close states. CompileDialog must run before InitializeDialog
 * so that RunProperties and the click listeners act on the header's own buttons. Animation events
 * on the clips call AnimationStartToOpen, AnimationEventOpen and AnimationEventClose, which lead
 * into Shown and Closed. A loader modal can also be opened and later backed out through a stored
 * reference.
 */
using UnityEngine;
using UnityEngine.UI;

public class InfinityBaseDialogClass : InfinityDialogAbstractClass
{
    [Header("Yes/No block")]
    public Button yesButton;
    public Button noButton;
    public Button cancelButton;
    public Text yesButtonText;
    public Text noButtonText;
    public Text cancelButtonText;
    public GameObject buttonsContainer;

    [Header("Header block")]
    public Button backButton;
    public Button closeButton;
    public Image headerImage;
    public Button questionButton;
    public Text backButtonText;
    public Text closeButtonText;
    public Text questionButtonText;
    public GameObject titleWrapper;
    public GameObject underTitleWrapper;
    public GameObject aboveTitleWrapper;
    public Text title;
    public GameObject headerBottomBorder;
    public GameObject headerPrefab;
    public GameObject headerContainer;
    public GameObject headerWrapper;
    public GameObject underTitleContentPrefab;
    public GameObject aboveTitleContentPrefab;
    public Text content;
    public GameObject tabButtonsContainer;

    [Header("Dialog properties")]
    public bool disableBackButton;
    public bool disableQuestionButton;
    public bool disableExitButton;
    public bool disableHeaderImage;
    public bool disableUnderTitleWrapper;
    public bool disableAboveTitleWrapper;
    [Tooltip("Disable Yes No Cancel buttons wrapper")]
    public bool disableYCNButtonsContainer;
    public bool disableYButton;
    public bool disableNButton;
    public bool disableCButton;
    public bool disableHeader;
    public bool enableTabButtons;
    [Tooltip("The BackButton will not exist for first dialog in dialog set")]
    public bool disableBackButton1thDialog;

    /// <summary>
    /// Chooses whether the header wrapper is drawn over or under the content container by changing
    /// sibling order; None leaves the hierarchy as it is.
    /// </summary>
    public enum HeaderLayerSetting { None, AboveContent, UnderContent }
    public HeaderLayerSetting headerLayerSetting;
    DialogHeader dialogHeader;
    GameObject underTitleContent;
    GameObject aboveTitleContent;
    InfinityBaseLoaderModal loaderModal;

    protected override void RunProperties()
    {
        base.RunProperties();
        // Each flag only hides its part, and a null reference is skipped, so clearing a flag later
        // does not bring the part back in this pass.
        if(disableBackButton && backButton != null)
        {
            backButton.gameObject.SetActive(false);
        }
        if(disableQuestionButton && questionButton != null)
        {
            questionButton.gameObject.SetActive(false);
        }
        if(disableExitButton && closeButton != null)
        {
            closeButton.gameObject.SetActive(false);
        }
        if(disableHeaderImage && headerImage != null)
        {
            headerImage.gameObject.SetActive(false);
        }
        if (disableUnderTitleWrapper && underTitleWrapper != null)
        {
            underTitleWrapper.gameObject.SetActive(false);
        }
        if (disableAboveTitleWrapper && aboveTitleWrapper != null)
        {
            aboveTitleWrapper.gameObject.SetActive(false);
        }
        if (disableYCNButtonsContainer && buttonsContainer != null)
        {
            buttonsContainer.gameObject.SetActive(false);
        }
        if (disableYButton && yesButton != null)
        {
            yesButton.gameObject.SetActive(false);
        }
        if (disableNButton && noButton != null)
        {
            noButton.gameObject.SetActive(false);
        }
        if (disableCButton && cancelButton != null)
        {
            cancelButton.gameObject.SetActive(false);
        }
        if (disableHeader && headerWrapper != null)
        {
            headerWrapper.gameObject.SetActive(false);
        }
        // Hides the back button when dialogSet reports this dialog as alone in the set, even if
        // disableBackButton is false.
        if (disableBackButton1thDialog && backButton != null && dialogSet.IsDialogAlone())
        {
            backButton.gameObject.SetActive(false);
        }
        if (enableTabButtons && tabButtonsContainer != null)
        {
            tabButtonsContainer.gameObject.SetActive(true);
        }
        // Reordering only happens when header and container share a parent, because sibling
        // indexes are only comparable between siblings; later siblings draw on top.
        if (headerLayerSetting != HeaderLayerSetting.None && headerWrapper != null && container != null && headerWrapper.transform.parent == container.transform.parent)
        {
            switch (headerLayerSetting)
            {
                case HeaderLayerSetting.AboveContent:
                    // Example: header at index 0 and container at 2; the header moves to index 2,
                    // the container shifts to 1, so the header now draws over it.
                    if(headerWrapper.transform.GetSiblingIndex() < container.transform.GetSiblingIndex())
                    {
                        headerWrapper.transform.SetSiblingIndex(container.transform.GetSiblingIndex());
                    }
                    break;
                case HeaderLayerSetting.UnderContent:
                    // Example: header at 3 and container at 1; the header moves to index 1, the
                    // container shifts to 2, so the header now draws beneath it.
                    if(headerWrapper.transform.GetSiblingIndex() > container.transform.GetSiblingIndex())
                    {
                        headerWrapper.transform.SetSiblingIndex(container.transform.GetSiblingIndex());
                    }
                    break;
            }
        }
    }

    public override void CompileDialog()
    {
        base.CompileDialog();
        // The header is instantiated here so its buttons exist before InitializeDialog hides them
        // and adds listeners.
        InitializeHeader();
    }

    public override void InitializeDialog()
    {
        base.InitializeDialog();
        // Properties run before the listeners are added, but a hidden back or close button still
        // gets its listener.
        RunProperties();
        if(backButton != null)
        {
            backButton.onClick.AddListener(() =>
            {
                dialogSet.Back();
            });
        }
        if(closeButton != null)
        {
            closeButton.onClick.AddListener(() =>
            {
                // Closes every dialog in the set rather than stepping back one, passing null to
                // CloseAllDialogs.
                dialogSet.CloseAllDialogs(null);
            });
        }
    }

    void InitializeHeader()
    {
        if (headerContainer != null && headerPrefab != null)
        {
            // The header prefab is instantiated under headerContainer, and the references below
            // overwrite whatever was set in the inspector for these fields.
            DialogHeader dh = Util.CreatePrefab<DialogHeader>(headerPrefab, headerContainer.transform);
            dialogHeader = dh;
            backButton = dh.backButton;
            closeButton = dh.closeButton;
            headerImage = dh.headerImage;
            questionButton = dh.questionButton;
            backButtonText = dh.backButtonText;
            closeButtonText = dh.closeButtonText;
            questionButtonText = dh.questionButtonText;
            titleWrapper = dh.titleWrapper;
            underTitleWrapper = dh.underTitleWrapper;
            aboveTitleWrapper = dh.aboveTitleWrapper;
            title = dh.title;
            headerBottomBorder = dh.bottomBorder;
            FitToParent(dh.GetComponent<RectTransform>());
            // The optional extra content prefabs are placed inside the wrappers taken from the new
            // header, not the inspector's wrappers.
            if(underTitleContentPrefab != null)
            {
                underTitleContent = Util.CreatePrefab(underTitleContentPrefab, underTitleWrapper.transform);
            }
            if(aboveTitleContentPrefab != null)
            {
                aboveTitleContent = Util.CreatePrefab(aboveTitleContentPrefab, aboveTitleWrapper.transform);
            }
        }
    }

    protected override void ShowAnimation()
    {
        if (animator != null)
        {
            // Scale starts almost at zero, so the dialog is not seen at full size until the
            // animator's opening state changes it.
            transform.localScale = new Vector3(0.0001f, 0.0001f, 0);
            // Only the opening flag is set and the other three are cleared, so no earlier close or
            // back state stays active.
            animator.SetBool("IsOpening", true);
            animator.SetBool("IsIddle", false);
            animator.SetBool("IsClosing", false);
            animator.SetBool("IsBacking", false);
        }
    }

    protected override void CloseAnimation()
    {
        if (animator != null)
        {
            // A closeAnim of "back_anim" selects the backing state; any other value selects the
            // closing state.
            if (this.closeAnim == "back_anim")
            {
                animator.SetBool("IsBacking", true);
                animator.SetBool("IsIddle", false);
            }
            else
            {
                animator.SetBool("IsClosing", true);
                animator.SetBool("IsIddle", false);
            }
        }
    }

    /// <summary>
    /// Dialog shown and has opened
    /// </summary>
    protected override void Shown()
    {
        base.Shown();
        if (animator != null)
        {
        }
    }

    // Method of dialog, called when close animation is ended
    public void AnimationEventClose()
    {
        // Hooked as an animation event at the end of the closing clip, so Closed runs only after
        // the clip has played.
        Closed();
    }

    // Method of dialog, called when show (open) animation is ended
    public void AnimationEventOpen()
    {
        Shown();
    }

    /// <summary>
    /// Run actions when starting show (open) animation (at first frame)
    /// </summary>
    public void AnimationStartToOpen()
    {
        // Runs on the first frame of the opening clip, before AnimationEventOpen calls Shown at
        // its end; it does nothing when no action is set.
        if(OnShowingAction != null)
            OnShowingAction();
    }

    /// <summary>
    /// Dialog has closed
    /// </summary>
    public override void Closed()
    {
        base.Closed();
    }

    /// <summary>
    /// Open loading dialog
    /// </summary>
    /// <param name="prefabName">dialog prefab name</param>
    public void OpenLoadingDialog(string prefabName)
    {
        // The reference is kept so CloseLoadingDialog can back it out; opening again replaces it,
        // and only the newest loader is then reachable.
        loaderModal = InfinityBaseLoaderModal.Init(prefabName);
        loaderModal.Show();
    }

    /// <summary>
    /// Close loading dialog
    /// </summary>
    public void CloseLoadingDialog()
    {
        // Does nothing if no loader was opened from this dialog.
        if(loaderModal != null)
        {
            loaderModal.Back();
        }
    }
}

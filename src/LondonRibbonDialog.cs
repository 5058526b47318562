/*
 * A ribbon-style dialog on the "LondonDarkRibbonDialog" layout, which the frame, yes-only, stamina
 * and confirm dialogs reuse through the inherited layoutPrefabName. OpenConfirmationModal builds a
 * titled yes/no modal whose buttons run an optional callback and then close it. RunProperties
 * applies inspector settings after the base setup: it hides the glow, chooses which of the image
 * and text are visible and how the text is aligned, and resets button scale for small sizes.
 */
using UnityEngine;
using UnityEngine.UI;

public class LondonRibbonDialog : InfinityBaseDialogClass
{
    public enum ContentMode
    {
        None,
        Image,
        Text, 
        ImageAndText,
        ImageOnTop
    }

    [Header("Buttons")]
    public GameObject yesButtonContainer;
    public GameObject noButtonContainer;
    public GameObject cancelButtonContainer;
    [Header("Ribbon Dialog")]
    public Image glowContainer;
    [Tooltip("Image or icon near of main text. example: gems")]
	public Image contentImage;
    [Header("Ribbon Dialog Parameters")]
    public bool disableGlow = false;
    [Tooltip("Dialog has a text and image on the left side of the text")]
    public ContentMode contentMode = ContentMode.Text;

    /// <summary>
    /// This is static and shared by the subclasses, which pass it to Init without a field of their
    /// own, so changing it changes the layout for all of them.
    /// </summary>
    public static string layoutPrefabName = "LondonDarkRibbonDialog";

    public static LondonRibbonDialog Init(MainDialogsSet ds, string contentPrefab = "")
    {
        return Init<LondonRibbonDialog>(layoutPrefabName, ds, contentPrefab);
    }

    public static LondonRibbonDialog Init(string contentPrefab = "")
    {
        return Init<LondonRibbonDialog>(layoutPrefabName, contentPrefab);
    }

  /// <summary>
  /// The modal is created without a dialog set. Each callback runs before Back, and a null callback
  /// only closes the modal.
  /// </summary>
  public static void OpenConfirmationModal(string modalText, System.Action yesCallback, System.Action noCallback = null, string title = ""){
    LondonRibbonDialog modalYN = LondonRibbonDialog.Init();
    modalYN.title.text = title;
    modalYN.content.text = modalText;

    modalYN.SetButton(modalYN.yesButton, delegate () {
      if(yesCallback != null){
        yesCallback();
      }
      modalYN.Back();
    }, Util.GetWord("text_button_yes", string.Empty));

    modalYN.SetButton(modalYN.noButton,delegate () {
      if(noCallback != null){
        noCallback();
      }
      modalYN.Back();
    }, Util.GetWord("text_button_no", string.Empty));
    modalYN.Show();
  }

    protected override void RunProperties()
    {
        base.RunProperties();

        if (disableGlow == true && glowContainer != null)
        {
            glowContainer.gameObject.SetActive(false);
        }

        // All three conditions must hold. With ContentMode.None, or with a missing image or text
        // object, visibility and alignment stay as the prefab set them.
        if (contentMode != ContentMode.None && contentImage != null && content != null)
        {
            switch (contentMode)
            {
                case ContentMode.Image:
                    contentImage.gameObject.SetActive(true);
                    content.gameObject.SetActive(false);
                    break;
                case ContentMode.Text:
                    contentImage.gameObject.SetActive(false);
                    content.gameObject.SetActive(true);
                    content.alignment = TextAnchor.MiddleCenter;
                    break;
                // When the image sits beside the text, the text is left-aligned; ImageOnTop also
                // shows both but keeps the text centred.
                case ContentMode.ImageAndText:
                    contentImage.gameObject.SetActive(true);
                    content.gameObject.SetActive(true);
                    content.alignment = TextAnchor.MiddleLeft;
                    break;
                case ContentMode.ImageOnTop:  
                    contentImage.gameObject.SetActive(true);
                    content.gameObject.SetActive(true);
                    content.alignment = TextAnchor.MiddleCenter;
                    break;
            }
        }

        // Only MiddleSmall and Small have a case, and both reset all three button containers to
        // scale 1. Other sizes leave the scale untouched.
        if (dialogSize != DialogSize.None)
        {
            switch (dialogSize)
            {
                case DialogSize.MiddleSmall:
                case DialogSize.Small:
                    yesButtonContainer.GetComponent<RectTransform>().localScale = Vector3.one;
                    noButtonContainer.GetComponent<RectTransform>().localScale = Vector3.one;
                    cancelButtonContainer.GetComponent<RectTransform>().localScale = Vector3.one;
                    break;
            }
        }
    }
}

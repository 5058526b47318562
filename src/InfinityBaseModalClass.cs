/*
 * A lighter modal holding yes/no/cancel buttons, an image and content text. Only the cancel button
 * gets a listener here, stepping the dialog set back one dialog; SetImage loads a sprite by name
 * through SpriteManager.
 */
using UnityEngine;
using UnityEngine.UI;

public class InfinityBaseModalClass : InfinityDialogAbstractClass
{
    public Button yesButton;
    public Button noButton;
    public Button cancelButton;
    public GameObject buttonsContainer;
    public Image image;
    public Text yesButtonText;
    public Text noButtonText;
    public Text cancelButtonText;
    public Text content;

    public override void InitializeDialog()
    {
        if (cancelButton != null)
        {
            cancelButton.onClick.AddListener(() =>
            {
                dialogSet.Back();
            });
        }
    }

    public void SetImage(string sprite)
    {
        image.sprite = SpriteManager.Instance.GetImage(sprite, true);
    }
}

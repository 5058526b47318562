/*
 * Shows a tutorial lesson as a ribbon dialog taken from the tutorial service's dialog set, with
 * background clicks and the cancel and no buttons disabled, and removes it again through that same
 * dialog component.
 */
using UnityEngine;

public class LondonLesson : BaseLesson
{
    public LondonLesson(string name, string title, string description, string okButtonTitle = "")
        : base(name, title, description, okButtonTitle)
    {
    }

    protected override void ShowDialog()
    {
        var dialog = LondonRibbonDialog.Init((MainDialogsSet)ApiHandleService<TutorialService>.Instance.GetDialogSet(), string.Empty);
        dialog.dialogSet.dialogsBackground.interactable = false;
        dialog.disableCButton = true;
        dialog.disableNButton = true;
        dialog.dialogSize = this.dialogSize;
        dialog.contentImage.gameObject.SetActive(false);
        dialog.content.text = description;
        dialog.title.text = title;
        // Only OK-type lessons get a yes button, and that button runs onClose; other types hide
        // the button row and must be closed from outside.
        if (this.lessonType == LessonType.TutorialButton)
        {
            dialog.yesButtonText.text = okButtonTitle;
            dialog.yesButton.onClick.AddListener(() => onClose());
        }
        else
        {
            dialog.disableYCNButtonsContainer = true;
        }
        dialog.Show();
        
        // Once the dialog is shown, it is moved to a local y of 400 and keeps its x.
        dialog.transform.localPosition = new Vector2(dialog.transform.localPosition.x, 400);
        lessonModal = dialog.gameObject;
    }
    public override void DestroyDialog()
    {
        var ribMessageDialog = lessonModal.GetComponent<LondonRibbonDialog>();
        if (ribMessageDialog != null)
        {
            ribMessageDialog.DestroyDialog();
        }
    }
}

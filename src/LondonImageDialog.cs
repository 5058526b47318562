/*
 * Confirm dialog that shows a single image and an OK button, with a title looked up from a
 * localization key supplied through SetTitle. Its controller exposes the sprite name and whether
 * OK is enabled, and each property change copies both onto the view.
 */
using UnityEngine;
using UnityEngine.UI;

public class LondonImageDialog : LondonBaseConfirmDialog
{
    /// <summary>
    /// Empty until SetTitle is called; TitleText looks up this key and falls back to titleDefault.
    /// </summary>
    protected string titleKey = string.Empty;
    protected string titleDefault = string.Empty;

    public Image image;

    protected override string TitleText
    {
        get
        {
            return Util.GetWord(this.titleKey, this.titleDefault);
        }
    }

    public LondonImageDialogController Controller
    {
        get
        {
            return this.controller as LondonImageDialogController;
        }
    }

    public new static LondonImageDialog ShowForResult(MainDialogsSet ds, LondonBaseConfirmDialog.OnConfirmResultHandler resultHandler)
    {
        return LondonBaseConfirmDialog.ShowForResult<LondonImageDialog>(ds, "ImageDialog", resultHandler);
    }

    protected override void Start()
    {
        base.Start();
        // Replaces the yes-button label with the OK text after the base Start has run.
        this.yesButtonText.text = Util.GetWord("text_button_ok", string.Empty);
    }

    public void SetTitle(string key, string defaultTitle)
    {
        this.titleKey = key;
        this.titleDefault = defaultTitle;
    }

    public override void OnPropertyChanged(LondonBaseConfirmDialogController sender)
    {
        this.yesButton.interactable = this.Controller.OKButtonEnabled;

        // The image is swapped only when a name is set and SpriteManager returns a sprite;
        // otherwise the previous image stays.
        if (!string.IsNullOrEmpty(this.Controller.SpriteName))
        {
            Sprite sprite = SpriteManager.Instance.GetImage(this.Controller.SpriteName);
            if (null != sprite)
            {
                this.image.sprite = sprite;
            }
        }
    }
}

/*
 * Offer dialog with an image and an accept button, built from the base dialog layout plus the
 * offer prefab, with or without a dialog set. Pressing accept closes the dialog through Back. If
 * anyone is subscribed, OnClickAcceptOfferButton is raised as the dialog's on-destroy action
 * rather than right away.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class LondonBaseOfferDialog : LondonBaseDialog
{
	public Image image;

    public static string baseOfferDialogPrefab = "BaseOfferDialog";

    public delegate void ClickAcceptOfferButtonHandler();
    public event ClickAcceptOfferButtonHandler OnClickAcceptOfferButton;

	public static LondonBaseOfferDialog Init(MainDialogsSet ds)
	{
        return InfinityDialogAbstractClass.Init<LondonBaseOfferDialog>(LondonBaseDialog.baseDialogLayoutPrefabName, ds, baseOfferDialogPrefab);
	}

	public static LondonBaseOfferDialog Init()
	{
		return InfinityDialogAbstractClass.Init<LondonBaseOfferDialog>(LondonBaseDialog.baseDialogLayoutPrefabName, baseOfferDialogPrefab);
	}

	public override void InitializeDialog()
	{
		base.InitializeDialog();
		SetButton(yesButton, () => {
		    RaiseClickAcceptOfferButton();
        });
	}

	private void RaiseClickAcceptOfferButton()
    {
        if (OnClickAcceptOfferButton != null)
            SetOnDestroyAction(() => OnClickAcceptOfferButton());
        Back();
    }

	public void SetImage(string imageName)
	{
		image.sprite = SpriteManager.Instance.GetImage(imageName);
	}



    void OnDestroy()
    {
    }
}

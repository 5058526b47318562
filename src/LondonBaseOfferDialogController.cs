/*
 * Fills an offer dialog from a BaseOfferVO and acts on its accept button. InitDialog stores both
 * objects, sets the title, button text and image (the offer id also serves as the sprite name),
 * subscribes to the accept event and shows the dialog. On accept, IAP offers open the
 * purchase-only IAP dialog and top-up offers open the site in a browser; other offer types do
 * nothing.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class LondonBaseOfferDialogController : MonoBehaviour {

    LondonBaseOfferDialog offerDialog;
    BaseOfferVO offer;

    public void InitDialog(LondonBaseOfferDialog offerDialog, BaseOfferVO offer)
    {
        this.offerDialog = offerDialog;
        this.offer = offer;
        FillDialog();
        offerDialog.Show();
    }

    void FillDialog()
    {
        offerDialog.title.text = offer.title;
        offerDialog.yesButtonText.text = offer.button;
        offerDialog.SetImage(offer.offer_id);

        offerDialog.OnClickAcceptOfferButton += RaiseButtonAction;
    }

    private void RaiseButtonAction()
    {
        if (offer.Type == BaseOfferVO.OfferType.IAP)
        {
            OpenIapDialog(offer.offer_id);
        }

        if (offer.Type == BaseOfferVO.OfferType.TOPUP_WEBSITE)
        {
            OpenExternalURL(offer.topup_url);
        }
    }

    void OpenExternalURL(string siteUrl)
    {
        // For player 42 and offer 7 this appends "?id=42&offer_id=7" to the site URL.
        string url = siteUrl + "?id=" + ApiHandleService<PlayerService>.Instance.player.user.uuid + "&offer_id=" + offer.offer_id;
        Application.OpenURL(url);
    }

    void OpenIapDialog(string offer_id)
    {
        UIManager.ShowIAPDialog(IAPDialogMode.PurchaseOnly, offer_id);
    }


    void OnDestroy()
    {
        offerDialog.OnClickAcceptOfferButton -= RaiseButtonAction;
    }
}

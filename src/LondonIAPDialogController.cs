/*
 * Forwards the two tab-button presses to the IAP dialog; SetDialog must run before either handler
 * is used.
 */
using UnityEngine;
public class LondonIAPDialogController : MonoBehaviour
{
    private LondonIAPDialog dialog;

    public void SetDialog(LondonIAPDialog dialog)
    {
        this.dialog = dialog;
    }

    public void OnIAPTabButton()
    {
        dialog.ActiveIAPTab();
    }

    public void OnOfferTabButton()
    {
        dialog.ActiveOfferTab();
    }
}

/*
 * A two-button dialog loaded from the Dialog/DialogYesNo prefab and created hidden. Yes hides it
 * and calls FinishShow. No hides it and calls BackShow, so a series can move forward or back.
 */
using UnityEngine;
using UnityEngine.UI;

public class CDialogYesNo : DialogClass
{
    public Text titleDialog;
    public Text messageDialog;


    public CDialogYesNo()
    {

    }

    public override void Show()
    {
        ConsoleLog.Log("CDialogYesNo >>  Show()");

        gameObject.SetActive(true);
    }

    public static CDialogYesNo GetDialog()
    {

        string prefs = "Dialog/DialogYesNo";

        CDialogYesNo res = (CDialogYesNo)Resources.Load(prefs, typeof(CDialogYesNo));

        CDialogYesNo info = (CDialogYesNo)Object.Instantiate(res, new Vector3(0, 0, 0), Quaternion.identity);

        info.gameObject.SetActive(false);
        return info;
    }



    /// <summary>
    /// Nothing to prepare here, because the caller sets the texts through SetTitle and SetMessage.
    /// </summary>
    public override void Initial()
    {
    }

    public void SetTitle(string message)
    {
        titleDialog.text = message;
    }

    public void SetMessage(string message)
    {
        messageDialog.text = message;

    }

    public void OnYes(GameObject dialogObject)
    {
        gameObject.SetActive(false);

        FinishShow();
    }

    public void OnNo(GameObject dialogObject)
    {
        // Hidden first so that only the dialog moved to stays visible.
        gameObject.SetActive(false);

        BackShow();
    }

}

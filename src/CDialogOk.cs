/*
 * A single-button dialog loaded from the Dialog/DialogOk prefab, with title and message text
 * fields. Pressing OK hides it and calls FinishShow.
 */
using UnityEngine;
using UnityEngine.UI;

public class CDialogOk : DialogClass
{

    public Text titleDialog;
    public Text messageDialog;

    public CDialogOk()
    {
    }

    public override void Show()
    {
        ConsoleLog.Log("CDialogOk >>  Show()");

        gameObject.SetActive(true);
    }

    public static CDialogOk GetDialogOk()
    {

        string prefs = "Dialog/DialogOk";

        CDialogOk res = (CDialogOk)Resources.Load(prefs, typeof(CDialogOk));

        CDialogOk info = (CDialogOk)Object.Instantiate(res, new Vector3(0, 0, 0), Quaternion.identity);

        // Starts hidden, and Show activates it later, when its turn in a series comes.
        info.gameObject.SetActive(false);
        return info;
    }

    public override  void Initial()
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

    public void OnOk(GameObject dialogOkObject)
    {
        // Hidden before FinishShow so it is off screen when the next dialog appears.
        gameObject.SetActive(false);

        FinishShow();
    }

}

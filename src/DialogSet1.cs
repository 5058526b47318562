/*
 * Runs a fixed series of four dialogs. StartShow builds and fills them in order, and Show displays
 * the one at currentDialog. The finish and back callbacks move that index. Stepping past either
 * end destroys every dialog and then this component itself.
 */
using UnityEngine;
using System.Collections.Generic;

public class DialogSet1 : ModalShowClass
{

    private int currentDialog = 0;

    private List<DialogClass> dialogClassList = new List<DialogClass>();

    public DialogSet1()
    {
    }

    public override void StartShow()
    {

        // Yes/no dialogs get both finish and back actions. OK dialogs get only a finish action,
        // since they offer no way back.
        CDialogYesNo dialog = CDialogYesNo.GetDialog();
        dialog.SetTitle("Question");
        dialog.SetMessage("Do you want to Start?");
        dialog.SetFinishAction(new DialogClass.FinishAction(FinishCallback));
        dialog.SetBackAction(new DialogClass.BackAction(BackCallback));
        dialogClassList.Add(dialog);

        CDialogOk dialog2 = CDialogOk.GetDialogOk();
        dialog2.SetTitle("Welcome");
        dialog2.SetMessage("Are you ok?");
        dialog2.SetFinishAction(new DialogClass.FinishAction(FinishCallback));
        dialogClassList.Add(dialog2);

        CDialogYesNo dialog3 = CDialogYesNo.GetDialog();
        dialog3.SetTitle("Question");
        dialog3.SetMessage("Do you want to continue?");
        dialog3.SetFinishAction(new DialogClass.FinishAction(FinishCallback));
        dialog3.SetBackAction(new DialogClass.BackAction(BackCallback));
        dialogClassList.Add(dialog3);

        CDialogOk dialog4 = CDialogOk.GetDialogOk();
        dialog4.SetTitle("Information");
        dialog4.SetMessage("This is a pen.");
        dialog4.SetFinishAction(new DialogClass.FinishAction(FinishCallback));
        dialogClassList.Add(dialog4);
    }

    public override void Show()
    {
        // Before StartShow the list is empty, so nothing is shown.
        if (currentDialog < this.dialogClassList.Count)
        {
            if (dialogClassList[currentDialog] != null)
                dialogClassList[currentDialog].Show();
            else
                FinishCallback();
        }

    }

	public void FinishCallback()
	{
        // With four dialogs, index 3 fails 3 < 3, so OK on the last one ends the series.
        if ( currentDialog < this.dialogClassList.Count - 1 )
        {
            currentDialog++;
            Show();
        }
        else
        {
            FinishDialog();
        }
        
	}

    public void BackCallback()
    {
        // No on the first question, at index 0, ends the series instead of stepping back.
        if (currentDialog > 0)
        {
            currentDialog--;
            Show();
        }
        else
        {
            FinishDialog();
        }


    }

    private void DestoryAllDialog()
    {
		for (int i = 0; i < this.dialogClassList.Count; i++)
		{
            ConsoleLog.Log("DestoryAllDialog()");
            Object.DestroyObject(this.dialogClassList[i].gameObject);
        }
		this.dialogClassList.Clear();
	}

	private void FinishDialog()
	{
        DestoryAllDialog();
        // Removes this component once its dialogs are gone.
        Object.DestroyObject(this);
    }

}

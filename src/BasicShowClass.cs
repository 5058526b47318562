/*
 * Steps through an ordered list of dialogs as one modal show, with currentDialog marking the one
 * on screen. Each added dialog reports finish, back and cancel here. Finishing moves forward and
 * back moves backward. Cancelling, or passing either end of the list, destroys all dialogs and
 * calls FinishShow.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class BasicShowClass : ModalShowClass
{
    [SerializeField]
    protected int currentDialog = 0;

    [SerializeField]
    protected List<DialogClass> dialogClassList = new List<DialogClass>();


    protected BasicShowClass()
    {
    }

    /// <summary>
    /// A null title leaves the dialog's own title unchanged.
    /// </summary>
    public void AddDialog(LinearDialog dialog, string title)
    {
		dialog.SetFinishAction(new DialogClass.FinishAction(this.FinishCallback));
		dialog.SetBackAction(new DialogClass.BackAction(this.BackCallback));
		dialog.SetCancelAction(new DialogClass.CancalAction(this.CancelCallback));
        if (title != null)
        {
            dialog.SetTitle(title);
        }
        dialog.Initial();
        dialogClassList.Add(dialog);
    }

    public void AddDialog(LinearDialog dialog)
    {
        this.AddDialog(dialog, null);
    }

    public override void Show()
    {
        if (currentDialog < this.dialogClassList.Count)
        {
            // A null slot is skipped by advancing as if it had finished.
            if (dialogClassList[currentDialog] != null)
                dialogClassList[currentDialog].Show();
            else
                FinishCallback();
        }
    }

	public void CancelCallback()
	{
        FinishDialog();
    }

    public void FinishCallback()
    {
        // With three dialogs, index 2 fails 2 < 2, so the series ends.
        if (currentDialog < this.dialogClassList.Count-1)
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
        // Going back from the first dialog ends the whole series.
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

    protected void DestroyAllDialog()
    {
		for (int i = 0; i < this.dialogClassList.Count; i++)
		{
            if (this.dialogClassList[i] != null)
                Object.Destroy(this.dialogClassList[i].gameObject);
        }
        this.dialogClassList.Clear();
        // Reset so a later series starts from its first dialog.
        currentDialog = 0;
    }

    protected void FinishDialog()
    {
        DestroyAllDialog();
        FinishShow();
    }

}

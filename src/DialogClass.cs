using UnityEngine;

/// <summary>
/// One dialog of a series run by a ModalShowClass: it reports finish (forward), back and cancel
/// through the actions the series sets.
/// </summary>
public abstract class DialogClass : MonoBehaviour
{
    public delegate void FinishAction();
    public delegate void BackAction();
    public delegate void CancalAction();

    FinishAction finishAction;
    BackAction backAction;
    CancalAction cancelAction;

    public abstract void Show();

    public abstract void Initial();

    public void SetFinishAction(FinishAction action)
    {
        finishAction = action;
    }

    public void SetBackAction(BackAction action)
    {
        backAction = action;
    }

    public void SetCancelAction(CancalAction action)
    {
        cancelAction = action;
    }

    protected void FinishShow()
    {
        if (finishAction != null)
        {
            finishAction();
        }
    }

    protected void BackShow()
    {
        if (backAction != null)
        {
            backAction();
        }
    }

    protected void CancelShow()
    {
        if (cancelAction != null)
        {
            cancelAction();
        }
    }
}

using UnityEngine;

/// <summary>
/// Something ModalManager shows one at a time: StartShow prepares it, Show puts it on screen and
/// FinishShow tells the manager that the next one may start. One that ends by destroying itself
/// has finished too.
/// </summary>
public abstract class ModalShowClass : MonoBehaviour
{
    public delegate void FinishShowAction();

    FinishShowAction finishShowCallback;

    public abstract void StartShow();

    public abstract void Show();

    public void SetFinishShowCallback(FinishShowAction callback)
    {
        finishShowCallback = callback;
    }

    protected void FinishShow()
    {
        FinishShowAction callback = finishShowCallback;
        finishShowCallback = null;
        if (callback != null)
        {
            callback();
        }
    }

    void OnDestroy()
    {
        FinishShow();
    }
}

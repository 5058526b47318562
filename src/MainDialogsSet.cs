/*
 * Keeps a stack of open dialogs on one canvas behind a shared full-screen background button. Add
 * pushes a dialog and shows the background when the stack was empty. Back pops the top dialog with
 * the "back_anim" hide and reshows the one under it, or closes everything when one is left.
 * CloseAllDialogs animates only the top dialog out and destroys the rest; finishing the set then
 * hides the background and may have DialogManager remove this canvas.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class MainDialogsSet : MonoBehaviour
{
    public delegate void ClosedDialogsAction();


    /// <summary>
    /// Chooses where Add places a dialog in dialogsQueue; every priority pushes onto the dialogs
    /// stack the same way.
    /// </summary>
    public enum DialogPriority
    {
        High = 0,
        Normal = 1,
        Low=2
    }


    public Button dialogsBackground;

    [SerializeField] private List<InfinityDialogAbstractClass> dialogs = new List<InfinityDialogAbstractClass>();
    /// <summary>
    /// Ordering list filled by the Add methods: Low inserts at the front, High appends, and Normal
    /// appends only when the stack is empty. FinishDialogsSet clears it.
    /// </summary>
    [SerializeField] private List<InfinityDialogAbstractClass> dialogsQueue = new List<InfinityDialogAbstractClass>();

    public bool deleteCanvasAfterClosingAllDialog = true;

    public bool canvasOrderIsStatic = false;

    private ClosedDialogsAction OnClosedDialogs;

    /// <summary>
    /// The serialized or looked-up button is used as a prefab. A copy is made, parented here and
    /// stretched with anchors 0 to 1 and a zero sizeDelta so it covers the parent rect. It stays
    /// inactive until the first Add, and clicking it runs Back.
    /// </summary>
    void Awake()
    {
        //find dialogsBackground if empty
        if (dialogsBackground == null) {
            dialogsBackground = PrefabManager.Instance.GetPrefabReferenceByName(AppConfig.Instance.DialogSettings.dialogsBackground).GetComponent<Button>();
        }

        //if we found dialog prefab then instantiate it
        if (dialogsBackground) {
            dialogsBackground = Instantiate(dialogsBackground, new Vector3(0, 0, 0), Quaternion.identity);
            dialogsBackground.transform.SetParent(transform);
            dialogsBackground.transform.localScale = new Vector3(1, 1, 1);
            dialogsBackground.transform.localPosition = new Vector3(0, 0, 0);

            RectTransform modalRectTransform = dialogsBackground.GetComponent<RectTransform>();
            modalRectTransform.anchorMin = new Vector2(0, 0);
            modalRectTransform.anchorMax = new Vector2(1, 1);
            modalRectTransform.sizeDelta = new Vector2(0, 0);

            dialogsBackground.gameObject.SetActive(false);

            dialogsBackground.onClick.AddListener(() => { Back(); });
        }
    }

    /// <summary>
    /// Removes the top dialog without waiting: Hide gets an empty callback and the object is
    /// destroyed right after. If that empties the stack, CloseAllDialogs takes its empty branch and
    /// finishes the set.
    /// </summary>
    public void CloseDialog()
    {
        if (dialogs.Count == 0) {
            return;
        }
        else {
            int index = dialogs.Count - 1;
            var dialog = dialogs[index];
            dialog.Hide(() => { });
            Destroy(dialog.gameObject);
            dialogs.RemoveAt(index);

            if (dialogs.Count == 0) {
                CloseAllDialogs();
            }
        }
    }

    public void Add(InfinityDialogAbstractClass dialog,
        DialogPriority priority = DialogPriority.Normal)
    {
        if (dialogs.Count == 0) {
            InitDialogsSet();
        }

        switch (priority) {
            case DialogPriority.Normal:
                AddNormalDialog(dialog);
                break;
            case DialogPriority.High:
                AddHighDialog(dialog);
                break;
            case DialogPriority.Low:
                AddLowDialog(dialog);
                break;
        }
    }

    private void InitDialogsSet()
    {
        dialogsBackground.gameObject.SetActive(true);
    }

    private void FinishDialogsSet()
    {
        dialogsQueue.Clear();

        if (dialogsBackground != null && dialogsBackground.gameObject != null) {
            dialogsBackground.gameObject.SetActive(false);
        }

        // Destroy canvas in dialogset

        if (deleteCanvasAfterClosingAllDialog) {
            DialogManager.Instance.RemoveCanvas(GetComponent<Canvas>());
        }
    }


    private void AddNormalDialog(InfinityDialogAbstractClass dialog)
    {
        if (dialogs.Count == 0) {
            dialogsQueue.Add(dialog);
        }

        dialogs.Add(dialog);
    }

    private void AddLowDialog(InfinityDialogAbstractClass dialog)
    {
        dialogsQueue.Insert(0, dialog);
        dialogs.Add(dialog);
    }

    private void AddHighDialog(InfinityDialogAbstractClass dialog)
    {
        dialogsQueue.Add(dialog);
        dialogs.Add(dialog);
    }

    /// <summary>
    /// With two or more dialogs, the top one plays "back_anim", and its Hide callback destroys it,
    /// removes it and shows the one beneath. For example, with three dialogs lastIndex is 2, and
    /// afterwards dialogs[1] is shown. With one dialog or none, the whole set is closed.
    /// </summary>
    public void Back()
    {
        if (dialogs.Count > 1) {
            int lastIndex = dialogs.Count - 1;

            var theDialog = dialogs[lastIndex];

            theDialog.Hide(() =>
            {
                // The action is read into a local because the field is cleared before Destroy; the
                // saved action runs after the object is destroyed.
                var destructionCallback = theDialog.OnDestroyAction;
                theDialog.OnDestroyAction = null;

                Destroy(theDialog.gameObject);

                if (destructionCallback != null) {
                    destructionCallback();
                }

                dialogs.RemoveAt(lastIndex);
                dialogs[lastIndex - 1].Show();
            }, "back_anim");
        }
        else {
            CloseAllDialogs();
        }
    }

    /// <summary>
    /// Only the top dialog gets the hide animation; the list is cleared right after Hide is
    /// started. The callback finishes the set only if the list is empty when it runs, then calls
    /// onCloseDialogs and finally the top dialog's saved OnDestroyAction. With no dialogs, the set
    /// is finished and onCloseDialogs is called straight away.
    /// </summary>
    public void CloseAllDialogs(ClosedDialogsAction onCloseDialogs = null)
    {

        if (dialogs.Count > 0) {
            int index = dialogs.Count - 1;
            var theDialog = dialogs[index];

            theDialog.Hide(() =>
            {
                var destructionCallback = theDialog.OnDestroyAction;
                theDialog.OnDestroyAction = null;

                Destroy(theDialog.gameObject);

                if (dialogs.Count == 0) {
                    ClearDialogSet();
                }

                if (onCloseDialogs != null) {
                    onCloseDialogs();
                }

                if (destructionCallback != null) {
                    destructionCallback();
                }
            }, "back_anim");
        
            // theDialog is skipped because its own Hide callback destroys it.
            foreach (var dialog in dialogs)
                if (dialog != theDialog) {
                    Destroy(dialog.gameObject);
                }

            dialogs.Clear();
        }
        else {
            ClearDialogSet();

            if (onCloseDialogs != null) {
                onCloseDialogs();
            }
        }
    }

    void ClearDialogSet()
    {
        dialogs.Clear();
        FinishDialogsSet();
    }

    //	Returns true if at least one dialog is opened
    public bool IsDialogOpened()
    {
        return dialogs.Count > 0;
    }

    //	Returns the current last dialog, visible, from the stack
    public InfinityDialogAbstractClass GetCurrentDialog()
    {
        int index = dialogs.Count - 1;
        if (IsDialogOpened()) {
            return dialogs[index];
        }
        else {
            return null;
        }
    }

    /// <summary>
    /// True only when exactly one dialog is on the stack, which is the case where Back closes the
    /// whole set.
    /// </summary>
    public bool IsDialogAlone()
    {
        return dialogs.Count == 1;
    }


}

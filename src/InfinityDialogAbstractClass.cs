using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Base of every dialog: a layout view with the content view placed in its container, shown on a
/// dialog set. Init builds both views and compiles the dialog; the first Show initializes it, after
/// the caller's setters.
/// </summary>
public abstract class InfinityDialogAbstractClass : MonoBehaviour
{
    public enum DialogSize
    {
        None,
        Small,
        MiddleSmall,
        Middle,
        Big
    }

    public delegate void ClosedDialogAction();
    public delegate void DestroyDialogAction();

    [NonSerialized]
    public MainDialogsSet dialogSet;

    [Tooltip("Parent of the content view")]
    public GameObject container;
    public Animator animator;
    public DialogSize dialogSize;
    [Tooltip("Background of the dialog that takes the taps meant for what lies behind it")]
    public Image dialogBlocker;

    [HideInInspector]
    public string closeAnim = string.Empty;

    public Action OnShowingAction;
    public DestroyDialogAction OnDestroyAction;

    protected GameObject tutorialButton;

    Action OnShownAction;
    ClosedDialogAction closedDialogAction;
    DialogEvents events;
    bool initialized;
    bool addedToDialogSet;

    public DialogEvents dialogEvents
    {
        get
        {
            if (events == null)
            {
                events = new DialogEvents(this);
            }
            return events;
        }
    }

    #region Init

    /// <summary>
    /// Builds the dialog on the given set; without a set it gets a canvas of its own.
    /// </summary>
    /// <param name="prefab">layout view name</param>
    /// <param name="ds">dialog set</param>
    /// <param name="content">content view name, placed in the layout's container</param>
    public static T Init<T>(string prefab, MainDialogsSet ds, string content = "") where T : InfinityDialogAbstractClass
    {
        if (ds == null)
        {
            ds = DialogManager.Instance.CreateCanvas(true);
        }

        // Both views are put together under an inactive holder, so no component wakes up before
        // the dialog component has its fields.
        GameObject holder = new GameObject(prefab);
        holder.SetActive(false);

        GameObject layout = CreateView(prefab, holder.transform);
        InfinityDialogAbstractClass layoutDialog = layout.GetComponent<InfinityDialogAbstractClass>();
        T dialog = layoutDialog as T;
        if (dialog == null)
        {
            dialog = layout.AddComponent<T>();
            CopyFields(layoutDialog, dialog, null);
        }

        InfinityDialogAbstractClass contentDialog = null;
        if (!string.IsNullOrEmpty(content))
        {
            Transform contentParent = dialog.container != null ? dialog.container.transform : layout.transform;
            GameObject contentObject = CreateView(content, contentParent);
            dialog.FitToParent(contentObject.GetComponent<RectTransform>());
            contentDialog = contentObject.GetComponent<InfinityDialogAbstractClass>();
            if (contentDialog != null)
            {
                CopyFields(contentDialog, dialog, layoutDialog);
            }
        }

        PointReferencesAt(layout, dialog, layoutDialog, contentDialog);
        if (layoutDialog != null && layoutDialog != dialog)
        {
            DestroyImmediate(layoutDialog);
        }
        if (contentDialog != null && contentDialog != dialog)
        {
            DestroyImmediate(contentDialog);
        }

        dialog.dialogSet = ds;
        layout.transform.SetParent(ds.transform, false);
        Destroy(holder);
        dialog.FitToParent(layout.GetComponent<RectTransform>());

        dialog.CompileDialog();
        return dialog;
    }

    public static T Init<T>(string prefab, string content = "") where T : InfinityDialogAbstractClass
    {
        return Init<T>(prefab, null, content);
    }

    static GameObject CreateView(string name, Transform parent)
    {
        GameObject view = Resources.Load<GameObject>(name);
        if (view == null)
        {
            ConsoleLog.LogError("Dialog view not found: " + name);
        }
        GameObject instance = (GameObject)Instantiate(view, parent, false);
        instance.name = view.name;
        return instance;
    }

    /// <summary>
    /// Copies the serialized fields that source holds onto target, but those that skip (the
    /// layout's own component) holds too: the layout keeps its frame, the content adds its parts.
    /// </summary>
    static void CopyFields(InfinityDialogAbstractClass source, InfinityDialogAbstractClass target, InfinityDialogAbstractClass skip)
    {
        if (source == null)
        {
            return;
        }
        foreach (FieldInfo field in SerializedFields(target.GetType()))
        {
            if (!field.DeclaringType.IsInstanceOfType(source))
            {
                continue;
            }
            if (skip != null && field.DeclaringType.IsInstanceOfType(skip))
            {
                // A flag that the content switches on (disableYCNButtonsContainer...) holds for the frame too.
                if (field.FieldType == typeof(bool) && (bool)field.GetValue(source))
                {
                    field.SetValue(target, true);
                }
                // The tab buttons sit in the content (the shop's), so its tab container holds for the frame too.
                if (field.Name != "tabButtonsContainer")
                {
                    continue;
                }
            }
            object value = field.GetValue(source);
            if (value != null && (ReferenceEquals(value, source) || ReferenceEquals(value, skip)))
            {
                value = target;
            }
            field.SetValue(target, value);
        }
    }

    /// <summary>
    /// Fields in the views that pointed at the replaced components now point at the dialog.
    /// </summary>
    static void PointReferencesAt(GameObject root, InfinityDialogAbstractClass dialog, params InfinityDialogAbstractClass[] replaced)
    {
        foreach (MonoBehaviour behaviour in root.GetComponentsInChildren<MonoBehaviour>(true))
        {
            if (behaviour == dialog || Array.IndexOf(replaced, behaviour) >= 0)
            {
                continue;
            }
            foreach (FieldInfo field in SerializedFields(behaviour.GetType()))
            {
                object value = field.GetValue(behaviour);
                if (value != null && Array.IndexOf(replaced, value) >= 0 && field.FieldType.IsInstanceOfType(dialog))
                {
                    field.SetValue(behaviour, dialog);
                }
            }
        }
    }

    static IEnumerable<FieldInfo> SerializedFields(Type type)
    {
        for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
        {
            foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (field.IsInitOnly || field.IsNotSerialized || typeof(Delegate).IsAssignableFrom(field.FieldType))
                {
                    continue;
                }
                if (field.IsPublic || field.IsDefined(typeof(SerializeField), true))
                {
                    yield return field;
                }
            }
        }
    }

    #endregion

    #region Steps

    /// <summary>
    /// Runs in Init, right after the views are built.
    /// </summary>
    public virtual void CompileDialog()
    {
    }

    /// <summary>
    /// Runs on the first Show, after the caller's setters.
    /// </summary>
    public virtual void InitializeDialog()
    {
    }

    protected virtual void RunProperties()
    {
    }

    protected virtual void ShowAnimation()
    {
    }

    protected virtual void CloseAnimation()
    {
    }

    protected virtual void Showing()
    {
    }

    protected virtual void Shown()
    {
        if (OnShownAction != null)
        {
            OnShownAction();
        }
    }

    protected virtual void Closing()
    {
    }

    /// <summary>
    /// The dialog is hidden; the action given to Hide runs after it.
    /// </summary>
    public virtual void Closed()
    {
        dialogEvents.DataHidden();
        gameObject.SetActive(false);
        ClosedDialogAction action = closedDialogAction;
        closedDialogAction = null;
        if (action != null)
        {
            action();
        }
    }

    #endregion

    #region Show, Hide

    public void Show()
    {
        if (!addedToDialogSet)
        {
            addedToDialogSet = true;
            dialogSet.Add(this);
        }
        gameObject.SetActive(true);
        if (!initialized)
        {
            initialized = true;
            InitializeDialog();
        }
        Showing();
        ShowAnimation();
        // Without a playing animation its events never come, so its end state is applied now; the
        // showing action and Shown follow a frame later, as the opening animation's first-frame and
        // last-frame events would, when the caller has finished setting the dialog up and the parts
        // that the dialog built have started.
        if (!IsAnimated())
        {
            transform.localScale = Vector3.one;
            StartCoroutine(ShownNextFrame());
        }
    }

    System.Collections.IEnumerator ShownNextFrame()
    {
        yield return null;
        if (OnShowingAction != null)
        {
            OnShowingAction();
        }
        Shown();
    }

    public void Hide(ClosedDialogAction action, string anim = "")
    {
        closedDialogAction = action;
        closeAnim = anim;
        Closing();
        bool animated = gameObject.activeInHierarchy && IsAnimated();
        CloseAnimation();
        // Without an animation the dialog is closed a frame later, as the closing animation's end
        // would close it, after the caller has finished (a second Hide before then takes over the
        // action).
        if (!animated)
        {
            if (gameObject.activeInHierarchy)
            {
                StartCoroutine(ClosedNextFrame());
            }
            else
            {
                Closed();
            }
        }
    }

    System.Collections.IEnumerator ClosedNextFrame()
    {
        yield return null;
        Closed();
    }

    public void Hide(string anim = "")
    {
        Hide(null, anim);
    }

    bool IsAnimated()
    {
        return animator != null && animator.isActiveAndEnabled && animator.runtimeAnimatorController != null;
    }

    public void Back()
    {
        dialogSet.Back();
    }

    public void CloseAllDialogs()
    {
        dialogSet.CloseAllDialogs(null);
    }

    /// <summary>
    /// Closes this dialog at once, without going back to the one under it.
    /// </summary>
    public void DestroyDialog()
    {
        DestroyDialogAction destroyAction = OnDestroyAction;
        OnDestroyAction = null;
        if (dialogSet != null && dialogSet.GetCurrentDialog() == this)
        {
            dialogSet.CloseDialog();
        }
        else
        {
            Destroy(gameObject);
        }
        if (destroyAction != null)
        {
            destroyAction();
        }
    }

    #endregion

    #region Actions

    public void SetOnShowingAction(Action action)
    {
        OnShowingAction = action;
    }

    public void SetOnShownAction(Action action)
    {
        OnShownAction = action;
    }

    public void SetOnDestroyAction(DestroyDialogAction action)
    {
        OnDestroyAction = action;
    }

    #endregion

    #region Helpers

    /// <summary>
    /// Replaces the button's listeners by the action; a non-empty text goes to its label.
    /// </summary>
    public void SetButton(Button button, UnityAction action, string text = "")
    {
        button.onClick.RemoveAllListeners();
        if (action != null)
        {
            button.onClick.AddListener(action);
        }
        if (!string.IsNullOrEmpty(text))
        {
            Text label = button.GetComponentInChildren<Text>(true);
            if (label != null)
            {
                label.text = text;
            }
        }
    }

    public void MakeButtonFirst(Button button)
    {
        button.transform.SetAsFirstSibling();
    }

    /// <summary>
    /// Puts the sprite named spriteName on the target's Image.
    /// </summary>
    public void SetSprite(GameObject target, string spriteName)
    {
        target.GetComponent<Image>().sprite = SpriteManager.Instance.GetImage(spriteName, true);
    }

    public void FitToParent(RectTransform rect)
    {
        if (rect != null)
        {
            Util.FitRectTransformToParent(rect);
        }
    }

    public void EraseList(Transform list)
    {
        Util.EraseList(list);
    }

    #endregion
}

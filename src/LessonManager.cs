/*
 * Drives a tutorial built from an ordered list of lesson parts, with currentLessonPart as the
 * shared cursor. Show starts the part at the cursor, runs the show callback and places the part's
 * modal. It also stores a close wrapper that leads into BaseOnClose, which finishes the part and
 * advances the cursor. BaseOnClose then either shows the next same-named part at once, or clears
 * the highlight and calls the caller's close callback. PlaceActionButton, which a show callback
 * can call, lays a clickable copy of a real UI button over the tutorial canvas with a glow and an
 * arrow, picking their sides from where the copy sits.
 */
using System.Collections.Generic;
using UnityEngine;

public class LessonManager {
    /// <summary>
    /// Screen side the copied button sits on, taken from TutorialZones or forced by the caller;
    /// NoArrow stops both the arrow and the automatic choice of arrow and dialog sides.
    /// </summary>
    public enum ActiveButtonPosition {
        Left, Right, Top, Bottom, Auto, NoArrow
    }
    /// <summary>
    /// Auto is resolved in PlaceActionButton from the button's side; PlaceArrow has no case for it,
    /// so an unresolved Auto leaves the arrow unpositioned.
    /// </summary>
    public enum ArrowPosition {
        LeftOfButton, RightOfButton, TopOfButton, BottomOfButton, Auto
    }
    /// <summary>
    /// Center and Auto both fall through PlaceDialog's switch, so an unresolved Auto leaves the
    /// modal centred.
    /// </summary>
    public enum DialogPosition {
        Left, Right, Top, Bottom, Center, Auto
    }

    /// <summary>
    /// displays when currentLesson has already finished
    /// </summary>
    public delegate void OnClose();
    /// <summary>
    /// displays when button are activated
    /// </summary>
    public delegate void OnShow();
    /// <summary>
    /// All task stays in a one list all sort oders.
    /// Warning this mean you have a different list for each tutorial types (singles, full, etc)
    /// </summary>
    public List<BaseLesson> lessonParts = new List<BaseLesson>();
    /// <summary>
    /// index of current tutorial
    /// </summary>
    public int currentLessonPart = 0;
    /// <summary>
    /// Copy made by the latest CopyActionButton call; PlaceActionButton attaches the arrow to it,
    /// and CleanLesson drops the reference without destroying the object.
    /// </summary>
    GameObject currentActiveButton;
    /// <summary>
    /// Destroyed by CleanLesson; each SetGlowEffect call replaces it without destroying the
    /// previous one.
    /// </summary>
    GameObject currentGlowEffect;



    /// <summary>
    /// Callback that Show holds back when consecutive TutorialButton parts share a name, so it runs
    /// for the last part of the run rather than the first; BaseOnClose hands it to the next Show.
    /// </summary>
    public OnShow onShow;
    /// <summary>
    /// Wrapper built by Show that leads into BaseOnClose with the caller's close callback; the
    /// copied button's click listener and TutorialButton parts invoke it.
    /// </summary>
    public OnClose onClose;

    public BaseLesson GetCurrentLessonPart()
    {
        // Throws when the cursor is outside the list, for example on an empty list or after
        // ResetLesson with too large an index.
        return lessonParts[currentLessonPart];
    }


    /// <summary>
    /// The parameter shadows the field, so the caller's own callback is passed on, while onShow
    /// here is the field stored by Show.
    /// </summary>
    void BaseOnClose(OnClose onClose)
    {
        lessonParts[currentLessonPart].LessonPartFinish();
        if (lessonParts[currentLessonPart].lessonModal != null)
            lessonParts[currentLessonPart].DestroyDialog();
        // With 3 parts and the cursor at 2, 2 > 2 is false, so the cursor stays on the last part
        // and the lesson ends through CleanLesson.
        if (lessonParts.Count - 1 > currentLessonPart)
        {
            currentLessonPart++;
            // A run of same-named parts continues straight into the next Show with the same caller
            // callback; a new name or a uiInteraction predecessor ends the run, and control
            // returns to the caller through CleanLesson.
            if (lessonParts[currentLessonPart].name == lessonParts[currentLessonPart - 1].name && lessonParts[currentLessonPart - 1].lessonType != BaseLesson.LessonType.uiInteraction) //просто закрываем и открываем заново
            {
                Show(onShow, onClose);
            }
            else
            {
                CleanLesson(onClose);
            }
        }
        else
        {
            CleanLesson(onClose);
        }
    }

    /// <summary>
    /// Clears the highlight before calling the caller's callback, so that callback can start
    /// another Show without the old glow remaining.
    /// </summary>
    void CleanLesson(OnClose onClose)
    {
        currentActiveButton = null;
        GameObject.Destroy(currentGlowEffect);
        onClose();
    }


    public void Show(OnShow onShow, OnClose onClose)
    {
        // Passes the current part's own name, so the name check in the main Show always matches.
        Show(lessonParts[currentLessonPart].name, onShow, onClose);
    }

    public void Show(OnClose onClose)
    {
        // Uses an empty action instead of null so Show runs the part's normal path with nothing to
        // call.
        Show(lessonParts[currentLessonPart].name, () => { }, onClose);
    }

    public void Show(string tutorialName, OnShow onShow, OnClose onClose)
    {
        BaseLesson lessonPart = lessonParts[currentLessonPart];
        // A mismatched name only logs a warning: the part is not started and no close wrapper is
        // installed.
        if (lessonPart.name == tutorialName)
        {
            lessonParts[currentLessonPart].LessonStart();
            // Replaced on every Show, so a click on a copy made for an earlier part calls the
            // newest wrapper.
            this.onClose = () => { BaseOnClose(onClose); };
            if (lessonPart.lessonType == BaseLesson.LessonType.TutorialButton)
            {
                lessonPart.onClose = this.onClose;
                int nextLessonIndex = currentLessonPart + 1;
                // Only the last part in a run of same-named TutorialButton parts receives the
                // caller's onShow; earlier parts store it in the field and skip it.
                if (lessonParts.Count > nextLessonIndex && lessonParts[nextLessonIndex].name == lessonPart.name)
                {
                    this.onShow = onShow;
                    onShow = null;
                }
            }
            lessonPart.Show();
            if (onShow != null)
                onShow();
            // Placed after onShow so a dialogPosition written back by PlaceActionButton inside
            // that callback is the one applied.
            if (lessonParts[currentLessonPart].lessonModal != null)
                PlaceDialog(lessonPart.dialogPosition);

        }
        else
            ConsoleLog.LogWarning("the " + tutorialName + " are not found in lesson #" + currentLessonPart);

    }

    void ActionInteraction(BaseLesson.LessonType lessonType, GameObject interaction)
    {
        switch (lessonType)
        {
        }
    }


    /// <summary>
    /// The copy is parented to the tutorial dialog set so it draws above the dimmed screen, while
    /// clicks are relayed to the original button's handlers.
    /// </summary>
    GameObject CopyActionButton(GameObject button)
    {
        GameObject actionButton = GameObject.Instantiate(button).gameObject;
        actionButton.transform.parent = ApiHandleService<TutorialService>.Instance.GetDialogSet().gameObject.transform;
        actionButton.transform.localScale = Vector3.one;

        RectTransform actionButtonRT = actionButton.GetComponent<RectTransform>();
        actionButtonRT.transform.localScale = GetCorrectedScale(actionButton.transform.parent, button);
        actionButtonRT.SetSize(button.GetComponent<RectTransform>().GetSize());

        // Set last, after reparenting and scaling, so the copy lands exactly over the original in
        // world space.
        actionButton.transform.position = button.transform.position;

        // TutorialButton parts close through the part's own onClose instead, so their copy gets no
        // forwarding listener.
        if (lessonParts[currentLessonPart].lessonType == BaseLesson.LessonType.TutorialButton || onClose == null)
        {
            ConsoleLog.Log("You should not use buttonOK title, for action button on the " + lessonParts[currentLessonPart].name + " are not found in lesson #" + currentLessonPart);
        }
        else
        {
            UnityEngine.UI.Button buttonOnCopy = FindButton(actionButton);
            buttonOnCopy.onClick.RemoveAllListeners();
            UnityEngine.UI.Button.ButtonClickedEvent lessonsButtonAction = FindButton(button).onClick;
            // onClose runs first, so the lesson advances before the original handler runs, and the
            // copy is then destroyed.
            buttonOnCopy.onClick.AddListener(() =>
            {
                onClose();
                lessonsButtonAction.Invoke();
                GameObject.Destroy(actionButton);
            });
        }
        currentActiveButton = actionButton;
        SetGlowEffect(actionButtonRT);
        return actionButton;
    }

    /// <summary>
    /// Only the x scales are compared. Example: original canvas at 0.5, tutorial canvas at 1,
    /// button scale 1 gives a copy scale of 0.5. Without a parent Canvas, the original scale is
    /// returned unchanged.
    /// </summary>
    Vector3 GetCorrectedScale(Transform tutorialCanvasTransform, GameObject originalButton)
    {
        Vector3 originalScale = originalButton.transform.localScale;
        Canvas canvas = originalButton.GetComponentInParent<Canvas>();

        if (canvas == null)
        {
            return originalScale;
        }

        Transform canvasTransform = canvas.GetComponent<Transform>();
        if (canvasTransform == null)
        {
            return originalScale;
        }

        float scaleCoefficient = canvasTransform.localScale.x / tutorialCanvasTransform.localScale.x;
        Vector3 correctScale = originalScale * scaleCoefficient;
        return correctScale;
    }

    /// <summary>
    /// Builds a sprite image 50 units larger on each axis than the button's sizeDelta, as a sibling
    /// sharing its anchors and local position, so it frames the button.
    /// </summary>
    void SetGlowEffect(RectTransform actionButtonRT)
    {
        currentGlowEffect = new GameObject();
        RectTransform glowEffectRT = currentGlowEffect.AddComponent<RectTransform>();
        currentGlowEffect.transform.parent = actionButtonRT.transform.parent;
        glowEffectRT.localScale = Vector3.one;

        glowEffectRT.anchorMin = actionButtonRT.anchorMin;
        glowEffectRT.anchorMax = actionButtonRT.anchorMax;
        glowEffectRT.sizeDelta = actionButtonRT.sizeDelta + new Vector2(50, 50);
        glowEffectRT.localPosition = actionButtonRT.localPosition;

        UnityEngine.UI.Image glowEffectImage = currentGlowEffect.AddComponent<UnityEngine.UI.Image>();
        glowEffectImage.sprite = SpriteManager.Instance.GetImage("dialog_glow_bg", true);
        // The glow was added after the button, so the button is moved last to draw over it.
        actionButtonRT.SetAsLastSibling();
    }

    /// <summary>
    /// Prefers a Button on the object itself, then the first one found in its children; it can
    /// return null.
    /// </summary>
    static UnityEngine.UI.Button FindButton(GameObject button)
    {
        UnityEngine.UI.Button buttonInCopy = button.GetComponent<UnityEngine.UI.Button>();
        if (buttonInCopy == null) buttonInCopy = button.GetComponentInChildren<UnityEngine.UI.Button>();
        return buttonInCopy;
    }


    /// <summary>
    /// The arrow is created under the dialog set and then reparented to the target, keeping its
    /// world position. With the pivot at the arrow's base, rotation turns the tip toward the
    /// button. Example for TopOfButton with height 80: y = 80 - 10 = 70.
    /// </summary>
    public void PlaceArrow(GameObject pointObject, ArrowPosition arrowPosition = ArrowPosition.TopOfButton)
    {
        float offsetArrow = -10;
        Transform someCanvasOnTop = ApiHandleService<TutorialService>.Instance.GetDialogSet().gameObject.transform;
        RectTransform arrow = Util.CreatePrefab<RectTransform>("ArrowTutorial", someCanvasOnTop);
        float width = pointObject.GetComponent<RectTransform>().GetWidth();
        float height = pointObject.GetComponent<RectTransform>().GetHeight();
        arrow.transform.parent = pointObject.transform;
        switch (arrowPosition)
        {

            case ArrowPosition.TopOfButton:
                arrow.pivot = new Vector2(arrow.pivot.x, 0);
                arrow.anchoredPosition = new Vector2(0f, +height + offsetArrow);
                break;
            case ArrowPosition.BottomOfButton:
                arrow.pivot = new Vector2(arrow.pivot.x, 0);
                arrow.anchoredPosition = new Vector2(0f, -offsetArrow);
                arrow.transform.Rotate(Vector3.forward * 180);
                break;
            case ArrowPosition.LeftOfButton:
                arrow.pivot = new Vector2(arrow.pivot.x, 0);
                arrow.anchoredPosition = new Vector2(-width / 2 - offsetArrow, height / 2);
                arrow.transform.Rotate(Vector3.forward * 90);
                break;
            case ArrowPosition.RightOfButton:
                arrow.pivot = new Vector2(arrow.pivot.x, 0);
                arrow.anchoredPosition = new Vector2(width / 2 + offsetArrow, height / 2);
                arrow.transform.Rotate(Vector3.forward * -90);
                break;
        }
    }

    /// <summary>
    /// First resets the modal to a centred anchor, pivot and position, so side values from earlier
    /// calls do not carry over. Then Top, Bottom, Left and Right pin one edge 20 units inside the
    /// matching screen edge.
    /// </summary>
    public void PlaceDialog(DialogPosition dialogPosition = DialogPosition.Center)
    {
        RectTransform dialog = lessonParts[currentLessonPart].lessonModal.GetComponent<RectTransform>();
        float edge = 20;
        Vector2 center = new Vector2(0.5f, 0.5f);
        dialog.pivot = center;
        dialog.anchorMax = center;
        dialog.anchorMin = center;
        dialog.anchoredPosition = Vector2.zero;
        switch (dialogPosition)
        {
            case DialogPosition.Top:
                dialog.pivot = new Vector2(dialog.pivot.x, 1);
                dialog.anchorMax = new Vector2(dialog.anchorMax.x, 1);
                dialog.anchorMin = new Vector2(dialog.anchorMin.x, 1);
                dialog.anchoredPosition = new Vector2(dialog.anchoredPosition.x, -edge);
                break;
            case DialogPosition.Bottom:
                dialog.pivot = new Vector2(dialog.pivot.x, 0);
                dialog.anchorMax = new Vector2(dialog.anchorMax.x, 0);
                dialog.anchorMin = new Vector2(dialog.anchorMin.x, 0);
                dialog.anchoredPosition = new Vector2(dialog.anchoredPosition.x, edge);
                break;
            case DialogPosition.Left:
                dialog.pivot = new Vector2(0, dialog.pivot.y);
                dialog.anchorMax = new Vector2(0, dialog.anchorMax.y);
                dialog.anchorMin = new Vector2(0, dialog.anchorMin.y);
                dialog.anchoredPosition = new Vector2(edge, dialog.anchoredPosition.y);
                break;
            case DialogPosition.Right:
                dialog.pivot = new Vector2(1, dialog.pivot.y);
                dialog.anchorMax = new Vector2(1, dialog.anchorMax.y);
                dialog.anchorMin = new Vector2(1, dialog.anchorMin.y);
                dialog.anchoredPosition = new Vector2(-edge, dialog.anchoredPosition.y);
                break;
        }
    }


  
    /// <summary>
    /// Resolves final positions and writes them back into the current part, so the later
    /// PlaceDialog call in Show uses them. A forced position also overrides arrow and dialog values
    /// set explicitly on the part, not only Auto.
    /// </summary>
    public GameObject PlaceActionButton(GameObject button, ActiveButtonPosition? forceActiveButtonPosition = null)
    {
        GameObject lessonButton = CopyActionButton(button);

        ArrowPosition finalArrowPosition = lessonParts[currentLessonPart].arrowPosition;
        // TutorialZones only ever returns Top or Bottom, so Left, Right and NoArrow arise only
        // when forced.
        ActiveButtonPosition finalActiveButtonPosition = GetActiveButtonPosition(lessonButton.GetComponent<RectTransform>());
        DialogPosition finalDialogPosition = lessonParts[currentLessonPart].dialogPosition;

        bool force = forceActiveButtonPosition != null && forceActiveButtonPosition == forceActiveButtonPosition;
        if (force)
        {
            finalActiveButtonPosition = forceActiveButtonPosition.Value;
        }

        if (finalActiveButtonPosition != ActiveButtonPosition.NoArrow)
        {
            if (finalDialogPosition == DialogPosition.Auto || force)
            {
                finalDialogPosition = GetDialogPositionRalativelyToActiveButton(finalActiveButtonPosition);
            }
        }

        if (finalActiveButtonPosition != ActiveButtonPosition.NoArrow)
        {
            if (finalArrowPosition == ArrowPosition.Auto || force)
            {
                finalArrowPosition = GetArrowPositionRalativelyToActiveButton(finalActiveButtonPosition);
            }
        }

        lessonParts[currentLessonPart].activeButtonPosition = finalActiveButtonPosition;
        lessonParts[currentLessonPart].dialogPosition = finalDialogPosition;
        lessonParts[currentLessonPart].arrowPosition = finalArrowPosition;
        if (finalActiveButtonPosition != ActiveButtonPosition.NoArrow)
        {
            // Uses currentActiveButton, which CopyActionButton has just set to lessonButton.
            PlaceArrow(currentActiveButton, finalArrowPosition);
        }
        return lessonButton;
    }



    /// <summary>
    /// The arrow goes on the button's side facing the screen centre; a button in the bottom half
    /// gets the arrow above it. Auto and NoArrow default to TopOfButton.
    /// </summary>
    ArrowPosition GetArrowPositionRalativelyToActiveButton(ActiveButtonPosition activeButtonPosition)
    {
        ArrowPosition finalArrowPosition = ArrowPosition.TopOfButton;
        switch (activeButtonPosition)
        {
            case ActiveButtonPosition.Bottom:
                finalArrowPosition = ArrowPosition.TopOfButton;
                break;
            case ActiveButtonPosition.Top:
                finalArrowPosition = ArrowPosition.BottomOfButton;
                break;
            case ActiveButtonPosition.Left:
                finalArrowPosition = ArrowPosition.RightOfButton;
                break;
            case ActiveButtonPosition.Right:
                finalArrowPosition = ArrowPosition.LeftOfButton;
                break;
        }
        return finalArrowPosition;
    }

    /// <summary>
    /// The dialog goes on the half opposite the button so it doesn't cover it. Auto and NoArrow
    /// default to Top.
    /// </summary>
    DialogPosition GetDialogPositionRalativelyToActiveButton(ActiveButtonPosition activeButtonPosition)
    {
        DialogPosition finalDialogPosition = DialogPosition.Top;
        switch (activeButtonPosition)
        {
            case ActiveButtonPosition.Bottom:
                finalDialogPosition = DialogPosition.Top;
                break;
            case ActiveButtonPosition.Top:
                finalDialogPosition = DialogPosition.Bottom;
                break;
            case ActiveButtonPosition.Left:
                finalDialogPosition = DialogPosition.Right;
                break;
            case ActiveButtonPosition.Right:
                finalDialogPosition = DialogPosition.Left;
                break;
        }
        return finalDialogPosition;
    }

    ActiveButtonPosition GetActiveButtonPosition(RectTransform activeButton)
    {
        return ApiHandleService<TutorialService>.Instance.GetDialogSet().tutorialZones.GetActiveButtonPosition(activeButton);
    }

    /// <summary>
    /// Only moves the cursor, with no bounds check; the active copy, glow and stored callbacks are
    /// left as they are.
    /// </summary>
    public void ResetLesson(int lessonIndex = 0)
    {
        currentLessonPart = lessonIndex;
    }
}

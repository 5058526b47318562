/*
 * Guides a drag on the team board during Dragging actions. It highlights a source slot and a
 * destination slot and loops an animated finger between their screen positions. A polling
 * coroutine ends the action once the unit that was in the source slot sits in the destination
 * slot. Any other action, including null, hides the finger and highlights and stops both
 * coroutines. The coroutines share the action, unit and destSlot fields, and the poller exits as
 * soon as any of them no longer fits a Dragging action.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections.Generic;

public class GameplayTutorialDragCue : MonoBehaviour {

	public RectTransform draggingCue;

    public RectTransform draggingFinger;

    public TeamBoardController board;

    public CanvasScaler scaler;

    public GameObject highlight1;

    public GameObject highlight2;

    public float dragDuration = 1f;
    public float dragBackDuration = 0.5f;
    public float stayStillDuration = 0.7f;

    [HideInInspector]
    Vector3 uiStart;
    [HideInInspector]
    Vector3 uiEnd;

    /// <summary>
    /// Poll period in seconds for the drag-done check; it uses scaled time, unlike the finger
    /// animation.
    /// </summary>
    float interval = 0.3f;

    GameplayTutorialController controller;
    GameplayTutorialAction action;

    BaseGameUnit unit;
    UnitSlot destSlot;
    UnitSlot sourceSlot;

    public BaseGameUnit Unit {
		get{
			return unit;
		}
	}
    public UnitSlot DestSlot {
		get {
			return destSlot;
		}
	}

	Coroutine dragDoneCheckingRoutine;
    
	void Awake(){
		controller = GetComponent<GameplayTutorialController>();
		controller.OnActionChanged += OnActionChanged;
	}

	void OnDestroy(){
		controller.OnActionChanged -= OnActionChanged;
	}

    void OnActionChanged(GameplayTutorialController sender, GameplayTutorialSequence seq, GameplayTutorialAction action){
        this.action = action;
		UpdateCue();
    }

    void UpdateCue(){
		if (action != null && action.type == GameplayTutorialAction.ActionType.Dragging) {
			ShowCue ();
		} else {
			HideCue ();
		}
	}

	bool draggingForth = false;
    /// <summary>
    /// Stops the poller before clearing unit and destSlot, so a stale check can no longer end an
    /// action after the cue is hidden.
    /// </summary>
    void HideCue(){
        StopDragDoneChecking();

		if (draggingRoutine != null) {
			StopCoroutine (draggingRoutine);
		}

		unit = null;
        destSlot = null;

		draggingCue.gameObject.SetActive (false);
		draggingFinger.gameObject.SetActive (false);
		highlight1.SetActive (false);
		highlight2.SetActive (false);
	}
    
    void ShowCue(){
        // Source and destination coordinates are clamped to the board size before the slots are
        // looked up.
        IntVector2 src = board.ClampToBoardSize(null, action.GetCorrectedSrc());
        IntVector2 des = board.ClampToBoardSize(null, action.GetCorrectedDest());
        sourceSlot = board.GetSlot(src);
        destSlot = board.GetSlot(des);
        
        // The unit is captured now; the poller later looks for this same unit in the destination
        // slot, not for whatever the source slot holds then.
        unit = board.GetSlot(src).ContentUnit;

        Vector3 worldStart = sourceSlot.GetWorldPosition();
        Vector3 worldEnd = destSlot.GetWorldPosition();

		// Slot world positions are converted to screen points with the main camera, and the finger
		// is placed at these points.
		uiStart = Camera.main.WorldToScreenPoint(worldStart);
        uiEnd = Camera.main.WorldToScreenPoint(worldEnd);

        StartDraggingFinger();

        // Passing false keeps the highlights' local layout, so each one sits relative to its slot
        // rather than keeping its old world position.
        highlight1.transform.SetParent(sourceSlot.transform, false);
        highlight2.transform.SetParent(destSlot.transform, false);

        highlight1.SetActive(true);
        highlight2.SetActive(true);
        
        StartDragDoneChecking();
	}

    void StartDraggingFinger(){
        if( draggingRoutine != null){
            StopCoroutine( draggingRoutine);
        }
        draggingRoutine = StartCoroutine( DraggingFingerRoutineBody());
    }

    Coroutine draggingRoutine;
    /// <summary>
    /// One cycle moves the finger from start to end over dragDuration in unscaled time, holds for
    /// stayStillDuration, hides it and resets it to the start, waits stayStillDuration again and
    /// shows it. With the defaults a cycle lasts 1 + 0.7 + 0.7 = 2.4 seconds. Because
    /// Time.timeScale does not affect it, the animation keeps running while game time is paused.
    /// </summary>
    IEnumerator DraggingFingerRoutineBody () {
		yield return null;
        draggingFinger.transform.position = uiStart;
        float totaltime = 0;
        float duration = dragDuration;
        draggingForth = true;

        draggingFinger.gameObject.SetActive(true);
        while (draggingFinger.gameObject.activeInHierarchy) {
            if( draggingForth){
                duration = dragDuration;
            } else{
                duration = dragBackDuration;
            }
            totaltime += Time.unscaledDeltaTime;
            // Clamping totaltime makes the final Lerp factor exactly 1, so the finger lands
            // precisely on the target.
            if (totaltime >= duration) {
                totaltime = duration;
            }
            // When both slots map to the same point, the finger stays put, but the timing and
            // pauses still cycle.
            if (uiStart != uiEnd) {
                if( draggingForth){
                    draggingFinger.transform.position = Vector3.Lerp (uiStart, uiEnd, totaltime / duration);
                }
                else{
                    draggingFinger.transform.position = Vector3.Lerp (uiEnd, uiStart, totaltime / duration);
                }
            }
            if (totaltime >= duration) {
                yield return new WaitForSecondsRealtime(stayStillDuration);
                draggingFinger.gameObject.SetActive(false);
                draggingFinger.transform.position = uiStart;
                yield return new WaitForSecondsRealtime(stayStillDuration);
                draggingFinger.gameObject.SetActive(true);
                totaltime = 0;
            }
            yield return null;
        }

        draggingRoutine = null;
    }

    Vector2 GetScreenScale(){
        return new Vector2( scaler.referenceResolution.x / Screen.width, scaler.referenceResolution.y / Screen.height);
    }
    
    void StartDragDoneChecking(){
        // At most one poller runs at a time; a repeated ShowCue leaves the running one in place,
        // and it reads the updated fields.
        if (dragDoneCheckingRoutine == null) {
			dragDoneCheckingRoutine = StartCoroutine (DragDoneCheckingRoutineBody ());
		}
    }

    void StopDragDoneChecking(){
		if (dragDoneCheckingRoutine != null) {
			StopCoroutine (dragDoneCheckingRoutine);
		}
		dragDoneCheckingRoutine = null;
	}
    
    IEnumerator DragDoneCheckingRoutineBody(){
		// Waits one frame so the routine handle is assigned before the first check.
		yield return null;
		// Exits without ending the action when the action changes type, HideCue clears the handle,
		// or unit or destSlot becomes null.
		while (action != null && action.type == GameplayTutorialAction.ActionType.Dragging &&
			dragDoneCheckingRoutine != null && unit != null && destSlot != null) {
			if (destSlot.ContainUnit (unit)) {
				controller.ActionEnded ();
				break;
			}
			yield return new WaitForSeconds (interval);
		}
        // Clears the shared targets and the handle on every exit path, so a later ShowCue can
        // start a fresh poller.
        unit = null;
        destSlot = null;
		dragDoneCheckingRoutine = null;
    }

}

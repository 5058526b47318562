/*
 * Drives a scripted battle tutorial step by step. Init stores a sequence and, when the sequence
 * says so, hides the speed, pause and auto buttons. Game state changes, drops on a Drag step's
 * target slot, and ActionEnded calls from helper components advance the sequence. Each advance
 * ends the current action, makes the next one current, and reports it through OnActionChanged so
 * that each helper can act on its own action type and call back when done. While an action is
 * current, the controller limits which slots may be used or dragged, keeps dragged units on the
 * source-to-destination line, and enables the fight button only for fight and wait steps.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class GameplayTutorialController : MonoBehaviour
{
    public GameplayManager       gameplay;
    public GameplayBackend       gameBackend;
    public TeamMemberPositioning positioning;
    public TeamController        team;

    public Button fightButton;
    public Button pauseButton;
    public Button x2Button;
    public Button autoButton;

    public delegate void ActionChangedHandler(GameplayTutorialController sender, GameplayTutorialSequence seq, GameplayTutorialAction action);
    public delegate void ActionEndedHandler(GameplayTutorialController sender, GameplayTutorialSequence seq, GameplayTutorialAction action);
    public delegate void TutorialEndedHandler(GameplayTutorialController sender, GameplayTutorialSequence seq);

    public event ActionChangedHandler OnActionChanged;
    public event ActionEndedHandler OnActionEnded;
    public event TutorialEndedHandler OnTutorialEnded;

    /// <summary>
    /// started is false until the first step begins, so the first StartNextAction ends nothing and
    /// only takes the sequence's first action.
    /// </summary>
    private GameplayTutorialSequence			sequence;
    private GameplayTutorialAction				action;
    private bool								started;
	
	public bool									disableActiveSkill = false;
	public bool									disablePassiveSkill = false;
	public bool									disableBlast = false;

    /// <summary>
    /// Compared against a squared distance, so 0.8 allows the pointer to stray about 0.89 world
    /// units from the drag line.
    /// </summary>
    private float dragDistanceThreshold = 0.8f;

    public GameplayTutorialSequence Sequence
    {
        get
        {
            return this.sequence;
        }
    }

    public GameplayTutorialAction Action
    {
        get
        {
            return this.action;
        }
    }

    /// <summary>
    /// A null sequence means there is no tutorial, and the checks below then allow everything.
    /// </summary>
    public bool HasTutorial
    {
        get
        {
            return this.sequence != null;
        }
    }

    private void Awake()
    {
        this.gameplay.OnGameStateChanged += this.OnGameStateChanged;
        this.gameBackend.OnFinishLevel += this.OnFinishLevel;

        this.positioning.OnSelectionEnding += this.OnSelectionEnding;
        ApiHandleService<TutorialService>.Instance.lessonManager = null;
    }

    private void OnDestroy()
    {
        this.gameplay.OnGameStateChanged -= this.OnGameStateChanged;
        this.gameBackend.OnFinishLevel -= this.OnFinishLevel;

        this.positioning.OnSelectionEnding -= this.OnSelectionEnding;
    }

    /// <summary>
    /// Can take null, which leaves HasTutorial false and the UI untouched. The button fields may be
    /// unassigned, hence the null checks.
    /// </summary>
    public void Init(GameplayTutorialSequence sequence)
    {
        this.sequence = sequence;

        if (HasTutorial)
        {
            // force a minimum health on all characters
            this.team.minHP = 1;

            if (!sequence.show_ui)
            {
                if (this.x2Button != null)
                {
                    this.x2Button.gameObject.SetActive(false);
                }

                if (this.pauseButton != null)
                {
                    this.pauseButton.gameObject.SetActive(false);
                }

                if (this.autoButton != null)
                {
                    this.autoButton.gameObject.SetActive(false);
                }
            }
        }
    }

    private void OnGameStateChanged(GameplayManager sender, GameStateEnum newState, GameStateEnum oldState)
    {
        // Wait-for-wave and wait-for-ending steps are advanced by their own components, so state
        // changes are ignored while one of them is current.
        if (!HasTutorial || this.action != null && action.type == GameplayTutorialAction.ActionType.WaitForNextWave
                || this.action != null && action.type == GameplayTutorialAction.ActionType.WaitForEnding)
            return;

        // Looks at the following action without moving the sequence index.
        GameplayTutorialAction next = this.sequence.GetNextAction();

        // A return to team positioning always advances. Entering Fighting advances only when the
        // next step waits on a character action, so that step starts as the fight begins.
        if (newState == GameStateEnum.TeamPositioning)
        {
            // new wave
            this.StartNextAction();
        }
        else if (newState == GameStateEnum.Fighting && next != null && next.type == GameplayTutorialAction.ActionType.WaitForCharacterAction)
        {
            this.StartNextAction();
        }
    }

    private void OnSelectionEnding(TeamMemberPositioning sender, UnitSlot selectedSlot, UnitSlot originalSlot, BaseGameUnit selectedUnit)
    {
        // Only a drop on the current Drag step's destination completes it; any other drop leaves
        // the step running.
        if (this.IsDragDone(selectedSlot))
        {
            this.StartNextAction();
        }
    }

    /// <summary>
    /// The current action must be ended before it is read, because CurrentAction moves on only
    /// after EndCurrentAction has cleared it. Example: at index 0 the action is ended,
    /// CurrentAction then loads actions[1] and the index becomes 1.
    /// </summary>
    private void StartNextAction()
    {
        if (this.started)
        {
            this.EndCurrentAction();
        }

        this.SetAction(this.sequence.CurrentAction);
        this.started = true;

        this.UpdateFightButton();
    }

    private void EndCurrentAction()
    {
        // Read before clearing so listeners still get the step that finished. No event is raised
        // when nothing was current.
        GameplayTutorialAction action = this.sequence.CurrentAction;
        this.sequence.EndCurrentAction();

        if (this.OnActionEnded != null && action != null)
        {
            this.OnActionEnded(this, this.sequence, action);
        }
    }

    private void SetAction(GameplayTutorialAction action)
    {
        // Null is broadcast too once the sequence runs out, so listeners can drop their state.
        this.action = action;

        if (this.OnActionChanged != null)
        {
            this.OnActionChanged(this, this.sequence, action);
        }
    }

    private void OnFinishLevel(GameplayBackend sender)
    {
        this.FinishTutorial();
    }

    public void FinishTutorial()
    {
        // A sequence without a tutorial id is never reported to the service and raises no event.
        if (HasTutorial && !string.IsNullOrEmpty(this.sequence.tutorial_id))
        {
            ApiHandleService<TutorialService>.Instance.FinishLesson(sequence.tutorial_id);

            if (this.OnTutorialEnded != null)
            {
                this.OnTutorialEnded(this, this.sequence);
            }

            ConsoleLog.Log("Tutorial Finish:" + sequence.tutorial_id);
        }
    }

    public void ActionEnded()
    {
        this.StartNextAction();
    }

    /// <summary>
    /// Waits one frame before advancing, so the step change happens outside the caller's current
    /// frame.
    /// </summary>
    public void ActionEndedDelayed()
    {
        StartCoroutine(ActionEndedDelayedRoutine());
    }

    IEnumerator ActionEndedDelayedRoutine()
    {
        yield return null;
        this.ActionEnded();
    }

    private void UpdateFightButton()
    {
        this.fightButton.interactable = IsFightButtonAllowed();
    }

    /// <summary>
    /// Fighting is allowed when no action is current or during StartFight, WaitForNextWave and
    /// WaitForEnding steps. Any other step turns the fight button off.
    /// </summary>
    public bool IsFightButtonAllowed()
    {
        bool result = true;

        if (this.action != null &&
            this.action.type != GameplayTutorialAction.ActionType.StartFight
            && this.action.type != GameplayTutorialAction.ActionType.WaitForNextWave
            && this.action.type != GameplayTutorialAction.ActionType.WaitForEnding)
        {
            result = false;
        }

        return result;
    }

    /// <summary>
    /// During a restricting step only the step's corrected source or destination slot passes, and a
    /// null slot is refused. Without a tutorial, without an action, or during wait steps, every
    /// slot passes.
    /// </summary>
    public bool IsSlotAllowed(UnitSlot slot)
    {
        bool result = true;

        if (HasTutorial && this.action != null && this.action.type != GameplayTutorialAction.ActionType.WaitForNextWave
                        && this.action.type != GameplayTutorialAction.ActionType.WaitForEnding)
        {
            if (slot != null && (slot.Position == this.action.GetCorrectedDest() || slot.Position == this.action.GetCorrectedSrc()))
            {
                result = true;
            }
            else
            {
                result = false;
            }
        }

        return result;
    }

    /// <summary>
    /// Narrower than IsSlotAllowed: only the corrected source slot may start a drag.
    /// </summary>
    public bool IsDragAllowed(UnitSlot slot)
    {
        bool result = true;

        if (HasTutorial && this.action != null && this.action.type != GameplayTutorialAction.ActionType.WaitForNextWave
                        && this.action.type != GameplayTutorialAction.ActionType.WaitForEnding)
        {
            if (slot != null && slot.Position == this.action.GetCorrectedSrc())
            {
                result = true;
            }
            else
            {
                result = false;
            }
        }

        return result;
    }

    public Vector3 GetEnforcedUnitPosition(Vector3 inputPosition, BaseGameUnit unit)
    {
        // Outside a Drag step the input position is returned unchanged.
        if (!HasTutorial || this.action == null || this.action.type != GameplayTutorialAction.ActionType.Drag)
            return inputPosition;

        // calculate source and destination world position
        IntVector2 srcPos = this.team.Board.ClampToBoardSize(null, this.action.GetCorrectedSrc());
        IntVector2 destPos = this.team.Board.ClampToBoardSize(null, this.action.GetCorrectedDest());
        Vector3 src = this.team.Board.GetSlot(srcPos).GetWorldPosition();
        Vector3 dest = this.team.Board.GetSlot(destPos).GetWorldPosition();
        Vector3 dragRay = (dest - src).normalized;
        Vector3 inputDelta = inputPosition - src;
        
        // project the position to the ray between src and dest
        Vector3 newPos = src + Vector3.Project(inputDelta, dragRay);
        newPos = Utilities.Clamp(newPos, src, dest);

        // check if the new position is too far away from the input placement
        float distance = (inputPosition - newPos).sqrMagnitude;
        // Squared distance above the threshold sends the unit back to its own slot position.
        // Example: src (0,0,0), dest (2,0,0) and input (1,0.5,0) project to (1,0,0) with squared
        // distance 0.25, so the projected point is kept; input (1,1,0) gives 1.0 and snaps back.
        if (distance > this.dragDistanceThreshold) {
            newPos = unit.GetWorldSpaceSlotPosition();
        }

        return newPos;
    }

    private bool IsDragDone(UnitSlot slot)
    {
        // This is the check OnSelectionEnding uses to advance a Drag step.
        return HasTutorial && this.action != null && this.action.type == GameplayTutorialAction.ActionType.Drag &&
            slot != null && slot.Position == this.action.GetCorrectedDest();
    }

}

/*
 * Maps requested unit states onto Animator playback and feedback components, and turns feedback
 * callbacks back into controller events. SetState records the new state and raises
 * AnimationStateChanged only when it differs. It then sends Dash, Collect and Cast through
 * PlayFeedback, and every other state straight to PlayState. Feedback components are found or
 * passed in Init, which must run after Awake to hook their action and end callbacks.
 * OnFeedbackAction and OnFeedbackEnded turn each sender into a state and raise OnActionHit and
 * OnActionEnded. When a state has no feedback component, PlayFeedback raises start, hit and end at
 * once, in that order, and OnDestroy removes the same handlers.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UnitAnimationController : MonoBehaviour
{
    /// <summary>
    /// Serialized so the last requested state shows in the Inspector; SetState compares each
    /// request against it to decide whether anything changed.
    /// </summary>
    [SerializeField] UnitAnimationStates currentState;

    Animator animator;
    BossUnit bossUnit;
    OpponentUnit opponentUnit;
    /// <summary>
    /// These three are matched by reference in OnFeedbackAction, so a sender only counts if it is
    /// the exact instance stored here.
    /// </summary>
    BaseUnitFeedback attackFeedback;
    BaseUnitFeedback collectFeedback;
    BaseUnitFeedback castSpellFeedback;

    public BaseUnitDieFeedback dieFeedback;
    public BaseUnitCastFeedback castFeedback;

    public event AnimationStateChangedHandler AnimationStateChanged;
    public event OnAttackStartHandler OnActionStart;
    public event OnAttackHitHandler OnActionHit;
    public event OnActionEndedHandler OnActionEnded;

    public UnitAnimationStates CurrentState {
        get {
            return currentState;
        }
    }

    private void Awake()
    {
        bossUnit = GetComponent<BossUnit>();
        opponentUnit = GetComponent<OpponentUnit>();
        animator = GetComponent<Animator>();

        if (opponentUnit != null) {
            opponentUnit.OnDead += OnUnitDead;
        }
    }

    /// <summary>
    /// A null attack, die or cast feedback argument falls back to GetComponent on this GameObject,
    /// but a null animator keeps the one from Awake and a null castSpellFeedback leaves the field
    /// unchanged. Handlers are added on every call, so calling Init twice with the same components
    /// makes each event fire twice.
    /// </summary>
    public void Init(Animator animator = null, UnitAttackFeedback attackFeedback = null, UnitCastSpellFeedback castSpellFeedback = null,
        BaseUnitDieFeedback dieFeedback = null, BaseUnitCastFeedback castFeedback = null)
    {
        if (animator != null) {
            this.animator = animator;
        }
        if (attackFeedback == null) {
            this.attackFeedback = GetComponent<UnitAttackFeedback>();
        }
        else {
            this.attackFeedback = attackFeedback;
        }
        if (castSpellFeedback != null) {
            this.castSpellFeedback = castSpellFeedback;
        }
        if (dieFeedback == null) {
            this.dieFeedback = GetComponent<BaseUnitDieFeedback>();
        } else {
            this.dieFeedback = dieFeedback;
        }
        if (castFeedback == null) {
            this.castFeedback = GetComponent<BaseUnitCastFeedback>();
        } else {
            this.castFeedback = castFeedback;
        }
        collectFeedback = GetComponent<UnitCollectionFeedback>();

        // Goes through the field, so an attack feedback found by lookup is hooked as well as one
        // that was passed in.
        if (this.attackFeedback != null) {
            this.attackFeedback.OnFeedbackAction += OnFeedbackAction;
            this.attackFeedback.OnFeedbackEnded += OnFeedbackEnded;
        }
        // Goes through the parameter, so only a cast-spell feedback passed to this call is hooked
        // here.
        if (castSpellFeedback != null) {
            castSpellFeedback.OnFeedbackAction += OnFeedbackAction;
            castSpellFeedback.OnFeedbackEnded += OnFeedbackEnded;
        }
        if (collectFeedback != null) {
            collectFeedback.OnFeedbackAction += OnFeedbackAction;
            collectFeedback.OnFeedbackEnded += OnFeedbackEnded;
        }
    }

    private void OnDestroy()
    {
        if (opponentUnit != null) {
            opponentUnit.OnDead -= OnUnitDead;
        }

        if (attackFeedback != null) {
            attackFeedback.OnFeedbackAction -= OnFeedbackAction;
            attackFeedback.OnFeedbackEnded -= OnFeedbackEnded;
        }
        if (castSpellFeedback != null) {
            castSpellFeedback.OnFeedbackAction -= OnFeedbackAction;
            castSpellFeedback.OnFeedbackEnded -= OnFeedbackEnded;
        }
        if (collectFeedback != null) {
            collectFeedback.OnFeedbackAction -= OnFeedbackAction;
            collectFeedback.OnFeedbackEnded -= OnFeedbackEnded;
        }
    }

    /// <summary>
    /// Only Dash and Collect announce a start; a Cast sent through PlayFeedback raises no
    /// OnActionStart.
    /// </summary>
    private void OnFeedbackStart(UnitAnimationStates actionState) {
        if (actionState == UnitAnimationStates.Dash || actionState == UnitAnimationStates.Collect) {
            if (OnActionStart != null) {
                OnActionStart(this);
            }
        }
    }

    /// <summary>
    /// A sender that matches none of the stored instances is ignored.
    /// </summary>
    private void OnFeedbackAction(BaseUnitFeedback sender)
    {
        if (sender == attackFeedback) {
            OnFeedbackAction(UnitAnimationStates.Attack);
        }
        else if (sender == castSpellFeedback)
        {
            OnFeedbackAction(UnitAnimationStates.Cast);
        }
        else if (sender == collectFeedback)
        {
            OnFeedbackAction(UnitAnimationStates.Collect);
        }
    }
    /// <summary>
    /// Dash raises no hit. With no attack feedback, PlayDash raises OnActionStart and OnActionEnded
    /// but never OnActionHit.
    /// </summary>
    private void OnFeedbackAction(UnitAnimationStates actionState) {
        if (actionState == UnitAnimationStates.Attack || actionState == UnitAnimationStates.Collect || actionState == UnitAnimationStates.Cast) {
            if (OnActionHit != null) {
                OnActionHit(this);
            }
        }
    }

    /// <summary>
    /// Matched by concrete type, not by reference, so a dash started through the attack feedback
    /// ends with OnActionEnded reporting Attack, not Dash.
    /// </summary>
    private void OnFeedbackEnded(BaseUnitFeedback sender)
    {
        if (sender is UnitAttackFeedback) {
            OnFeedbackEnded(UnitAnimationStates.Attack);
        }
        else if (sender is UnitCastSpellFeedback)
        {
            OnFeedbackEnded(UnitAnimationStates.Cast);
        }
        else if (sender is UnitCollectionFeedback)
        {
            OnFeedbackEnded(UnitAnimationStates.Collect);
        }
    }

    private void OnFeedbackEnded(UnitAnimationStates endedState) {
        if (OnActionEnded != null) {
            OnActionEnded(this, endedState);
        }
    }

    /// <summary>
    /// Repeating the current state does nothing except for GetHit, which replays its clip from the
    /// start each time. For example, Idle then Idle plays nothing and raises nothing, while GetHit
    /// then GetHit restarts the hit clip. AnimationStateChanged is raised before any playback, so
    /// listeners see the new state before any feedback events.
    /// </summary>
    public void SetState(UnitAnimationStates state) {
        UnitAnimationStates oldState = currentState;

        currentState = state;

        bool isChangedState = oldState != currentState;
        if (AnimationStateChanged != null && isChangedState) {
            AnimationStateChanged(this, currentState, oldState);
        }

        if (isChangedState) {
            if (currentState == UnitAnimationStates.Dash || currentState == UnitAnimationStates.Collect || currentState == UnitAnimationStates.Cast) {
                PlayFeedback(currentState);
            }
            else if (currentState == UnitAnimationStates.Dead || currentState == UnitAnimationStates.Attack) {
                PlayState(currentState);
            }
            else {
                PlayState(currentState);
            }
        }
        else if (currentState == UnitAnimationStates.GetHit) {
            PlayState(currentState);
        }
    }

    /// <summary>
    /// Dash both plays its own clip and starts the attack feedback; for Collect and Cast any
    /// animation is left to their feedback.
    /// </summary>
    private void PlayFeedback(UnitAnimationStates state) {
        BaseUnitFeedback feedback = null;
        switch (state)
        {
            case UnitAnimationStates.Dash:
                feedback = attackFeedback;
                PlayState(UnitAnimationStates.Dash);
                break;
            case UnitAnimationStates.Collect:
                feedback = collectFeedback;
                break;
            case UnitAnimationStates.Cast:
                feedback = castSpellFeedback;
                break;
        }

        if (feedback != null) {
            // Stops attack and cast feedback before starting the new one. The start is announced
            // only after StartFeedback is called.
            StopAllRoutine();
            feedback.StartFeedback();
            OnFeedbackStart(state);
        }
        else {
            // Without a component, the start, hit and end sequence fires at once, so OnActionEnded
            // listeners still get their call.
            OnFeedbackStart(state);
            OnFeedbackAction(state);
            OnFeedbackEnded(state);
        }
    }

    /// <summary>
    /// Public and bypasses SetState, so it changes the clip without updating currentState or
    /// raising AnimationStateChanged.
    /// </summary>
    public void PlayState(UnitAnimationStates state, bool randomTime = false) {
        if (animator != null) {
            switch (state)
            {
                case UnitAnimationStates.Dash:
                    animator.Play(UnitAnimationTrigger.dash);
                    break;
                case UnitAnimationStates.Attack:
                    animator.Play(UnitAnimationTrigger.attack);
                    break;
                case UnitAnimationStates.SpecialAttack:
                    // SpecialAttack is the only state driven by a trigger instead of a direct
                    // Play.
                    animator.SetTrigger(UnitAnimationTrigger.specialAttack);
                    break;
                case UnitAnimationStates.Idle:
                    animator.Play(UnitAnimationTrigger.idle);
                    break;
                case UnitAnimationStates.Cast:
                    animator.Play(UnitAnimationTrigger.cast);
                    break;
                case UnitAnimationStates.Running:
                    animator.Play(UnitAnimationTrigger.run);
                    break;
                case UnitAnimationStates.GetHit:
                    // Layer 0 at normalized time 0 restarts the clip even if it is already
                    // playing.
                    animator.Play(UnitAnimationTrigger.getHit, 0 ,0f);
                    break;
                case UnitAnimationStates.Dead:
                    animator.Play(UnitAnimationTrigger.dead);
                    break;
                case UnitAnimationStates.Win:
                    animator.Play(UnitAnimationTrigger.win);
                    break;
            }

            // Runs on every call that has an animator, including states with no matching case.
            ResetAllTrigger();

            if (randomTime) {
                SetRandomAnimationTime();
            }
        }
        else {
            // Without an animator only Dead has any effect, and it hides the whole GameObject.
            if (state == UnitAnimationStates.Dead) {
                gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Every public entry point goes through SetState, so the same-state rule there applies to all
    /// of them.
    /// </summary>
    public void PlayDash()
    {
        SetState(UnitAnimationStates.Dash);
    }
    public void PlaySpecialAttack()
    {
        SetState(UnitAnimationStates.SpecialAttack);
    }
    public void PlayGetHit()
    {
        SetState(UnitAnimationStates.GetHit);
    }
    public void PlayAttack()
    {
        SetState(UnitAnimationStates.Attack);
    }
    public void PlayCollect() {
        SetState(UnitAnimationStates.Collect);
    }
    public void PlayIdle()
    {
        SetState(UnitAnimationStates.Idle);
    }

    public void PlayRun()
    {
        SetState(UnitAnimationStates.Running);
    }
    public void PlayDead()
    {
        SetState(UnitAnimationStates.Dead);
    }
    public void PlayWin()
    {
        SetState(UnitAnimationStates.Win);
    }
    public void PlayCast() {
        SetState(UnitAnimationStates.Cast);
    }

    private void OnUnitDead(BaseCharacterUnit sender)
    {
        
    }

    private void ResetAllTrigger() {
        StartCoroutine(ResetAllTriggerRoutine());
    }

    /// <summary>
    /// Waits one frame before clearing, so a trigger set this frame stays set until then. Only
    /// idle, dead, run and specialAttack are cleared.
    /// </summary>
    IEnumerator ResetAllTriggerRoutine() {
        yield return null;
        animator.ResetTrigger(UnitAnimationTrigger.idle);
        animator.ResetTrigger(UnitAnimationTrigger.dead);
        animator.ResetTrigger(UnitAnimationTrigger.run);
        animator.ResetTrigger(UnitAnimationTrigger.specialAttack);
    }

    void SetRandomAnimationTime()
    {
       StartCoroutine(RandomAnimationRoutine());
    }

    /// <summary>
    /// After 0.2 seconds of scaled time, replays whatever state layer 0 is in at a normalized time
    /// from Util.GetRandomRange(0, 0.9f). This offsets where the clip runs from.
    /// </summary>
    IEnumerator RandomAnimationRoutine()
    {
        yield return new WaitForSeconds(0.2f);
        animator.Play(animator.GetCurrentAnimatorStateInfo(0).shortNameHash, 0, Util.GetRandomRange(0, 0.9f));
    }

    /// <summary>
    /// Collect feedback is not stopped here.
    /// </summary>
    void StopAllRoutine() {
        if (attackFeedback != null) {
            attackFeedback.StopFeedback();
        }
        if (castSpellFeedback != null) {
            castSpellFeedback.StopFeedback();
        }
    }

    /// <summary>
    /// Needs an animator from Awake or Init; it toggles the component without a null check.
    /// </summary>
    public void DisableAnimations() {
        animator.enabled = false;
    }

    public void EnableAnimations() {
        animator.enabled = true;
    }

    /// <summary>
    /// State-changed listeners receive the new state first, then the old one.
    /// </summary>
    public delegate void AnimationStateChangedHandler(UnitAnimationController sender, UnitAnimationStates newState, UnitAnimationStates oldState);
    public delegate void OnActionEndedHandler(UnitAnimationController sender, UnitAnimationStates endedState);

    public delegate void OnAttackHitHandler(UnitAnimationController sender);
    public delegate void OnAttackStartHandler(UnitAnimationController sender);
}

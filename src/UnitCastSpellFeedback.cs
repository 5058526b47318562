/*
 * Plays a spell cast: it fires the spell trigger and spawns the optional casting effect at the
 * unit. The action is raised after waitBeforeAction, and the end after waitAfterAction more.
 */
using System.Collections;
using UnityEngine;

public class UnitCastSpellFeedback : BaseUnitFeedback
{
    public GameObject castEffect;
    public float waitBeforeAction;
    public float waitAfterAction;
    protected string castSpellTrigger = "spell";

    protected override IEnumerator FeedbackRoutineBody()
    {
        SetTriggerAndReset(castSpellTrigger);
        
        CreateCastingEffect();
        yield return new WaitForSeconds(waitBeforeAction);
        
        RaiseOnFeedbackAction();
        yield return new WaitForSeconds(waitAfterAction);

        RaiseOnFeedbackEnd();
    }

    private void CreateCastingEffect()
    {
        if (castEffect != null)
        {
            GameObject instance = Instantiate(castEffect);
            CastSpellEffect effect = instance.GetComponent<CastSpellEffect>();
            // The effect's coroutine runs on this component, so Unity stops it if this object is
            // disabled or destroyed.
            StartCoroutine(effect.PlayEffect());
            instance.transform.localPosition = transform.position;
        }
    }
}

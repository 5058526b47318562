/*
 * Queues character units as they die and plays their death feedback when PlayDeadFeedback is
 * called. Register subscribes only character units, and OnUnitDestroy unsubscribes them. Each unit
 * either uses its own die feedback or gets the default particle-and-dissolve effect.
 * PlayDeadEffect is where a unit finishes: it is removed from the queue, a grave may be raised for
 * an opponent, and the fight resolver advances once the queue is empty.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


public class DeadEffectSpawner : BaseEffectSpawner {
    public WavesController wavesController;
    public FightResolver fightResolver;
    public SelfDestroy particlePrefab;
    public GameplaySoundController gameplaySoundController;

    GraveSpawner graveSpawner;

    /// <summary>
    /// Units waiting for their death to finish playing; OnDead keeps duplicates out.
    /// </summary>
    List<BaseCharacterUnit> deadUnits = new List<BaseCharacterUnit>();

    void Start() {
        graveSpawner = GetComponent<GraveSpawner>();
    }

    protected override void OnDestroy() {
        base.OnDestroy();
    }

    public override void Register(BaseGameUnit unit, params MonoBehaviour[] unitComponentEffects) {
        BaseCharacterUnit characterUnit = unit as BaseCharacterUnit;
        if(characterUnit != null) {
            characterUnit.OnDead += OnDead;

            base.Register(unit, unitComponentEffects);
        }
    }

    protected override void OnUnitDestroy(BaseGameUnit unit) {
        BaseCharacterUnit characterUnit = unit as BaseCharacterUnit;
        characterUnit.OnDead -= OnDead;
        
        base.OnUnitDestroy(unit);
    }

    void OnDead(BaseCharacterUnit sender) {
        if(!deadUnits.Contains(sender)) {
            deadUnits.Add(sender);
        }
    }

    /// <summary>
    /// With no dead units the fight advances at once. The loop runs backwards because
    /// PlayDeadEffect removes entries while the loop is still going.
    /// </summary>
    public void PlayDeadFeedback() {
        if(deadUnits.Count == 0) {
            // if it has no dead units. then go to the next state immediately
            fightResolver.GoToNextState();
        }

        for(int i = deadUnits.Count - 1; i>= 0; i--) {
            BaseUnitDieFeedback diefeedback = deadUnits[i].animationController.dieFeedback;
            if(diefeedback != null) {
                diefeedback.PlayDieFeedback(deadUnits[i], this, gameplaySoundController);
            }
            else {
                PlayDeadEffect(deadUnits[i]);
            }
            
        }
    }

    /// <summary>
    /// Callers can pass false to skip the particle while still fading dissolve effects and
    /// finishing the unit.
    /// </summary>
    public void PlayDeadEffect(BaseCharacterUnit unit, bool playParticle = true) {
        if(playParticle) {
            SelfDestroy p = Util.CreatePrefab(particlePrefab, effectContainer.transform, false);
            p.transform.position = unit.transform.position;
        }
        

        if(unitComponentEfffects.ContainsKey(unit)) {
            MonoBehaviour[] effects = unitComponentEfffects[unit];
            foreach(MonoBehaviour effect in effects) {
                DissolveEffect dissolveEffect = effect as DissolveEffect;
                if(dissolveEffect != null) {
                    dissolveEffect.FadeOut();
                }

                
            }

        }

        unit.RaiseDeadAnimationFinished();

        OpponentUnit opponent = unit as OpponentUnit;
        // Skeleton opponents never leave graves; GraveSpawner decides for the rest.
        if(opponent != null && opponent.OpponentTribe != EnemyTribe.Skeleton) {
            graveSpawner.CreateGrave(unit.GetMainSlot(), wavesController);
        }


        deadUnits.Remove(unit);

        // GoToNextState fires only for the last pending unit; with three dead units, only the
        // third call advances the fight.
        if(deadUnits.Count == 0) {
            fightResolver.GoToNextState();
        }

    }

}

/*
 * Adds visual effects to a player character on the same GameObject. On Start, a run effect is
 * spawned and attached as a child. On each attack, a slash effect is spawned and destroyed after
 * two seconds. The attack subscription is added in Awake and removed in OnDestroy.
 */
using UnityEngine;

public class UnitEffectController : MonoBehaviour 
{
    PlayerCharacterUnit playerCharacterUnit;

    void Awake()
    {
        playerCharacterUnit = GetComponent<PlayerCharacterUnit>();

        if (playerCharacterUnit != null)
        {
            playerCharacterUnit.OnAttack += OnAttackFx;
        }
    }
    
    void Start()
    {
        if (playerCharacterUnit != null && ReferenceHolder.instance != null)
        {
            GameObject fx = Instantiate(ReferenceHolder.instance.runFx, transform.position, Quaternion.identity) as GameObject;
            fx.transform.parent = transform;
            // Sits half a unit above the character's pivot and, as a child, moves with it.
            fx.transform.localPosition = new Vector3(0, 0.5f, 0);
        }
    }
    void OnDestroy()
    {
        if (playerCharacterUnit != null)
        {
            playerCharacterUnit.OnAttack -= OnAttackFx;
        }
    }

    public void OnAttackFx(PlayerCharacterUnit sender, IDestructible target, bool isElementalAbility)
    {
        if(TestGameplay.IsBotPlay) {
            return;
        }

        // The slash appears one unit above the character, is skipped in bot play, and is destroyed
        // after 2 seconds.
        Destroy(Instantiate(ReferenceHolder.instance.SlashFx, transform.position + Vector3.up, Quaternion.identity), 2f);
    }
}

/*
 * Makes a player unit react to obstacles it touches. When a trigger collider with an IObstacle
 * unit is entered, the obstacle acts on the character, but only if it is the locked target or not
 * a wave member. The character is cached from the same GameObject in Awake.
 */
using UnityEngine;

public class UnitObstructedController : MonoBehaviour
{
    private PlayerCharacterUnit characterUnit;
    
	private void Awake()
    {
        characterUnit = gameObject.GetComponent<PlayerCharacterUnit>();
    }

    private void OnTriggerEnter(Collider other)
    {
        BaseGameUnit unit = other.gameObject.GetComponent<BaseGameUnit>();
        if (unit != null && unit is IObstacle)
        {
            TakeAction(unit);
        }
    }

    private void TakeAction(BaseGameUnit otherUnit)
    {
        BaseGameUnit target = characterUnit.LockedTargetUnit;
        if(otherUnit == target || !otherUnit.IsWaveMember)
        {
            IObstacle obstable = otherUnit as IObstacle;
            if(obstable != null)
            {
                obstable.TakeActionOnCharacter(characterUnit);
            }
        }
    }
}

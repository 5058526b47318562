/*
 * An obstacle that always counts as a wave member and exempts only player characters holding its
 * passive ability, RockIgnoring unless Init sets another.
 */
using UnityEngine;

public class BlockingObstacleUnit : BaseGameUnit, IObstacle {
    
    private GameObject top;

    private PassiveAbilityTypes obstacleType = PassiveAbilityTypes.RockIgnoring;

    public float GetWorldY()
    {
        // Reports the height of top when set, otherwise the obstacle's own height.
        if (top != null)
        {
            return top.transform.position.y;
        }
        return transform.position.y;
    }

    public override bool IsWaveMember
    {
        get { return true; }
    }

    public void Init (PassiveAbilityTypes obstacleType) {
        this.obstacleType = obstacleType;
    }
    
    public void TakeActionOnCharacter (PlayerCharacterUnit character) { }
    
    public virtual bool IsCharacterImmune (BaseCharacterUnit unit) {
        var player = unit as PlayerCharacterUnit;

        return player != null && player.HasPassiveAbility(obstacleType);
    }
}

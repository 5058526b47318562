/*
 * Holds one enemy's info, its stats and its ability ids as a comma-separated string. Id comes from
 * the enemy info and is null when there is none.
 */
using System.Collections.Generic;

public class OpponentCharacter
{
    public EnemyInfoVO enemyInfoVO;
    public string abilities;
    public Stats stats;
    public string Id
    {
        get
        {
            string ret = null;
            if (enemyInfoVO != null)
            {
                ret = enemyInfoVO.id;
            }
            return ret;
        }
    }
    List<AbilityVO> AbilityList;
    public List<AbilityVO> Abilities
    {
        get
        {
            // Parsed from abilities on first access and kept for later reads.
            if (AbilityList == null)
            {
                AbilityList = AbilityVO.GetAbilityList(abilities);
            }
            return AbilityList;
        }
    }

    public void SetAbilities(List<string> abilities)
    {
        // When IsNullOrEmpty holds, an empty string is stored. Otherwise the ids are joined, so a
        // and b become "a,b".
        if (abilities.IsNullOrEmpty())
        {
            this.abilities = string.Empty;
        }
        else {
            this.abilities = string.Join(",", abilities.ToArray());
        }
    }
}

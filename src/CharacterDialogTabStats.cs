using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Stats of a hero: hit points, attack and defense with everything worn, and what the equipment
/// adds to them.
/// </summary>
public class CharacterDialogTabStats : MonoBehaviour
{
    public Text hpText;
    public Text atkText;
    public Text defText;
    [Header("Equipment bonus (optional)")]
    public Text hpBonusText;
    public Text atkBonusText;
    public Text defBonusText;

    public void SetStats(PlayerCharacterRO character)
    {
        Stats total = character.TotalStats;
        hpText.text = total.hitPoint.ToString();
        atkText.text = total.Attack.ToString();
        defText.text = total.Defense.ToString();

        Stats bonus = character.GetExtraStats();
        SetBonus(hpBonusText, bonus.hitPoint);
        SetBonus(atkBonusText, bonus.Attack);
        SetBonus(defBonusText, bonus.Defense);
    }

    void SetBonus(Text bonusText, int bonus)
    {
        if (bonusText == null)
        {
            return;
        }
        bonusText.gameObject.SetActive(bonus != 0);
        bonusText.text = (bonus > 0 ? "+" : string.Empty) + bonus;
    }
}

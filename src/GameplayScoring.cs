/*
 * Keeps a running tally of damage dealt to opponents and taken by the player's characters, and
 * turns it into the score shown in scoreText. Register hooks a unit's HP-change and destroy
 * events, and each HP drop is routed by the sender's type into a counter. After the
 * GameplayManager reports a revive, damage still adds to the running totals but not to the pair
 * TotalScore reads, so the score holds its value from the moment of the revive.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class GameplayScoring : MonoBehaviour
{
    public int HighestDamage
    {
        get { return highestDamage; }
    }

    public bool PaidToContinue
    {
        get { return paidToContinue; }
    }

    public int DamageInflicted
    {
        get { return damageInflicted; }
    }

    public int DamageReceived
    {
        get { return damageReceived; }
    }

    public int TotalScore
    {
        get
        {
            // Example: 120 inflicted and 50 received before any revive, with a multiplier of 1.25,
            // give 70 × 1.25 = 87.5, rounded up to 88. Taking more than dealing gives a negative
            // value, which the next line clamps to 0.
            int val = Mathf.CeilToInt((DamageInflictedBeforePayToContinue - DamageReceivedBeforePayToContinue) * GameConfig.Instance.ScoreMultiplier);
            return Mathf.Max(0, val);
        }
    }

    public Text scoreText;

    GameplayManager gameplay;
    protected List<BaseGameUnit> registeredUnits = new List<BaseGameUnit>();

    bool paidToContinue = false;
    int highestDamage = 0;
    int damageInflicted = 0;
    int DamageInflictedBeforePayToContinue = 0;
    int damageReceived = 0;
    int DamageReceivedBeforePayToContinue = 0;

    void Awake()
    {
        gameplay = GetComponent<GameplayManager>();
        gameplay.OnRevived += OnRevived;
    }

    void Start()
    {
        UpdateScoreText();
    }

    void OnDestroy()
    {
        gameplay.OnRevived -= OnRevived;

        // Iterates over a copy because OnUnitDestroy removes each unit from registeredUnits, and
        // changing a List inside its own foreach throws.
        List<BaseGameUnit> units = registeredUnits.ToList<BaseGameUnit>();
        foreach (BaseGameUnit unit in units)
        {
            OnUnitDestroy(unit);
        }
    }

    void OnRevived(GameplayManager sender)
    {
        paidToContinue = true;
    }

    public void Register(BaseGameUnit unit)
    {
        IHealthChanged dmgUnit = unit as IHealthChanged;
        if (dmgUnit != null)
        {
            dmgUnit.OnHPChanged += OnHealthChanged;
            unit.OnUnitDestroy += OnUnitDestroy;
            registeredUnits.Add(unit);
        }
    }

    void OnUnitDestroy(BaseGameUnit unit)
    {
        IHealthChanged dmgUnit = unit as IHealthChanged;
        dmgUnit.OnHPChanged -= OnHealthChanged;
        unit.OnUnitDestroy -= OnUnitDestroy;
        registeredUnits.Remove(unit);
    }

    void OnHealthChanged(IHealthChanged sender, int newHP, int oldHP, int maxHP, int originalChange, AttackInfo attackSpec)
    {
        int damage = oldHP - newHP;
        // Heals make damage negative and are ignored. A zero change still refreshes the text.
        if (damage >= 0)
        {
            if (sender is PlayerCharacterUnit)
            {
                IncreaseDamageReceived(damage);
            }
            else if (sender is OpponentUnit)
            {
                IncreaseDamageInflicted(damage);
            }
            UpdateScoreText();
        }
    }

    void UpdateScoreText()
    {
        if (scoreText != null)
        {
            scoreText.text = TotalScore.ToString();
        }
    }

    private void IncreaseDamageInflicted(int amount)
    {
        damageInflicted += amount;
        if (!paidToContinue)
        {
            DamageInflictedBeforePayToContinue += amount;
        }
    }

    private void IncreaseDamageReceived(int amount)
    {
        damageReceived += amount;
        if (!paidToContinue)
        {
            DamageReceivedBeforePayToContinue += amount;
        }
    }
}

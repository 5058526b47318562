/*
 * Holds the outcome of a finished battle for the result screen: score, trophies, reward items,
 * currency balance, battle stats and the chests won, sorted by colour. The reward list, balance
 * and stats are created on first access through their properties, so callers can add to them
 * without null checks. SetFirstTimeWin and SetLevelUp derive flags from a LevelVO. SetLevelUp also
 * raises LevelUpEvent, which the level initializer forwards to analytics.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class BattleRewardItem
{
    public InventoryType inventory_id;
    public string cms_id;
    public int amount;
}

public class BattleStats
{
    public int highest_damage;
    public int total_enemies_defeated;
}

public class LevelResultManager : MonoBehaviour
{
    public delegate void LevelUpHandler(int newLevel);
    public event LevelUpHandler LevelUpEvent;

    public int Score
    {
        get { return score; }
        set { score = value; }
    }

    public int Trophy
    {
        get { return trophy; }
        set { trophy = value; }
    }

    public List<BattleRewardItem> RewardItems
    {
        get 
        {
            if (rewardItems == null)
            {
                rewardItems = new List<BattleRewardItem>();
            }
            return rewardItems; 
        }
    }

    public PlayerCurrencyRO RewardBalance
    {
        get 
        {
            if (rewardBalance == null)
            {
                rewardBalance = new PlayerCurrencyRO();
            }
            return rewardBalance; 
        }
    }

    public BattleStats Stats
    {
        get 
        {
            if (stat == null)
            {
                stat = new BattleStats();
            }
            return stat; 
        }
        set
        {
            stat = value;
        }
    }

    /// <summary>
    /// Soft currency and trophies gained from chests, on top of the level's own reward.
    /// </summary>
    public int ChestSC1
    {
        get { return RewardBalance.SoftCurrency1; }
    }

    public int ChestTP
    {
        // Chest trophies are read from the same field as Trophy; there is no separate chest count.
        get { return Trophy; }
    }

    public bool FirstTimeWin
    {
        get { return firstTimeWin; }
    }

    public bool LevelUp
    {
        get { return levelUp; }
    }

    public int MaxStamina
    {
        get { return maxStamina; }
    }

    public bool isHelperFromFriend;

    int score;
    int trophy;
    bool firstTimeWin;
    bool levelUp;
    int maxStamina;
    List<BattleRewardItem> rewardItems;
    PlayerCurrencyRO rewardBalance;
    BattleStats stat;

    [System.Obsolete]
    public List<CharRewardResult> characterRewards = new List<CharRewardResult>();
    public List<ChestReward> bronzeChest = new List<ChestReward>();
    public List<ChestReward> silverChest = new List<ChestReward>();
    public List<ChestReward> goldChest = new List<ChestReward>();

    public void AddReward(ChestReward reward)
    {
        // Rewards with any other chestColor are dropped without being stored.
        switch (reward.chestColor)
        {
            case ChestColor.Bronze:
                bronzeChest.Add(reward);
                break;
            case ChestColor.Silver:
                silverChest.Add(reward);
                break;
            case ChestColor.Gold:
                goldChest.Add(reward);
                break;
        }
    }

    public CharRewardResult GetCharacterRewardById(string characterId)
    {
        // First throws InvalidOperationException when no reward has this id.
        return characterRewards.First<CharRewardResult>(character => character.charID == characterId);
    }

    public void AddCharacterReward(string cmsId)
    {
        BattleRewardItem reward = new BattleRewardItem();
        // Character rewards always have amount 1, while equipment rewards take the amount given.
        reward.inventory_id = InventoryType.Character;
        reward.cms_id = cmsId;
        reward.amount = 1;
        RewardItems.Add(reward);
    }

    public void AddEquipmentReward(string cmsId, int amount)
    {
        BattleRewardItem reward = new BattleRewardItem();
        reward.inventory_id = InventoryType.Equipment;
        reward.cms_id = cmsId;
        reward.amount = amount;
        RewardItems.Add(reward);
    }

    public void SetFirstTimeWin(LevelVO level)
    {
        // Only a level that has never been played sets the flag, and nothing in this class sets it
        // back to false.
        if (level.PlayCount == 0)
        {
            firstTimeWin = true;
        }
    }

    public void SetLevelUp(LevelVO level)
    {
        UserRO user = ApiHandleService<PlayerService>.Instance.player.user;
        int userExp = user.Exp;
        // Compares the user's level before and after adding this level's reward_xp. Example: if
        // the current Exp maps to user_level 4 and Exp plus reward_xp maps to 5, levelUp is set
        // and LevelUpEvent fires once with 5. maxStamina takes the new level's value either way.
        int newExp = userExp + level.reward_xp;

        UserLevelVO oldUserLevel = UserService.Instance.GetUserLevelVOByExp(userExp);
        UserLevelVO newUserLevel = UserService.Instance.GetUserLevelVOByExp(newExp);

        maxStamina = newUserLevel.max_stamina;
        if (oldUserLevel.user_level < newUserLevel.user_level)
        {
            levelUp = true;
            if (LevelUpEvent != null)
            {
                LevelUpEvent(newUserLevel.user_level);
            }
        }
    }

    public void Reset()
    {
        // Clears rewards, currency counts, stats and chest lists. Score, trophy, the two flags and
        // maxStamina keep their values.
        RewardItems.Clear();
        RewardBalance.soft_currency1 = 0;
        RewardBalance.soft_currency2 = 0;
        RewardBalance.hard_currency = 0;
        this.Stats.highest_damage = 0;
        this.Stats.total_enemies_defeated = 0;
        characterRewards.Clear();
        bronzeChest.Clear();
        silverChest.Clear();
        goldChest.Clear();
    }
}

/*
 * Base model for an owned item, with nullable server fields behind getters that supply defaults.
 * Stats and sell price come from the item's info at its level, and base stats and sell price stay
 * cached until ResetLevelDependedVariables runs. Setting a non-empty iuid registers the item with
 * the inventory service. GetItemSlots and SlotsAmount split a stackable amount into cells.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class PlayerItemRO
{
	public enum LockType{
		Unlocked,
		Locked,
		None
	}

    private string stringIuid;
    public int? uuid;
    public int? level;
    public int? exp;
    public int? amount;
    public LockType lockState;
    public ItemInfoVO itemInfo;
    public DateTime created_at;

    public string IUID
    {
		get{ return iuid; }
    }

    public string iuid
    {
        get
        {
            return stringIuid;
        }
        set
        {
            // A null or empty value is ignored, which keeps any earlier id and skips registration.
            // Registration runs before the field is stored.
            if (string.IsNullOrEmpty (value)) {
                return;
            }
            CSharpSingleton<InventoryService>.Instance.AddItem (value, this);
            stringIuid = value;
        }
    }

	public virtual PlayerItemRO Clone(){
		// MemberwiseClone is a shallow copy, so itemInfo and the cached stats are shared with the
		// clone.
		return (PlayerItemRO)MemberwiseClone ();
	}

    public bool? is_locked{
		set{
			// A null flag means LockType.None. Otherwise the lock service maps the flag to an enum
			// value.
			if (value != null) {
				lockState = ApiHandleService<LockItemService>.Instance.GetEnumOfLockState ((bool)value);
			}else{
				lockState = LockType.None;
			}
		}
	}
    public int UUID{
        // A missing uuid reads as -1. Level, Exp and Amount default to 1, 0 and 0.
        get{ return uuid??(-1);}
    }

    public int Level
    {
        get { return level ?? 1; }
    }
    public int Exp
    {
        get { return exp ?? 0; }
    }
    public int Amount
    {
        get { return amount ?? 0; }
    }

	private Stats baseStats;

	public Stats BaseStats{
		get{
			if (baseStats == null) {
				baseStats = GetBaseStats ();
			}
			return baseStats;
		}
	}

	public void ResetLevelDependedVariables(){
		baseStats = null;
		sellPrice = null;
	}


	private int? sellPrice;

	public int SellPrice{
		get{
			if (sellPrice == null) {
				sellPrice = itemInfo.GetSellPrice (Level);
			}
			return sellPrice.Value;
		}
	}

	public Stats ExtraStats{
		get{
			Stats extraStats = GetExtraStats ();
			// ExtraStats and TotalStats are rebuilt on each read and stamped with the info's
			// damage type, which overwrites the type set by the overrides.
			extraStats.damageType = itemInfo.damage_type;
			return extraStats;
		}
	}

	public Stats TotalStats{
		get{
			Stats totalStats = GetTotalStats ();
			totalStats.damageType = itemInfo.damage_type;
			return totalStats;
		}
	}

	virtual protected Stats GetTotalStats(){
		return ExtraStats + BaseStats;
	}


	virtual protected Stats GetBaseStats(){
		return itemInfo.GetStats (Level);
	}

	virtual public Stats GetExtraStats(){
		return new Stats ();
	}

	virtual public PlayerItemRO GetNextEvolution(){
		PlayerItemRO clone = Clone ();
		return clone;
	}

	public float RequireExpFloat{
		get{
			float customMax = (float)itemInfo.exp_required_to_max_level;
			float customMaxLevel = (float)itemInfo.max_level;

			// For example, 900 exp to max level with a max_level of 10 gives 900 / 9 = 100 per
			// level.
			float requiredExp = customMax / (customMaxLevel - 1f);
			return requiredExp;
		}
	}

	public int RequireExp{
		get{
			int requiredExpInt = Mathf.FloorToInt (RequireExpFloat);
			return requiredExpInt;
		}
	}

	public bool isMaxLevel(){
		return Level == itemInfo.max_level;
	}



    private int GetLimitAmountPerCell()
    {
        int limitAmountPerCell = itemInfo.StackableAmount;
        return limitAmountPerCell;
    }

    public List<SelectableItemTO> GetItemSlots()
    {
        List<SelectableItemTO> result = new List<SelectableItemTO>();

        int limitAmountPerCell = GetLimitAmountPerCell();
        SelectableItemTO originalItem = new SelectableItemTO(this);

        // Amount 25 with a limit of 10 yields cells of 10, 10 and 5. Amount 20 yields two cells of
        // 10. An amount at or below the limit yields one cell holding the original item.
        if (itemInfo.IsStackable() && amount != null && amount.Value > limitAmountPerCell)
        {
            int amountLeft = amount.Value;
            List<SelectableItemTO> separatedItems = new List<SelectableItemTO>();

            while (amountLeft > 0)
            {
                int amountToTake;
                int value = amountLeft - limitAmountPerCell;

                if (value < 0)
                {
                    amountToTake = amountLeft;
                }
                else
                {
                    amountToTake = limitAmountPerCell;
                }
                amountLeft = value;

                SelectableItemTO separatedItem = originalItem.SeparateCell(amountToTake, false);
                separatedItems.Add(separatedItem);

            }
            result.AddRange(separatedItems);
        }
        else
        {
            result.Add(originalItem);
        }

        return result;
    }

    public int SlotsAmount
    {
        get
        {
            if (itemInfo != null && itemInfo.IsStackable())
            {
                // The cell count is the amount divided by the per-cell limit, rounded up: 25 / 10
                // gives 3. A non-stackable item counts as 1 cell if it has any amount and 0
                // otherwise. Both branches need amount to be set, because .Value throws on null.
                return Mathf.CeilToInt((float)amount.Value / GetLimitAmountPerCell());
            }
            else
            {
                if (amount.Value >= 1)
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
        }
    }
}

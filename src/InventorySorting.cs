/*
 * Tracks a sort option and a direction for an inventory view, and provides the comparison used to
 * order items. Init takes an enum value and fills the option names from that enum.
 * RotateSortingType and RotateDirection step these settings, refresh the label and arrows, and
 * raise OnSortingChanged. The static CompareBySortingType first orders items by a selection
 * filter. It then sums per-key comparisons weighted by powers of ten, so a higher-priority key
 * outweighs all lower ones, and negates the sum for ascending order.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Linq;

public class InventorySorting : MonoBehaviour
{
	public event System.Action<InventorySorting> OnSortingChanged;

	public const int sortingMorePriorityMultiplier = 10;

	public Text sortingTypeText;
	public GameObject sortingAscendingArrow;
	public GameObject sortingDescendingArrow;

	int currentSortingType;
	List<string> sortingOptions = new List<string>();
	SortingDirection direction = SortingDirection.Descending;

	void Awake()
	{
		UpdateSortingTypeText();
		UpdateDirectionGraphic();
	}

	public int CurrentSortingTypeInt{
		get{
			// Wraps the index to 0 once it passes the last option, so RotateSortingType can simply
			// increment. With no options the index is always 0.
			if (currentSortingType >= sortingOptions.Count) {
				currentSortingType = 0;
			}
			return currentSortingType;
		}
	}

	public SortingDirection Direction
	{
		get {
			return direction;
		}
	}
	public void Init<TEnum>(TEnum sortingType,SortingDirection direction) where TEnum:System.IConvertible{
		sortingOptions = System.Enum.GetNames (typeof(TEnum)).ToList<string>();
		// Casting through object unboxes the enum, which needs TEnum's underlying type to be int.
		// The stored index is the enum's numeric value, so it lines up with the name list only
		// when values run 0, 1, 2 and so on.
		currentSortingType = (int)((object)sortingType);
		this.direction = direction;

		UpdateSortingTypeText();
		UpdateDirectionGraphic();
	}
	public TEnum GetSortingType<TEnum>() where TEnum:System.IConvertible{
		int total = System.Enum.GetValues(typeof(TEnum)).Length;
		// Wraps against this enum's value count, before the option-count wrap in
		// CurrentSortingTypeInt.
		if (currentSortingType >= total) {
			currentSortingType = 0;
		} 
		return (TEnum)((object)CurrentSortingTypeInt);
	}
	public string GetSortingTypeString()
	{
		if (sortingOptions.Count== 0)
		{
			return string.Empty;
		}
		string sortingTypeString = sortingOptions[CurrentSortingTypeInt];
		return Util.GetWord(sortingTypeString,sortingTypeString);
	}


	public void RotateSortingType()
	{
		++currentSortingType;
		UpdateSortingTypeText();
		if (OnSortingChanged != null)
		{
			OnSortingChanged(this);
		}
	}

	public void RotateDirection()
	{
		// Steps the numeric value modulo 2, so it flips between the values 0 and 1.
		direction = (SortingDirection)(((int)direction+1) %2);
		UpdateDirectionGraphic();
		if (OnSortingChanged != null)
		{
			OnSortingChanged(this);
		}
	}

	void UpdateSortingTypeText()
	{
		if (sortingTypeText != null)
		{
			sortingTypeText.text = GetSortingTypeString();
		}
	}

	void UpdateDirectionGraphic()
	{
		bool isAscending = direction == SortingDirection.Ascending;
		if (sortingAscendingArrow != null)
		{
			sortingAscendingArrow.SetActive(isAscending);
		}
		if (sortingDescendingArrow != null)
		{
			sortingDescendingArrow.SetActive(!isAscending);
		}
	}

	public static string GetCaptionBySorting( PlayerItemRO item, CharacterSortingOptions sortingType)
	{
		if (item == null) {
			return string.Empty;
		}
		PlayerCharacterRO character = item as PlayerCharacterRO;
		string caption = string.Empty;
		string postfix = Util.GetWord(sortingType.ToString(),string.Empty) ;
		switch (sortingType) {
		case CharacterSortingOptions.sort_level:
		// Acquired-date sorting shows the level caption, not a date.
		case CharacterSortingOptions.sort_acquired_date:
			caption = Util.GetWord (CharacterSortingOptions.sort_level.ToString (), string.Empty) + " " + item.Level;
			break;
		case CharacterSortingOptions.sort_attack:
			caption = postfix + " "+item.TotalStats.Attack;
			break;
		case CharacterSortingOptions.sort_defense:
			caption = postfix + " "+item.TotalStats.Defense;
			break;
		case CharacterSortingOptions.sort_element:
			if(character!=null)
				caption = ElementalManager.GetElementName( character.characterInfo.elemental);
			break;
		case CharacterSortingOptions.sort_health:
			caption = postfix + " "+item.TotalStats.hitPoint;
			break;
		// Star sorting shows no caption.
		case CharacterSortingOptions.sort_star:
			break;
		}
		return caption;
	}

	public static int CompareBySortingType(CharacterSortingOptions sortingOption,SortingDirection direction, PlayerItemRO item1, PlayerItemRO item2, InventoryGrid.ItemFilterHandler selectionFilter, bool showSelectableBefore)
	{
		// Missing items or missing item info compare equal.
		if (item1 == null || item2 == null ||
			item1.itemInfo == null || item2.itemInfo == null)
		{
			return 0;
		}
		if (selectionFilter != null)
		{
			// When exactly one item passes the filter, that decides the order outright.
			// int.MaxValue or int.MinValue outweighs any weighted sum, and this return also skips
			// the ascending negation.
			if (!selectionFilter.Invoke(item1) && selectionFilter.Invoke(item2))
			{
				if (showSelectableBefore)
				{
					// selectable before
					return int.MaxValue;
				}
				else
				{
					// unselectable before
					return int.MinValue;
				}
			}
			else if (selectionFilter.Invoke(item1) && !selectionFilter.Invoke(item2))
			{
				if (showSelectableBefore)
				{
					// selectable before
					return int.MinValue;
				}
				else
				{
					// unselectable before
					return int.MaxValue;
				}
			}
		}

		PlayerCharacterRO char1 = item1 as PlayerCharacterRO;
		PlayerCharacterRO char2 = item2 as PlayerCharacterRO;

		int compareValue = 0;
		CharacterSortingOptions sortingType = sortingOption;
		switch (sortingType)
		{
			case CharacterSortingOptions.sort_level:
				// Weights are 1000, 100 and 10 for priorities 3, 2 and 1. Item2 is compared
				// against item1, so higher values come first in descending order. For example,
				// equal levels with 5 stars on item2 and 4 on item1 give 100 plus the id term.
				compareValue = GetCompareValueByPriority(item2.Level, item1.Level, 3) +
					GetCompareValueByPriority(item2.itemInfo.stars, item1.itemInfo.stars, 2) +
					GetCompareValueByPriority(item2.itemInfo.id, item1.itemInfo.id, 1);
				break;
			case CharacterSortingOptions.sort_star:
				compareValue = GetCompareValueByPriority(item2.itemInfo.stars, item1.itemInfo.stars, 3) +
					GetCompareValueByPriority(item2.Level, item1.Level,2) +
					GetCompareValueByPriority(item2.itemInfo.id, item1.itemInfo.id, 1);

				break;
			case CharacterSortingOptions.sort_attack:
				compareValue = GetCompareValueByPriority(item2.TotalStats.Attack, item1.TotalStats.Attack, 2) +
					GetCompareValueByPriority(item2.itemInfo.id, item1.itemInfo.id,1);
				break;
			case CharacterSortingOptions.sort_defense:
				compareValue = GetCompareValueByPriority(item2.TotalStats.Defense, item1.TotalStats.Defense, 2) +
					GetCompareValueByPriority(item2.itemInfo.id, item1.itemInfo.id,1);
				break;
			case CharacterSortingOptions.sort_health:
				compareValue = GetCompareValueByPriority(item2.TotalStats.hitPoint, item1.TotalStats.hitPoint, 2) +
					GetCompareValueByPriority(item2.itemInfo.id, item1.itemInfo.id,1);
				break;
			case CharacterSortingOptions.sort_element:
				// This option requires both items to be PlayerCharacterRO, since the casts above
				// are dereferenced here without a check.
				compareValue = GetCompareValueByPriority((int)char2.characterInfo.elemental, (int)char1.characterInfo.elemental, 3) +
					GetCompareValueByPriority(item2.itemInfo.stars, item1.itemInfo.stars, 2) +
					GetCompareValueByPriority(item2.itemInfo.id, item1.itemInfo.id,1);
				break;
			case CharacterSortingOptions.sort_acquired_date:
				// Compares created_at directly, with no weighted tie-break keys.
				compareValue = item2.created_at.CompareTo (item1.created_at);
				break;
		}

		if (direction == SortingDirection.Ascending)
		{
			// Flipping the sign reverses every weighted result; for example, -110 becomes 110.
			compareValue = -compareValue;
		}
		return compareValue;
	}

	protected static int GetComparePriorityMultiplier(int priority)
	{
		// Returns 10 raised to the priority; for priority 3 this is 1000.
		int multiplier = (int)Mathf.Floor(Mathf.Pow(sortingMorePriorityMultiplier, priority));
		return multiplier;
	}

	protected static int GetCompareValueByPriority(int comparing1, int comparing2, int priority)
	{
		// Int32.CompareTo gives -1, 0 or 1, so each key adds at most one multiplier. The lower
		// keys together add at most 110 against a higher key's 1000, so they never outweigh it.
		return comparing1.CompareTo(comparing2) * GetComparePriorityMultiplier(priority);
	}
	protected static int GetCompareValueByPriority(float comparing1, float comparing2, int priority)
	{
		return comparing1.CompareTo(comparing2) * GetComparePriorityMultiplier(priority);
	}
	protected static int GetCompareValueByPriority(string comparing1, string comparing2, int priority)
	{
		return comparing1.CompareTo(comparing2) * GetComparePriorityMultiplier(priority);
	}
}

using System.Collections.Generic;

/// <summary>
/// Decides whether an offer is shown from level-style restriction lists. Each filter holds a
/// current value, an optional saved value and an optional offset base.
/// </summary>
public class BaseOfferFilter
{
    public bool showCurrentOfferPermanently = false;
    List<FilterVO> filters = new List<FilterVO>();

    public BaseOfferFilter() { }

    public void Reset()
    {
        filters = new List<FilterVO>();
    }

    public void AddCondition(int[] restrictionValues, int? savedValue, int currentValue, int? initSavedValue = null)
    {
        filters.Add(new FilterVO(restrictionValues, savedValue, currentValue, initSavedValue));
    }

    public void AddCondition(FilterVO filterCondition)
    {
        filters.Add(filterCondition);
    }

    // logic section
    public bool IsOfferPassFilter()
    {
        // if there is no restriction, shows offer
        if (AllOffersHasNoRestrictions()) return true;

        // if game progress doesn't reach any of restriction criteria, hide offer
        var reachMinRest = IsAllOffersReachMinOfRestriction();
        // With showCurrentOfferPermanently, reaching the first restriction is enough. Otherwise at
        // least one filter must also allow a new step past its saved value.
        if (showCurrentOfferPermanently) return reachMinRest;
        else return reachMinRest && IsRestrictionsAllowToShowAnyOffers();
    }

    bool IsAllOffersReachMinOfRestriction()
    {
        foreach (FilterVO filterVO in filters)
        {
            if (!IsGameProgressReachMinOfRestriction(
                filterVO.restrictionValues, filterVO.currentValue, filterVO.initSavedValue))
            {
                return false;
            }
        }
        return true;
    }

    bool AllOffersHasNoRestrictions()
    {
        foreach (FilterVO filterVO in filters)
        {
            if (!IsNullOrEmpty(filterVO.restrictionValues)) return false;
        }
        return true;
    }

    bool IsRestrictionsAllowToShowAnyOffers()
    {
        foreach (FilterVO filterVO in filters)
        {
            if (!IsNullOrEmpty(filterVO.restrictionValues)
                && IsRestrictionsAllowToShowOffer(
                    filterVO.restrictionValues, filterVO.savedValue, filterVO.currentValue, filterVO.initSavedValue))
            {
                return true;
            }
        }
        return false;
    }

    public bool IsGameProgressReachMinOfRestriction(int[] restrictionValues, int currentValue, int? initSavedValue = null)
    {
        if (restrictionValues == null || restrictionValues.Length == 0) return true;
        
        if (initSavedValue != null)
            restrictionValues = UpdateRestrictionValuesByInitValue(initSavedValue, restrictionValues);

        // Only the first element is checked, so restriction lists are expected in ascending order.
        if (currentValue < restrictionValues[0])
        {
            return false;
        }
        return true;
    }

    int[] UpdateRestrictionValuesByInitValue(int? initSavedValue, int[] restrictionValues)
    {
        int[] updatedRestrictionValues = new int[restrictionValues.Length];
        for (int i = 0; i < updatedRestrictionValues.Length; i++)
        {
            // Shifts thresholds so 1 maps to the initial saved value. Example: restrictions 3, 6
            // with init 5 become 7, 10.
            updatedRestrictionValues[i] = restrictionValues[i] + (int)initSavedValue - 1;
        }

        return updatedRestrictionValues;
    }

    public bool IsRestrictionsAllowToShowOffer(int[] restrictionValues, int? savedValue, int currentValue, int? initSavedValue = null)
    {
        if (initSavedValue != null)
            restrictionValues = UpdateRestrictionValuesByInitValue(initSavedValue, restrictionValues);

        // If there's no saved value (first time play/install)
        // Hide if current player level is lower than min of
        // restriction values (passed in restriction part upper part).
        
        // ** Done in IsGameProgressReachMinOfRestriction() **

        // If there's is saved value and current player level is equal or
        // lower than saved value, hide them and show another offer.
        // ex. show offer fo level 6 only
        // saved value = 6, current = 6 will hide the offer
        if (savedValue == null)
        {
            // With no saved value the offer is shown, and the minimum level is left to
            // IsGameProgressReachMinOfRestriction.
            return true;
        }
        
        if (savedValue != null && currentValue <= (int)savedValue)
        {
            return false;
        }

        // if the restriction level doesn't exist in the list
        // hide the offer
        int? nextLevelCheck = GetNextNumber(restrictionValues, (int)savedValue);
        // With no threshold above the saved value there is no next step, so the offer is hidden.
        // Example: restrictions 3, 6, 9, saved 6 and current 8 gives next 9, and 8 < 9 hides the
        // offer.
        if (nextLevelCheck == null) return false;

        if (nextLevelCheck != null && currentValue < (int)nextLevelCheck)
        {
            return false;
        }

        // Case output : allow to show offer
        // 1. don't have saved value (first time player)
        // 2. saved value is lower than it's restriction value

        // If the current level is higher than last restriction,
        // we will check if they player still have the saved value in last restriction level or not
        // if not, show offer for last restriction level

        // set variable
        int lastRestrictionLevel = restrictionValues[restrictionValues.Length - 1];

        // check
        if (currentValue >= lastRestrictionLevel)
        {
            if (savedValue != null && (int)savedValue >= lastRestrictionLevel)
            {
                return false;
            }
        }

        return true;
    }

    int? GetNextNumber(int[] numberList, int currentNumber)
    {
        int? nextNumber = null;
        for (int i = 0; i < numberList.Length; i++)
        {
            if (numberList[i] > currentNumber)
            {
                nextNumber = numberList[i];
                break;
            }
        }
        return nextNumber;
    }

    bool IsNullOrEmpty(int[] arrayValues)
    {
        return arrayValues == null || arrayValues.Length == 0;
    }

    public class FilterVO
    {
        public int[] restrictionValues;
        public int? savedValue;
        public int currentValue;
        public int? initSavedValue;

        public FilterVO(int[] restrictionValues, int? savedValue, int currentValue, int? initSavedValue)
        {
            this.restrictionValues = restrictionValues;
            this.savedValue = savedValue;
            this.currentValue = currentValue;
            this.initSavedValue = initSavedValue;
        }
    }
}

/*
 * Rolls random chest drops for a pool from a weighted item table. GetDrops picks a drop count and
 * draws from the table once per drop. The table is built from the pool's filters for the inventory
 * type in priority order: each CMS character or equipment gets the weight of the first filter it
 * matches. A dummy no-drop entry, whose weight stands for rolling nothing, can be added to the
 * table.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class ChestPoolHelper
{
    /// <summary>
    /// Sentinel key for the no-drop share of a weight table; GetDrops discards draws equal to it,
    /// so it must be the same instance that GetDropWeights&lt;T&gt; adds.
    /// </summary>
    private ItemInfoVO noDrop = new ItemInfoVO();//Dummy item to represent no drops

    public List<ItemInfoVO> GetDrops(string poolId, InventoryType inventoryType, int minDrop, int maxDrop)
    {
        List<ItemInfoVO> drops = new List<ItemInfoVO>();

        int dropCount = RandomService.Instance.Range(Util.GetClassName(this, null), minDrop, maxDrop + 1);

        Dictionary<ItemInfoVO, float> dropWeights = this.GetDropWeights(poolId, inventoryType);

        for (int i = 0; i < dropCount; i++)
        {
            // Each draw is independent, so one item can appear several times, and draws landing on
            // the no-drop entry or returning null are skipped, leaving between zero and dropCount
            // items.
            ItemInfoVO drop = Utilities.RandomByWeight(dropWeights);
            if (drop != null && drop != this.noDrop)
            {
                drops.Add(drop);
            }
        }

        return drops;
    }

    public Dictionary<ItemInfoVO, float> GetDropWeights(string poolId, InventoryType inventoryType)
    {
        List<ChestPoolFilterVO> filters = this.GetPrioritizedFilters(poolId, inventoryType);
        if (filters == null || filters.Count == 0)
        {
            return null;
        }

        Dictionary<ItemInfoVO, float> dropWeights = null;
        // Character pools weigh the CMS character list; every other inventory type weighs the CMS
        // equipment list.
        if (inventoryType == InventoryType.Character)
        {
            dropWeights = this.GetDropWeights<CharacterInfoVO>(CMSinfoService.Instance.cmsInfo.characters, filters);
        }
        else
        {
            dropWeights = this.GetDropWeights<EquipmentInfoVO>(CMSinfoService.Instance.cmsInfo.equipments, filters);
        }

        return dropWeights;
    }

    private Dictionary<ItemInfoVO, float> GetDropWeights<T>(List<T> items, List<ChestPoolFilterVO> filters) where T : ItemInfoVO
    {
        if (items == null || items.Count == 0 || filters == null || filters.Count == 0)
        {
            return null;
        }

        Dictionary<ItemInfoVO, float> dropWeights = new Dictionary<ItemInfoVO, float>();
        foreach (T item in items)
        {
            float dropWeight = this.GetDropWeight<T>(item, filters);
            // If the same key occurs again later in the list, its later weight overwrites the
            // earlier one and a later zero or negative weight removes it; items never given a
            // positive weight are not added.
            bool containsKey = dropWeights.ContainsKey(item);

            if (!containsKey && dropWeight > 0)
            {//Doesn't have weight set yet but received a weight. Saving.
                dropWeights.Add(item, dropWeight);
            }
            else if (containsKey && dropWeight > 0)
            {//Got updated weighted. Reassigning.
                dropWeights[item] = dropWeight;
            }
            else if (containsKey && dropWeight <= 0)
            {//Got removed from drop list. Remove from dictionary.
                dropWeights.Remove(item);
            }
        }

        //Check if nodrop is allowed by at least one entry
        List<string> droppingIds = dropWeights.Keys.Select(item => item.id).ToList();
        // Filters naming an item_cms_id whose item has no positive weight here enable the no-drop
        // entry, and the largest multiplier among them is the no-drop fraction; for example a
        // filter with multiplier 0.25 naming an item absent from the CMS list makes a quarter of
        // draws yield nothing.
        List<ChestPoolFilterVO> noDropAllowed = filters.FindAll(filter => !string.IsNullOrEmpty(filter.item_cms_id) && !droppingIds.Contains(filter.item_cms_id));
        if (noDropAllowed != null && noDropAllowed.Count > 0)
        {
            float totalDropWeight = dropWeights.Values.Sum();
            float noDropPercentage = noDropAllowed.Max(filter => filter.drop_chance_multiplier);
            float noDropWeight = this.GetNoDropWeight(totalDropWeight, noDropPercentage);
            if (noDropWeight > 0)
            {
                dropWeights.Add(this.noDrop, noDropWeight);
            }
        }

        return dropWeights;
    }

    //Calculates nodrop drop weight.
    public float GetNoDropWeight(float totalDropWeight, float noDropPercentage)
    {
        // The weight is scaled so that noDrop / (total + noDrop) equals the clamped fraction: with
        // totalDropWeight 30 and 0.25, totalWeight = 30 / 0.75 = 40 and the result is 10, i.e. 10
        // of 40. A fraction of 1 returns 0, since no finite weight reaches it.
        noDropPercentage = Mathf.Clamp01(noDropPercentage);

        float dropPercentage = 1 - noDropPercentage;
        if (dropPercentage <= 0)
        {
            return 0;
        }

        float totalWeight = totalDropWeight / dropPercentage;
        float noDropWeight = totalWeight * noDropPercentage;
        return noDropWeight;
    }

    //The first matching filter, in priority order, decides the drop weight
    private float GetDropWeight<T>(T item, List<ChestPoolFilterVO> filters) where T : ItemInfoVO
    {
        if (item == null || filters == null || filters.Count == 0)
        {
            return 0;
        }

        float dropWeight = 0;

        // Only the first non-null match counts: a matching filter with multiplier 0 excludes the
        // item even if a later filter would weight it. Example: default_drop_distribution 10 and
        // multiplier 1.5 give 15; no match gives 0.
        foreach (ChestPoolFilterVO filter in filters)
        {
            if (filter == null)
            {
                continue;
            }

            bool filterMatched = this.IsFilterMatched<T>(item, filter);
            if (filterMatched)
            {
                dropWeight = item.default_drop_distribution * filter.drop_chance_multiplier;
                break;
            }
        }

        return dropWeight;
    }

    private bool IsFilterMatched<T>(T item, ChestPoolFilterVO filter) where T : ItemInfoVO
    {
        if (item == null || filter == null)
        {
            return false;
        }

        // Every criterion the filter sets must hold, while null or empty ones are ignored, so a
        // filter with none set matches every item; after one check fails the later ones are
        // skipped.
        bool result = true;

        if (result)
        {
            if (!string.IsNullOrEmpty(filter.item_cms_id))
            {
                result = result && (item.id == filter.item_cms_id);
            }
        }

        if (result)
        {
            if (filter.filter_stars != null)
            {
                result = result && (item.stars == filter.filter_stars.Value);
            }
        }

        if (result)
        {
            if (filter.filter_class != null)
            {
                result = result && (this.IsClassMatched<T>(item, filter.filter_class.Value));
            }
        }

        if (result)
        {
            if (filter.filter_brand != null)
            {
                result = result && (this.IsBrandMatched<T>(item, filter.filter_brand.Value));
            }
        }

        if (result)
        {
            if (filter.filter_type != null)
            {
                result = result && (this.IsTypeMatched<T>(item, filter.filter_type.Value));
            }
        }

        if (result)
        {
            if (filter.filter_rarity != null)
            {
                result = result && (this.IsRarityMatched<T>(item, filter.filter_rarity.Value));
            }
        }

        return result;
    }

    private bool IsClassMatched<T>(T item, CharacterInfoVO.CharacterClass classCondition) where T : ItemInfoVO
    {
        if (item == null)
        {
            return false;
        }

        bool result = false;

        CharacterInfoVO character = item as CharacterInfoVO;
        EquipmentInfoVO equipment = item as EquipmentInfoVO;
        if (character != null)
        {
            result = character.character_class == classCondition;
        }
        else if (equipment != null)
        {
            // Equipment matches a class when that class is among its required classes; an item
            // that is neither a character nor equipment never matches.
            result = equipment.requirementsForCharacterClass != null && equipment.requirementsForCharacterClass.Contains(classCondition);
        }

        return result;
    }

    private bool IsBrandMatched<T>(T item, EquipmentInfoVO.ItemBrand brandCondition) where T : ItemInfoVO
    {
        if (item == null)
        {
            return false;
        }

        bool result = false;

        // Brand, type and rarity exist only on equipment, so a character never matches a filter
        // that sets any of them.
        EquipmentInfoVO equipment = item as EquipmentInfoVO;
        if (equipment != null)
        {
            result = equipment.brand == brandCondition;
        }

        return result;
    }

    private bool IsTypeMatched<T>(T item, EquipmentInfoVO.ItemType typeCondition) where T : ItemInfoVO
    {
        if (item == null)
        {
            return false;
        }

        bool result = false;

        EquipmentInfoVO equipment = item as EquipmentInfoVO;
        if (equipment != null)
        {
            result = equipment.item_type == typeCondition;
        }

        return result;
    }

    private bool IsRarityMatched<T>(T item, EquipmentInfoVO.ItemRarity rarityCondition) where T : ItemInfoVO
    {
        if (item == null)
        {
            return false;
        }

        bool result = false;

        EquipmentInfoVO equipment = item as EquipmentInfoVO;
        if (equipment != null)
        {
            result = equipment.rarity == rarityCondition;
        }

        return result;
    }

    //From highest to lowest priority
    private List<ChestPoolFilterVO> GetPrioritizedFilters(string poolId, InventoryType inventoryType)
    {
        List<ChestPoolFilterVO> filters = CMSinfoService.Instance.cmsInfo.chest_pool_char;
        if (inventoryType == InventoryType.Equipment)
        {
            filters = CMSinfoService.Instance.cmsInfo.chest_pool_equips;
        }
        if (filters == null)
        {
            return null;
        }
        filters = filters.FindAll(filter => filter.pool_id == poolId);
        // OrderBy is ascending and stable, so the smallest priority value is tried first and ties
        // keep CMS order.
        filters = filters.OrderBy(filter => filter.priority).ToList();
        return filters;
    }
}

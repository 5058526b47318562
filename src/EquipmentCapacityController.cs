/*
 * Shows and expands the equipment inventory's capacity, reusing the character capacity
 * controller's flow with equipment values. Each equipment inventory change redraws the
 * "used/capacity" label, and the subscription is removed in OnDestroy. The used count adds up
 * SlotsAmount over all equipment, so items taking 1, 1 and 2 slots with a capacity of 50 show
 * "4/50".
 */
using UnityEngine;
using System.Linq;

public class EquipmentCapacityController : InventoryCapacityController
{
	protected override void Awake()
	{
		CSharpSingleton<PlayerEventService>.Instance.OnInventoryEquipmentChanged += HandleOnInventoryEquipmentChanged;
	}

	void HandleOnInventoryEquipmentChanged (PlayerItemRO oldCharacter, PlayerItemRO newCharacter)
	{
		UpdateGraphic();
	}

	public override void HandleExpandButton()
	{
		if (!IsExpandable())
		{
			return ;
		}
		string title = Util.GetWord("equipment_inventory_expand_confirm_title", "Expand Inventory");
		string description = Util.GetWord("equipment_inventory_expand_confirm_description", "Expand your items inventory to {0}?");
		int currentCapacity = ApiHandleService<PlayerService>.Instance.player.user.EquipmentCapacity;
		int expandingAmount = GameConfig.Instance.EquipmentInventoryMaxCapacityExpandAmount;
		// The dialog offers the current capacity plus the expand amount: a capacity of 50 and an
		// amount of 10 reads "Expand your items inventory to 60?".
		description = string.Format(description, (currentCapacity + expandingAmount).ToString());
		SimpleMessageDialog.ShowEquipmentInventoryExpandDialog(dialog.dialogSet, title, description, HandleOnExpansionCompleted);
	}

	public override void UpdateGraphic()
	{
		int currentCapacity = ApiHandleService<PlayerService>.Instance.player.user.EquipmentCapacity;
		int current = CSharpSingleton<InventoryService>.Instance.GetEquipments().AsEnumerable().Sum(i => i.SlotsAmount);
		valueText.text = string.Format("{0}/{1}", current, currentCapacity);
	}

	protected override bool IsExpandable()
	{
		return CSharpSingleton<InventoryService>.Instance.IsEquipmentInventoryExpandable();
	}

	protected override void OnDestroy()
	{
		CSharpSingleton<PlayerEventService>.Instance.OnInventoryEquipmentChanged -= HandleOnInventoryEquipmentChanged;
	}
}

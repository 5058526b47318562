/*
 * Shows how many characters are in the inventory against its capacity and lets the player buy an
 * expansion. The "used/capacity" label is redrawn on Start, on every inventory character change
 * and after a successful expansion, which also plays the capacity effect. Subclasses override
 * UpdateGraphic, IsExpandable, HandleExpandButton and the Awake and OnDestroy subscription pair to
 * reuse this flow for other inventories.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Assertions;

public class InventoryCapacityController : MonoBehaviour
{

	public Text valueText;
	public BaseInventoryDialog dialog;
	public Button expandButton;
	public InventoryCapacityEffectController effectController;

	protected virtual void Awake ()
	{
		CSharpSingleton<PlayerEventService>.Instance.OnInventoryCharacterChanged += HandleOnInventoryCharacterChanged;
	}

	void Start ()
	{
		UpdateGraphic();
	}

	void HandleOnInventoryCharacterChanged (PlayerItemRO oldCharacter, PlayerItemRO newCharacter)
	{
		UpdateGraphic();
	}

	/// <summary>
	/// Opens no dialog when the inventory cannot grow; otherwise the confirmation names the new
	/// size, current capacity plus the configured expand amount, and HandleOnExpansionCompleted
	/// receives the result.
	/// </summary>
	public virtual void HandleExpandButton()
	{
		if (!IsExpandable())
		{
			return ;
		}
		string title = Util.GetWord("character_inventory_expand_confirm_title", "Expand Inventory");
		string description = Util.GetWord("character_inventory_expand_confirm_description", "Expand your heroes inventory to {0}?");
		int currentCapacity = ApiHandleService<PlayerService>.Instance.player.user.CharacterCapacity;
		int expandingAmount = GameConfig.Instance.CharacterInventoryMaxCapacityExpandAmount;
		description = string.Format(description, (currentCapacity + expandingAmount).ToString());
		SimpleMessageDialog.ShowCharacterInventoryExpandDialog(dialog.dialogSet, title, description, HandleOnExpansionCompleted);
	}

	protected void HandleOnExpansionCompleted(bool success, string error)
	{
		if (success)
		{
			UpdateGraphic ();
			effectController.PlayEffect ();
		}
	}

	public virtual void UpdateGraphic()
	{
		// The expand button's state is recomputed on every redraw, so it turns off once the
		// inventory can no longer grow.
		expandButton.interactable = IsExpandable ();

		int currentCapacity = ApiHandleService<PlayerService>.Instance.player.user.CharacterCapacity;
		int current = CSharpSingleton<InventoryService>.Instance.GetCharacters().Count;
		valueText.text = string.Format("{0}/{1}", current, currentCapacity);
	}

	protected virtual bool IsExpandable ()
	{
		return CSharpSingleton<InventoryService>.Instance.IsCharacterInventoryExpandable();
	}

	protected virtual void OnDestroy()
	{
		CSharpSingleton<PlayerEventService>.Instance.OnInventoryCharacterChanged -= HandleOnInventoryCharacterChanged;
	}
}

/*
 * Evolution dialog for equipment. On top of the shared base it shows the next evolution's name and
 * sprite and passes its item type to a variation controller. Init also stores the equipment dialog
 * that opened it, and that dialog is updated after a successful evolve. The success callback plays
 * the evolve scene with a clone of the target whose iuid is cleared. It then points the previous
 * dialog at the evolved item from the server update, and finally lets the base apply the update
 * and go back.
 */
using UnityEngine;
using UnityEngine.UI;

public class LondonEvolveEquipmentDialog : LondonEvolveItemDialog<PlayerEquipmentRO>
{
    public Image equipmentImage;
    public EquipmentSceneVariationController equipmentVariation;
    LondonEquipmentDialog previousDialog;

    public static LondonEvolveEquipmentDialog Init(MainDialogsSet ds, PlayerEquipmentRO targetCharacter, LondonEquipmentDialog previousDialog)
    {
        var dialog = InfinityDialogAbstractClass.Init<LondonEvolveEquipmentDialog>("LondonSimpleDarkDialog", ds, "EquipmentEvolve");
        dialog.SetItem(targetCharacter);
        dialog.SetPreviousDialog(previousDialog);
        return dialog;
    }
    public void SetPreviousDialog(LondonEquipmentDialog previousDialog)
    {
        this.previousDialog = previousDialog;
    }
    protected override void FillEvolveItemInfo()
    {
        base.FillEvolveItemInfo();

        PlayerEquipmentRO nextEvolution = targetItem.GetNextEvolution() as PlayerEquipmentRO;

        itemNameText.text = nextEvolution.equipmentInfo.Name;
        equipmentImage.sprite = nextEvolution.equipmentInfo.Sprite;
        // The variation controller is optional; when it is unassigned, only the name and sprite
        // change.
        if (equipmentVariation != null)
        {
            equipmentVariation.itemType = nextEvolution.equipmentInfo.item_type;
        }
    }

    protected override void OnEvolveItemServiceCallback(PlayerRO playerUpdate)
    {
        PlayerEquipmentRO equipmentClone = targetItem.Clone() as PlayerEquipmentRO;
        equipmentClone.iuid = null;

        EvolveEquipmentSceneController evolveEquipmentSceneController = EvolveEquipmentSceneController.Init(equipmentClone);
        evolveEquipmentSceneController.PlayScene();

        // Matches by the next evolution's item id, preferring the copy with the evolved item's iuid. If none is found, null is passed. The previous
        // dialog must be non-null here.
        var nextEvolutionId = targetItem.GetNextEvolution().itemInfo.id;
        previousDialog.SetEquipment(playerUpdate.equipments.Find(equipment => equipment.iuid == targetItem.iuid && equipment.itemInfo.id == nextEvolutionId)
            ?? playerUpdate.equipments.Find(equipment => equipment.itemInfo.id == nextEvolutionId));
        
        base.OnEvolveItemServiceCallback(playerUpdate);
    }

}

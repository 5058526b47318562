/*
 * Dark dialog for picking an ability for one character slot. The public Init builds the dialog
 * from the "LondonSimpleDarkDialog" prefab, stores the player, character and slot through SetData,
 * and sets the title. InitializeDialog then hands the stored character, the slot and the slot's
 * ability type to the embedded controller. When the controller reports a backend ability change,
 * the dialog goes back.
 */
using SelectAbilityDialog;
using UnityEngine;

public class LondonSelectAbilityDialog : LondonBaseDarkDialog
{
    private PlayerRO player;
    private PlayerCharacterRO character;
    private AbilityVO.AbilityType abilityType;
    private CharacterSlotAbilityRO abilitySlot;

    public void SetData(PlayerRO player, PlayerCharacterRO character, CharacterSlotAbilityRO abilitySlot)
    {
        this.character = character;
        this.player = player;
        // The ability type is read from the slot's info, so abilitySlot must not be null here.
        this.abilityType = abilitySlot.slotInfo.ability_type;
        this.abilitySlot = abilitySlot;
    }

    private static LondonSelectAbilityDialog Init(MainDialogsSet ds)
    {
        return InfinityDialogAbstractClass.Init<LondonSelectAbilityDialog>("LondonSimpleDarkDialog", ds, "SelectAbilityDialog");
    }

    public static LondonSelectAbilityDialog Init(MainDialogsSet ds, PlayerRO player, PlayerCharacterRO character, CharacterSlotAbilityRO abilitySlot)
    {
        var dialog = LondonSelectAbilityDialog.Init(ds);
        dialog.SetData(player, character, abilitySlot);
        dialog.title.text = Util.GetWord("abilities", "Abilities");
        return dialog;
    }

    public override void InitializeDialog()
    {
        base.InitializeDialog();

        // Reads the fields stored by SetData, so SetData must have run before this hook is
        // reached.
        this.dialogController.Init(this, this.character, this.abilitySlot, this.abilityType);
        this.dialogController.OnAbilityChangedOnBackendEvent += this.ReturnBack;
    }

    private void ReturnBack()
    {
        this.Back();
    }

    public SelectAbilityDialogController dialogController;
}

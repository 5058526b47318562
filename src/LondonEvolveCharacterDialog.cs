/*
 * Evolution dialog for a character. The shared base fills in the materials and price, and this
 * class adds the next evolution's name and 3D model. Init builds it from the dark dialog template
 * and sets the character, which fills the view. It also attaches a tutorial component that points
 * back at the dialog. The tutorial interface's ready event is forwarded to the dialog's ready
 * event, and the evolve button is the tutorial target. On a successful evolve it plays the evolve
 * scene with a clone of the target whose iuid is cleared, then lets the base update the player and
 * go back.
 */
using System;
using UnityEngine;

public class LondonEvolveCharacterDialog : LondonEvolveItemDialog<PlayerCharacterRO>, ITutorialUIComponent
{
    public GameObject modelContainer;
    private GameObject characterModel;

    [HideInInspector]
    public GameObject tutorialCharacter;

    protected event EventHandler OnReadyForTutorial;

    event EventHandler ITutorialUIComponent.OnReadyForTutorial
    {
        add { dialogEvents.DialogReadyEvent += value; }
        remove { dialogEvents.DialogReadyEvent -= value; }
    }

    public static LondonEvolveCharacterDialog Init(MainDialogsSet ds, PlayerCharacterRO targetCharacter)
	{
        var dialog = InfinityDialogAbstractClass.Init<LondonEvolveCharacterDialog>("LondonSimpleDarkDialog", ds, "CharacterEvolve");
        dialog.SetItem(targetCharacter);

        dialog.gameObject.AddComponent<UpgradeCharacterEvolveButton>().lessonObject = dialog;

        return dialog;
    }

    public GameObject GetTutorialButton(string tutorialKey = null)
    {
        return evolveButton.gameObject;
    }

    protected override void FillEvolveItemInfo()
    {
        base.FillEvolveItemInfo();

        PlayerCharacterRO nextEvolution = targetItem.GetNextEvolution() as PlayerCharacterRO;

        itemNameText.text = nextEvolution.characterInfo.Name;
        EraseList(modelContainer.transform);
        characterModel = Singleton<ModelManager>.Instance.Get3DModel(modelContainer, nextEvolution.characterInfo.src);

        if (characterModel != null)
        {
            characterModel.GetComponent<CharacterUIAnimationController>().PlayStanding();
        }
    }

    protected override void OnEvolveItemServiceCallback(PlayerRO playerUpdate)
    {
        PlayerCharacterRO characterClone = targetItem.Clone() as PlayerCharacterRO;
        characterClone.iuid = null;
        EvolveCharacterSceneController evolveCharacterSceneController = EvolveCharacterSceneController.Init(characterClone);
        evolveCharacterSceneController.PlayScene();

        base.OnEvolveItemServiceCallback(playerUpdate);
    }
}

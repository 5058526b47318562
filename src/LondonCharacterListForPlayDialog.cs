using UnityEngine;
using System.Collections.Generic;
using System;

public class LondonCharacterListForPlayDialog : LondonCharacterListDialog
{
    public string CUID;
    public int slotPosition;

    public static new LondonCharacterListForPlayDialog Init(MainDialogsSet ds)
    {
        return InfinityDialogAbstractClass.Init<LondonCharacterListForPlayDialog>(AppConfig.Instance.DialogSettings.simpleDialog, ds, AppConfig.Instance.DialogSettings.gridList);
    }

    public override void InitializeDialog()
    {
        disableBackButton = false;
        base.InitializeDialog();
    }

    protected override void Shown()
    {
        base.Shown();
    }

    public override void SetCharacterList()
    {
        if(CUID == string.Empty )
        {
            List<PlayerCharacter> tempList = new List<PlayerCharacter>();
            List<PlayerCharacter> charList = UserService.Instance.GetAllCharacters(); // all player's characters
            for (int i = 0; i < charList.Count; i++)
            {
                string charId = charList[i].CUID;

                if (CUID!=null && CUID!=string.Empty)
                {
                    if (charList[i].CUID == CUID)
                    {
                        continue;
                    }
                }
                else if (GetTeammateById(charId) != null)
                {
                    continue;
                }
                ConsoleLog.Log("add hero " + charId);
                tempList.Add(charList[i]);
            }

            tempList.Sort(SortByPower);
            
            allChar = tempList ;
        }
        else
        {
            base.SetCharacterList();
        }
        currentDeckCUID = CUID ;
    }

    // setting team list
    public override void ClickCharacterItem( string cuid, string src ) 
    {
        ApiHandleService<TeamSlotService>.Instance.SetTeammate(cuid, slotPosition, "pve" );
        Back();
    }

    protected virtual CharacterTeamVO GetTeammateById(string characterId)
    {
        return ApiHandleService<TeamSlotService>.Instance.FindTeammateById(characterId, "pve" );
    }
	
	protected override void SetButtonForTutorial(PlayerCharacter playerCharacter, CharacterButton newCharacterItem, bool IsLastCharacter)
	{
		if (tutorialCharacter == null)
		{
			if(string.IsNullOrEmpty(GameConfig.Instance.TutorialSelectTeammate)==true)
				tutorialCharacter = newCharacterItem.gameObject;
			else 
				if (GameConfig.Instance.TutorialSelectTeammate == playerCharacter.character_id) tutorialCharacter = newCharacterItem.gameObject;
		}
		if(tutorialCharacter==null && IsLastCharacter)
		{
			ConsoleLog.LogWarning("[tutorial] Wrong character Id on TUTORIAL_SELECT_TEAMMATE param. Or maybe you skip gameplay tutorial and did not receive character from gacha? ");
			tutorialCharacter = newCharacterItem.gameObject;
		}
	}

}

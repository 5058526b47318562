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
            List<PlayerCharacterRO> tempList = new List<PlayerCharacterRO>();
            List<PlayerCharacterRO> charList = CSharpSingleton<InventoryService>.Instance.GetCharacters(); // all player's characters
            for (int i = 0; i < charList.Count; i++)
            {
                string charId = charList[i].IUID;

                if (CUID!=null && CUID!=string.Empty)
                {
                    if (charList[i].IUID == CUID)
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
        dua = CUID ;
    }

    // setting team list
    public override void ClickCharacterItem( PlayerCharacterRO character ) 
    {
        CSharpSingleton<TeamService>.Instance.AddToTeam(0, character.IUID, slotPosition);
        CSharpSingleton<TeamService>.Instance.SaveTeamsToLocal();
        Back();
    }

    protected virtual TeamCharacterRO GetTeammateById(string characterId)
    {
        return CSharpSingleton<TeamService>.Instance.GetTeamCharacters(0).Find(t => t.iuid == characterId);
    }
	
	protected override void SetButtonForTutorial(PlayerCharacterRO playerCharacter, CharacterButton newCharacterItem, bool IsLastCharacter)
	{
		if (tutorialCharacter == null)
		{
			if(string.IsNullOrEmpty(GameConfig.Instance.TutorialSelectTeammate)==true)
				tutorialCharacter = newCharacterItem.gameObject;
			else 
				if (GameConfig.Instance.TutorialSelectTeammate == playerCharacter.characterInfo.id) tutorialCharacter = newCharacterItem.gameObject;
		}
		if(tutorialCharacter==null && IsLastCharacter)
		{
			ConsoleLog.LogWarning("[tutorial] Wrong character Id on TUTORIAL_SELECT_TEAMMATE param. Or maybe you skip gameplay tutorial and did not receive character from gacha? ");
			tutorialCharacter = newCharacterItem.gameObject;
		}
	}

}

/*
 * Last step before a single-player level: the player picks one of the teams, sees the chosen
 * helper and the level's stamina cost, and Play starts the level. Play sets the team and helper
 * as the level's members, spends the stamina on the backend and switches to the battle scene.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class SinglePlayerLobbyDialog : LondonBaseDarkDialog, ITutorialUIComponent
{
	public Text levelName;
	public Text selectTeam;
	public InventoryTeamController teams;
	[Tooltip("Parent of the helper's card")]
	public GameObject helperContainer;
	public Text helperName;
	public Text staminaCostText;
	public Button playButton;
	public Text playButtonText;

	private PlayerCharacterRO helperCharacter;
	private LevelVO level;

	event EventHandler ITutorialUIComponent.OnReadyForTutorial
	{
		add { dialogEvents.DialogReadyEvent += value; }
		remove { dialogEvents.DialogReadyEvent -= value; }
	}

	public static SinglePlayerLobbyDialog Init(MainDialogsSet ds, PlayerCharacterRO helperCharacter)
	{
		SinglePlayerLobbyDialog dialog = Init<SinglePlayerLobbyDialog>("LondonSimpleDarkDialog", ds, "SinglePlayerLobbyDialog");
		dialog.helperCharacter = helperCharacter;
		// The play button is the last step of the play_game lesson.
		dialog.gameObject.AddComponent<PlayGameButtonTutorial>().lessonObject = dialog;
		return dialog;
	}

	public GameObject GetTutorialButton(string tutorialKey = null)
	{
		return playButton.gameObject;
	}

	public override void InitializeDialog()
	{
		disableQuestionButton = true;
		disableYCNButtonsContainer = true;
		disableHeaderImage = true;
		base.InitializeDialog();

		SetButton(playButton, Play, string.Empty);
	}

	protected override void Showing()
	{
		base.Showing();
		FillDialog();
		dialogEvents.RaiseDataLoadedEvent();
	}

	private void FillDialog()
	{
		level = ApiHandleService<LevelService>.Instance.GetPlayingLevel();

		title.text = Util.GetWord("select_team_title", "Select Team");
		levelName.text = level.LevelName;
		selectTeam.text = Util.GetWord("select_team", "Select a team");
		staminaCostText.text = level.stamina_cost.ToString();
		playButtonText.text = Util.GetWord("play_button", "Play");

		EraseList(helperContainer.transform);
		if (helperCharacter != null)
		{
			CharacterButton helperButton = CharacterButton.CreateObject(helperContainer);
			helperButton.SetItem(helperCharacter);
			helperButton.button.interactable = false;
		}
		if (helperName != null)
		{
			helperName.text = helperCharacter != null ? helperCharacter.characterInfo.Name : string.Empty;
		}
	}

	/// <summary>
	/// The team must hold someone and the stamina must cover the level; a shortage opens the
	/// stamina refill.
	/// </summary>
	private void Play()
	{
		int teamId = teams.SelectedTeamId;
		if (CSharpSingleton<TeamService>.Instance.GetTeamCharacters(teamId).Count == 0)
		{
			InGameNotificationManager.Instance.ShowMessage(Util.GetWord("empty_team_warning", "Put at least one hero in the team!"), InGameNotificationManager.MessageColor.Red);
			return;
		}
		if (level.stamina_cost > ApiHandleService<PlayerService>.Instance.player.user.Stamina)
		{
			UserService.Instance.StaminaNotEnough();
			return;
		}

		ApiHandleService<LevelService>.Instance.SetSelectedMembers(teamId, helperCharacter);

		playButton.interactable = false;
		ShowSpinner();
		ApiHandleService<LevelCookerService>.Instance.StartLevel(level.id, new Action[]
		{
			() =>
			{
				HideSpinner();
				CloseAllDialogs();
				SceneManager.Instance.SwitchScene(AppConfig.Scenes.SceneGamePlay);
			},
			() =>
			{
				HideSpinner();
				playButton.interactable = true;
			}
		});
	}
}

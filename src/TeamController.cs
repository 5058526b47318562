/*
 * Builds and tracks the player's team of character units on the team board. SetupTeam creates a
 * unit per character, places it on the board, wires its ability button and one-time abilities,
 * registers it with the lobby when multiplayer is on, and records maxHP; ReviveTeam destroys every
 * unit and repeats setup from startedTeam. Units move from teamUnits to deadUnits through
 * RemoveUnitFromTeam and back through ReviveUnit, which also hands over the old unit's ability
 * button and network links. Chest rewards collect in a list that raises OnRewardCollected for each
 * new entry.
 */
using UnityEngine;
using System.Collections.Generic;

public class TeamController : MonoBehaviour, ITroopController
{
	public delegate void RewardCollectedHandler(TeamController sender);

	[SerializeField]
	private TeamBoardController board;

	public LevelInitializer levelInitializer;

	/// <summary>
	/// Living units; an empty list is what isTeamDead reports as a dead team.
	/// </summary>
	public List<PlayerCharacterUnit> teamUnits;

	public List<BaseCharacterUnit> deadUnits;

	public List<PlayerCharacterRO> startedTeam;

	public UnitFactory unitFactory;

	public TeamAbilityController teamAbilityController;

	public AbilityEffectFactory abilityEffectFactory;

	public CastAbilityView castAbilityView;

	[HideInInspector]
	public List<ChestReward> chests;

	private int teamHP;

	private int maxHP;

	public int minHP;

    [Header("For Coop Only")]
    [SerializeField]
    private TeamMemberPositioning teamMemberPositioning;

	public event HPChangedHandler OnHPChanged;

	public event RewardCollectedHandler OnRewardCollected;

	/// <summary>
	/// Sums each living unit's MaxHP, not its current HP, so the value changes only when units join
	/// or leave teamUnits.
	/// </summary>
	public int TeamHP => GetTeamCurrentHP();

	public int MaxHP => maxHP;

	public float PlayerTotalDistance
	{
		get
		{
			return this.gameObject.transform.position.z;
		}
	}

	public bool isTeamDead()
	{
		return (teamUnits.Count <= 0);
	}

	public TeamBoardController Board
	{
		get
		{
			return board;
		}
	}

    /// <summary>
    /// When none was assigned, this falls back to the board's TeamMemberPositioning on first use
    /// and caches it.
    /// </summary>
    public TeamMemberPositioning Positioning
    {
        get
        {
            if(teamMemberPositioning == null && board != null)
            {
                teamMemberPositioning = board.GetComponent<TeamMemberPositioning>();
            }
            return teamMemberPositioning;
        }
    }

    //check if there character slot is not initialized
    public PlayerCharacterUnit GetUnitWithoutSlot()
    {
    	// Keeps overwriting on each match, so it returns the last unit in list order that has no
    	// slot, or null if every unit has one.
    	PlayerCharacterUnit unit = null;
        foreach(PlayerCharacterUnit i in teamUnits)
        {
        	if(!i.HasSlot()){
        		unit = i;
        	}
        }
        return unit;
    }
    
    // use to restart the battle again
    public void ReviveTeam()
    {
    	// Both lists are destroyed and cleared before SetupTeam rebuilds the team from
    	// startedTeam.
    	foreach(PlayerCharacterUnit i in teamUnits)
        {
        	Destroy(i.gameObject);
        }
        
        foreach(PlayerCharacterUnit i in deadUnits)
        {
        	Destroy(i.gameObject);
        }

        teamUnits.Clear();
        deadUnits.Clear();

        SetupTeam(startedTeam);
    }
    
    public void SetupTeam(List<PlayerCharacterRO> characters)
	{
        bool networkEnable = LobbyManager.Instance != null && LobbyManager.Instance.IsMultiplayerEnable();
		// Replaces the list, so any earlier units stop being tracked here without being destroyed.
		teamUnits = new List<PlayerCharacterUnit>();
		for (int i = 0; i < characters.Count; i++)
		{
			PlayerCharacterRO character = characters[i];
			PlayerCharacterUnit unit = unitFactory.CreatePlayerUnit(character,this);

			// The list index fixes the board slot; see AddUnitToBoard.
			AddUnitToBoard(i, unit);

            unit.gameObject.transform.localPosition = Vector3.zero;

			teamUnits.Add(unit);

            if (networkEnable) {
                unit.ownerID = characters[i].owner_id;
                LobbyManager.Instance.SetupInitialCharacterCoordinates(unit.IUID, unit.unitPosition.x, unit.unitPosition.y);
            }
			teamAbilityController.AddAbilityButton(character, unit);
            ApplyOneTimeAbilities(unit);
        }
        // Runs once, after every ability button has been added.
        teamAbilityController.gameplayManager.abilityContoller.SetAbilityButtonEvent();
        if (networkEnable && Positioning != null)
        {
            LobbyManager.Instance.InitializeNetworkCharacterControllers(Positioning, board, teamUnits);
            LobbyManager.Instance.SetupUnits();
        }
        // maxHP becomes the sum of MaxHP over the newly created units.
        maxHP = GetTeamCurrentHP();
	}

	private void ApplyOneTimeAbilities(BaseCharacterUnit unit)
	{
		foreach(AbilityGameplayTO ability in unit.abilities)
		{
			if(!ability.AbilityInfo.IsOneTimeAbility())
			{
				continue;
			}

			castAbilityView.abilityController.ApplyOneTimeAbility(unit, ability);
		}
	}

	public void SetTeamMaxHP(int value)
	{
		maxHP = value;
	}
	
    //Adding unit to team board
	private void AddUnitToBoard(int unitIndex, PlayerCharacterUnit unit)
	{
		// Shifts units one board row forward and wraps around; e.g. a 3×4 board has 12 slots and
		// an offset of 3, so index 0 lands at (0,1) and index 10 wraps to 13 % 12 = 1, giving
		// (1,0).
		int totalSlot = board.Dimension.x*board.Dimension.y;

		//Camera y offset in tile
		int yOffset = 1;
		int tileOffset = board.Dimension.x*yOffset;

		int shiftedIndex = (unitIndex + tileOffset) % totalSlot;

		//Convert to 2dim array
		int y = Mathf.FloorToInt((float)shiftedIndex / (float)board.Dimension.x);
		int x = shiftedIndex - (y * board.Dimension.x);

		board.AddUnitAtPosition(unit, new IntVector2(x, y), true);
	}

	public void ReviveUnit(PlayerCharacterUnit oldUnit, AbilityGameplayTO ability)
	{
        bool networkEnable = LobbyManager.Instance != null && LobbyManager.Instance.IsMultiplayerEnable();
		PlayerCharacterRO playerCharacterRo = oldUnit.AbilityButton.GetPlayerCharacterRo();
		PlayerCharacterUnit unit = unitFactory.CreatePlayerUnit(playerCharacterRo,this);
        ApplyOneTimeAbilities(unit);
		unit.SetTargetWeight();
		// Revived HP comes from the ability applied to MaxHP and is clamped to the range 0 to
		// MaxHP.
		unit.CurrentHP = Mathf.Clamp(StatModifierAbility.Calculate(ability, unit.MaxHP), 0, unit.MaxHP);
		unit.RaiseOnHPSet();

		board.AddUnitAtRandom(unit, true);

		unit.gameObject.transform.localPosition = Vector3.zero;
		unit.RendererController.EnableFocusCameraLayer();

		abilityEffectFactory.ShowFeedback(unit, ability);

		// The new unit replaces the old one in the team lists and takes over its ability button,
		// which is re-pointed at the new unit.
		teamUnits.Add(unit);
		deadUnits.Remove(oldUnit);
		oldUnit.AbilityButton.ReSetAbilityButton(playerCharacterRo,unit);
		unit.SetAbilityButton(oldUnit.AbilityButton);

		castAbilityView.abilityController.ApplySideEffects(unit, ability);

        unit.AbilityButton.OnButtonPressed += castAbilityView.abilityController.activationEffectController.UpdateAllSlots;

		// In multiplayer the new unit inherits the old unit's coop controller and replaces it both
		// in the lobby's character list and in the controller's unit map under its own IUID.
		if(networkEnable)
		{
            unit.ownerID = playerCharacterRo.owner_id;
            LobbyManager.Instance.SetupInitialCharacterCoordinates(unit.IUID, unit.unitPosition.x, unit.unitPosition.y);
            unit.coopController = oldUnit.coopController;
            oldUnit.coopFeedback.Init(unit);
            LobbyManager.Instance.characterUnits.Remove(oldUnit);
            LobbyManager.Instance.characterUnits.Add(unit);
            unit.coopController.myUnits[unit.IUID] = unit;
		}
	}

	/// <summary>
	/// Moving a unit to deadUnits makes it a candidate for ReviveUnit and counts it in
	/// GetAmountOfDeadUnits.
	/// </summary>
	public void RemoveUnitFromTeam(PlayerCharacterUnit unit)
	{
		teamUnits.Remove(unit);
		deadUnits.Add(unit);
	}

    //method for getting the amount of the team health total
	public int GetTeamCurrentHP()
	{
		int total = 0;

		for(int i=0; i<teamUnits.Count; i++)
		{
			total += teamUnits[i].MaxHP;
		}

		return total;
	}

	public void AddChestReward(ChestReward reward)
	{
		if(chests == null)
		{
			chests = new List<ChestReward>();
		}

		// Null and already-held rewards are ignored, and the event fires only when a reward is
		// actually added.
		if(!chests.Contains(reward) && reward != null)
		{
			chests.Add(reward);

			if(OnRewardCollected!=null)
			{
				OnRewardCollected(this);
			}
		}
	}

    public void EndTurn()
	{
        foreach(var unit in teamUnits)
        {
            unit.EndTurn();
        }
    }

    public IntVector2 GetPosition(UnitSlot slot)
    {
        return slot.Position;
    }

     public int GetAmountOfDeadUnits()
    {
        return deadUnits.Count;
    }

    public int GetMaxAbilitiesUsagePerTurn()
    {
        return levelInitializer.GetPlayerMaxAbilitiesUsagePerTurn();
    }
}

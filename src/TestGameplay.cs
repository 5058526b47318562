/*
 * Holds static debug and playtest settings plus test hooks for a gameplay scene. The static level
 * id, design JSON and team JSON feed GetDebugStartData. FetchPlaytestSpec fills them from the head
 * of the playtest queue and turns on bot play. CollectPlaytestResult appends the finished run's
 * outcome to that same spec. Instant win and lose, and the debug tutorial overrides, act on the
 * current scene's managers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using UnityEngine;

public class TestGameplay : MonoBehaviour 
{
    public static List<PlaytestSpec> playtestSpecs = new List<PlaytestSpec>();
    private static PlaytestSpec currentSpec = null;

    /// <summary>
    /// A debug session needs both a level id and character JSON; design JSON is optional.
    /// </summary>
    public static bool IsDebugSession{ get {
            return !string.IsNullOrEmpty(playLevelId) && !string.IsNullOrEmpty(characterJson);
        } }
    
    public static string playLevelId;
    public static string designJson;
    public static string characterJson;

    public static string uiTutorialJson;

    public static string debugTutorialJson;
    public static string debugTutorialCharactersJson;
    public static string debugTutorialLevelJson;
    public static bool IsDebugTutorial{get{ return !string.IsNullOrEmpty(debugTutorialJson);}}

    private GameplayManager gameplayManager;

    public static bool IsBotPlay { get { return botPlay; } }
    private static bool botPlay = false;
    
    public TeamController team;
    public ChestDropController dropController;
    public GameplayScoring scoring;

    private void Awake()
    {
        gameplayManager = GetComponent<GameplayManager>();
    }

    public void CollectPlaytestResult()
    {
        if (currentSpec == null)
        {
            return;
        }

        PlaytestResult result = new PlaytestResult();

        result.win = gameplayManager.IsPlayerWin;
        result.waveCount = gameplayManager.waveController.CurrentWave;
        result.score = scoring.TotalScore;
        result.totalAttack = scoring.DamageInflicted;
        result.totalDamage = scoring.DamageReceived;

        currentSpec.results.Add(result);
    }

    public void FetchPlaytestSpec()
    {
        // Bot play is cleared first, so it stays off when the queue is empty.
        botPlay = false;

        if (playtestSpecs == null || playtestSpecs.Count == 0)
        {
            currentSpec = null;
            return;
        }
        
        currentSpec = playtestSpecs[0];

        // A spec is removed only when its repeat is already 0 or less at fetch, and repeat is
        // decremented in every case. A spec with repeat 2 is fetched at 2, 1 and 0, giving three
        // runs, and is removed on the third.
        if (currentSpec.repeat <= 0)
            playtestSpecs.RemoveAt(0);
        
        currentSpec.repeat--;

        designJson = currentSpec.levelJson;
        playLevelId = currentSpec.levelId;
        characterJson = currentSpec.teamJson;
        botPlay = true;
    }

    public void OnInstantWin()
    {
        // Every remaining chest goes to the team before the last wave is reported defeated, so an
        // instant win counts as collecting them all.
        List<ChestReward> remainingChests = dropController.GetAllRemainingChests();

        foreach (ChestReward item in remainingChests)
        {
            team.AddChestReward(item);
        }
        
        gameplayManager.OnLastWaveDefeated(null);
    }

    public void OnInstantLose()
    {
        gameplayManager.PlayerDefeated();
    }

    public void ClearTestConfig()
    {
        playLevelId = null;
        designJson = null;
        characterJson = null;
        debugTutorialJson = null;
        debugTutorialCharactersJson = null;
        debugTutorialLevelJson = null;
    }
    
    public LevelStartData GetDebugStartData()
    {
        // LevelService's playLevelId is set to the test level, so later lookups by playLevelId use
        // it.
        ApiHandleService<LevelService>.Instance.playLevelId = playLevelId;
        
        LevelVO testLevel = ApiHandleService<LevelService>.Instance.GetLevel(playLevelId);
        LevelStartData startData = new LevelStartData(testLevel);

        if (!string.IsNullOrEmpty(designJson))
        {
            startData.ParseLevelDesignData(designJson);
            
        }
        // Characters are set from characterJson even when designJson was empty.
        startData.SetCharacters(characterJson);


        // Team totals are recorded on the spec only during a playtest: summed hit points and
        // average physical attack. LINQ's Average throws InvalidOperationException on an empty
        // character list.
        if (currentSpec != null)
        {
            currentSpec.teamTotalHP = startData.playerCharacterList.Select((PlayerCharacterRO unit) => {
                    return unit.GetAllStats().hitPoint;
                }).Sum();

            currentSpec.teamAvgAtkStats = (float) startData.playerCharacterList.Select((PlayerCharacterRO unit) => {
                    return unit.GetAllStats().physicalAttack;
                }).Average();
        }
        
        return startData;
    }

    public void SetupDebugTutorial(LevelStartData startData)
    {
        // The tutorial string is applied first, then level design and characters, each only if
        // given. These replace whatever GetDebugStartData parsed.
        if (startData != null && IsDebugTutorial)
        {
            startData.SetTutorialString(debugTutorialJson);

            if (!string.IsNullOrEmpty(debugTutorialLevelJson))
            {
                startData.ParseLevelDesignData(debugTutorialLevelJson);
            }
            if (!string.IsNullOrEmpty(debugTutorialCharactersJson))
            {
                startData.SetCharacters(debugTutorialCharactersJson);
            }
        }
    }
    
    public List<PlayerCharacterRO> GetPlayerCharacters()
    {
        List<PlayerCharacterRO> playCharList = new List<PlayerCharacterRO>();
        
        List<TeamCharacterRO> charList = UserService.GetTeam("pve");
        // The pve team is sorted by ascending position, so the returned list follows slot order.
        charList.Sort(delegate (TeamCharacterRO s1, TeamCharacterRO s2) 
                      {
                          return s1.position.CompareTo(s2.position);
                      });
        
        foreach (TeamCharacterRO pc in charList)
        {
            playCharList.Add(UserService.Instance.GetCharacter(pc.iuid.ToString()));
        }
        
        List<TeamCharacterRO> helperCharList = UserService.GetTeam("helper");
        // The helper comes from the first entry of the helper team and is always appended last, so
        // that team must not be empty.
        playCharList.Add(UserService.Instance.GetHelperCharacter(helperCharList[0].iuid.ToString()));
        
        return playCharList;
    }

}

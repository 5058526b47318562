/*
 * Sets up a gameplay level from the start data that LevelService provides, and ties gameplay
 * events to analytics reporting. In play mode only, Awake picks the start data from a debug
 * playtest, a co-op session or the normal single-player source, adjusts its tutorial, and
 * subscribes the analytics handlers that OnDestroy later removes. Start then calls InitLevel for
 * single-player sessions. InitLevel pushes the level design into the board, team, waves, drops,
 * resolver and tutorial before StartGame fades in and starts the GameplayManager. Each analytics
 * handler returns early during bot play, so automated playtests report nothing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[ExecuteInEditMode]
public class LevelInitializer : MonoBehaviour
{
    [Header("Environment")]
    public EnvironmentController environmentController;

    [Header("Required")]
    public GameplayManager gameplayManager;
    public TeamController teamController;
    public WavesController waveController;
    public WaveGenerator waveGenerator;
    public ChestDropController dropController;
    public GameplaySoundController soundController;
    public FightResolver resolver;
    public GameplayTutorialController tutorial;
    public GameplayUIController gameplayUI;
    public TeamMover teamMover;

    [Header("Optional")]
    public TestGameplay testGameplay;
    public BerserkController berserkController;

    LevelStartData startData;
    LevelDesign levelDesign;

    void Awake()
    {
        if (Application.isPlaying)
        {
            // Falls back to the TeamMover on the team controller's object when none is assigned in
            // the inspector.
            if (teamMover == null)
            {
                teamMover = teamController.GetComponent<TeamMover>();
            }

            List<LevelVO> data = ApiHandleService<LevelService>.Instance.GetAllLevels();
            // With no level list loaded, the scene goes back to the pre-game loader. levelDesign
            // then stays null, which also keeps Start from running InitLevel.
            if (data == null || data.Count == 0)
            {
                SceneManager.Instance.SwitchScene(AppConfig.Scenes.ScenePreGameLoader, false);
                return;
            }

            // testGameplay is optional, so the playtest spec is fetched only when it is assigned.
            if (testGameplay != null)
            {
                testGameplay.FetchPlaytestSpec();
            }
            // A debug session needs the testGameplay component; without it, the code falls through
            // to the co-op or normal start data.
            if (TestGameplay.IsDebugSession && testGameplay != null)
            {            
                ConsoleLog.Log("[Init Level] Run Test Gameplay");
                startData = testGameplay.GetDebugStartData();
            }
            else if (LobbyManager.Instance != null && LobbyManager.Instance.IsMultiplayerEnable())
            {
                startData = ApiHandleService<LevelService>.Instance.GetLevelCoopStartData();
            }
            else
            {
                startData = ApiHandleService<LevelService>.Instance.GetLevelStartData();
            }

            // This branch calls testGameplay directly, so it relies on that component being
            // assigned whenever IsDebugTutorial is set.
            if (TestGameplay.IsDebugTutorial)
            {
                testGameplay.SetupDebugTutorial(startData);
            }
            else if (!string.IsNullOrEmpty(startData.level.tutorial_design))
            {
                startData.SetTutorialString(startData.level.tutorial_design); //reassign in case of start data from debugging env
                // The tutorial is kept only if it was parsed and its lesson is unfinished; in that
                // case the level's tutorial characters, when listed, are applied through
                // SetCharacters. Otherwise the tutorial is set to null, so InitLevel will not
                // start it.
                if (startData.tutorial != null && !ApiHandleService<TutorialService>.Instance.IsLessonFinished(startData.tutorial.tutorial_id))
                {
                    if (!string.IsNullOrEmpty(startData.level.tutorial_characters))
                    {
                        startData.SetCharacters(startData.level.tutorial_characters);
                    }
                }
                else
                {
                    //Lesson has finished, ignore this tutorial
                    startData.tutorial = null;
                }
                // Runs whether or not the tutorial was kept, as long as the level has a tutorial
                // design.
                startData.SetTutorialGuaranteedReward();
            }

            // Runs only after the start data is built, because both debug branches above read the
            // test configuration first.
            if (TestGameplay.IsDebugSession || TestGameplay.IsDebugTutorial)
            {
                testGameplay.ClearTestConfig();
            }

            levelDesign = startData.levelDesign;

            // Each subscription here has a matching removal in OnDestroy. OnDestroy also runs in
            // edit mode and after an early return from Awake, and removing a handler that was
            // never added is a no-op for C# events.
            gameplayManager.OnPlayerWin += WinLevelAnalytics;
            gameplayManager.OnPlayerDefeated += LoseLevelAnalytics;

            gameplayManager.uiController.QuitLevelEvent += QuitLevelAnalytics;
            gameplayManager.uiController.DidContinue += UserRevivedAnalytics;
            gameplayManager.uiController.DidNotContinue += UserDidNotReviveAnalytics;

            tutorial.OnActionEnded += TutorialActionEnded;

            gameplayManager.uiController.levelResultManager.LevelUpEvent += LevelUpAnalytics;
        }
    }

    void OnDestroy()
    {
        gameplayManager.OnPlayerWin -= WinLevelAnalytics;
        gameplayManager.OnPlayerDefeated -= LoseLevelAnalytics;

        gameplayManager.uiController.QuitLevelEvent -= QuitLevelAnalytics;
        gameplayManager.uiController.DidContinue -= UserRevivedAnalytics;
        gameplayManager.uiController.DidNotContinue -= UserDidNotReviveAnalytics;
        gameplayManager.uiController.levelResultManager.LevelUpEvent -= LevelUpAnalytics;

        tutorial.OnActionEnded -= TutorialActionEnded;
    }

    void TutorialActionEnded(GameplayTutorialController sender, GameplayTutorialSequence seq, GameplayTutorialAction action)
    {
        // The same bot-play guard opens every analytics method in this class, so scripted
        // playtests never reach the reporters.
        if (TestGameplay.IsBotPlay)
        {
            return;
        }

        Singleton<AnalyticsEventReporter>.Instance.TutorialGameplayEvent(action.analytics_event);
    }

    void LevelUpAnalytics(int level)
    {
        if (TestGameplay.IsBotPlay)
        {
            return;
        }

        Singleton<AnalyticsEventReporter>.Instance.UserLevelUp(level);
        Singleton<AchievementsEventReporter>.Instance.UserLevel(level);
    }

    void UserRevivedAnalytics()
    {
        if (TestGameplay.IsBotPlay)
        {
            return;
        }

        Singleton<AnalyticsEventReporter>.Instance.UserDidRevive(startData.level.id);
    }

    void UserDidNotReviveAnalytics()
    {
        if (TestGameplay.IsBotPlay)
        {
            return;
        }

        Singleton<AnalyticsEventReporter>.Instance.UserDidNotRevive(startData.level.id);
    }

    void QuitLevelAnalytics()
    {
        if (TestGameplay.IsBotPlay)
        {
            return;
        }

        // Quitting reports the level as finished, the running damage totals (which include damage
        // after a revive), and one ability-usage event per character in the team.
        Singleton<AnalyticsEventReporter>.Instance.LevelFinish(startData.level.id);
        Singleton<AnalyticsEventReporter>.Instance.TotalDamageDealtPerLevel(gameplayManager.uiController.gameplayScoring.DamageInflicted, startData.level.id);
        Singleton<AnalyticsEventReporter>.Instance.TotalDamageReceivedPerLevel(gameplayManager.uiController.gameplayScoring.DamageReceived, startData.level.id);

        foreach (PlayerCharacterUnit character in teamController.teamUnits)
        {
            Singleton<AnalyticsEventReporter>.Instance.ElementAbilityActivation(character.ElementAbility.ID, character.Element.ToString(), character.Resolver.elementalAbilitiesUsed);
        }
    }

    void StartLevelAnalytics()
    {
        if (TestGameplay.IsBotPlay)
        {
            return;
        }

        Singleton<AnalyticsEventReporter>.Instance.LevelStart(startData.level);
        Singleton<AnalyticsEventReporter>.Instance.CharacterUsage(startData.playerCharacterList);
        Singleton<AnalyticsEventReporter>.Instance.TeamPowerUsedOnLevel(startData.playerCharacterList, startData.level.id);
    }

    void WinLevelAnalytics(GameplayManager manager)
    {
        if (TestGameplay.IsBotPlay)
        {
            return;
        }

        // A win without a revive is reported separately, in addition to the ordinary win event
        // below.
        if (!manager.uiController.gameplayScoring.PaidToContinue)
        {
            Singleton<AnalyticsEventReporter>.Instance.WinLevelWithoutContinue(startData.level.id);
        }

        Singleton<AnalyticsEventReporter>.Instance.WinLevel(startData.level.id); 

        // Levels that ran a tutorial do not count toward the completed-level achievement.
        if (!tutorial.HasTutorial)
        {
            Singleton<AchievementsEventReporter>.Instance.CompletedLevel(startData.level);
        }
    }

    void LoseLevelAnalytics(GameplayManager manager)
    {
        if (TestGameplay.IsBotPlay)
        {
            return;
        }

        Singleton<AnalyticsEventReporter>.Instance.PlayerDied(startData.level.id);
        Singleton<AnalyticsEventReporter>.Instance.WaveIndexThatUserDied(waveController.CurrentWave, startData.level.id);

        // Deaths after the boss spawn turn also report how far into the boss phase the player got
        // and how much boss HP was left. Example: dying on wave 12 with BossSpawnTurn 10 reports
        // boss wave index 2, and a boss at 450 of 1800 HP reports 25 percent.
        if (waveController.CurrentWave > waveGenerator.BossSpawnTurn)
        {
            Singleton<AnalyticsEventReporter>.Instance.BossWaveIndexThatUserDied(waveController.CurrentWave - waveGenerator.BossSpawnTurn, startData.level.id);
            BossUnit boss = waveController.GetTheBoss();
            Singleton<AnalyticsEventReporter>.Instance.BossHPPercentThatUserDied(((float)boss.CurrentHP / (float)boss.MaxHP) * 100, startData.level.id);
        }
    }

    /// <summary>
    /// Both getters read levelDesign, which is set only in play mode, after Awake finds start data.
    /// </summary>
    public int GetOpponentMaxAbilitiesUsagePerTurn()
    {
        return levelDesign.opponent_max_abilities_usage_in_1_turn;
    }

    public int GetPlayerMaxAbilitiesUsagePerTurn()
    {
        return levelDesign.player_max_abilities_usage_in_1_turn;
    }

    void Start()
    {
        bool multiplayerEnabled = LobbyManager.Instance != null && LobbyManager.Instance.IsMultiplayerEnable();
        // Co-op sessions skip this call. In play mode InitLevel needs levelDesign from Awake; in
        // edit mode it only clears the environment blocks.
        if (!multiplayerEnabled && (levelDesign != null || !Application.isPlaying))
        {
            InitLevel();
        }
    }

    private IEnumerator WaitFor(float sec, System.Action callback)
    {
        float timeout = sec;
        yield return new WaitForSeconds(sec);

        if (callback != null)
        {
            callback();
        }
    }

    public void InitLevel()
    {
        environmentController.ClearBlocks();
        int initialLevelGap = 0;

        if (Application.isPlaying)
        {
            // A seed in the level design is applied to RandomService before anything below draws
            // from it. With no seed, the existing one stays.
            if (levelDesign.random_seed != null)
            {
                RandomService.Instance.Seed = levelDesign.random_seed.Value;
            }

            IntVector2 boardDimension = levelDesign.GetBoardDimension();

            environmentController.GenerateBlockPattern(levelDesign.theme);

            // The board dimension is set before the team is placed, and the same dimension is
            // handed to the wave generator below.
            teamController.Board.InternalBoard.SetDimension(boardDimension, true);
            teamController.SetupTeam(startData.playerCharacterList);
            teamController.startedTeam = startData.playerCharacterList;

            teamMover.Init();

            soundController.Init(levelDesign.boss_spawn_turn);

            waveController.Init(levelDesign.waves_quota,
                                levelDesign.migrate_at_opponent_count,
                                levelDesign.boss_migrate_at_turn_count,
                                levelDesign.spawn_type);
            
            waveGenerator.SetWavesInfo(levelDesign.unit_queue, 
                                       levelDesign.spawn_type, 
                                       levelDesign.boss_spawn_turn,
                                       levelDesign.boss_unit,
                                       levelDesign.spawn_limit_per_turn,
									   levelDesign.first_wave_spawn_limit,
									   levelDesign.boss_wave_spawn_limit,
                                       levelDesign.stats_multiplier,
                                       levelDesign.element_weight,
                                       startData.opponentCharacterList,
                                       boardDimension);

            dropController.Init(startData.chestRewardList, levelDesign.unit_queue, levelDesign.boss_unit, levelDesign.spawn_type);
            // Any unit_shuffling value above zero turns shuffling on.
            resolver.Init(levelDesign.unit_shuffling > 0);

            int playedCount = ApiHandleService<LevelService>.Instance.GetTotalPlayCount();
            // Tutorials are considered only for players with fewer than five plays in total. The
            // level's own tutorial takes priority. Otherwise, while the lesson with GameConfig's
            // LastTutorialId is unfinished, the tutorial controller starts with null.
            if (playedCount < 5)
            {
                if (TestGameplay.IsDebugTutorial || startData.tutorial != null)
                {
                    tutorial.Init(startData.tutorial);
                }
                else if (!ApiHandleService<TutorialService>.Instance.IsLessonFinished(GameConfig.Instance.LastTutorialId))
                {
                    tutorial.Init(null); 
                }
            }

            StartLevelAnalytics();
            // The chest UI is hidden when the start data rules out chest drops.
            if (!startData.IsChestDropPossible())
            {
                gameplayUI.HideChests();
            }
            StartGame();         
        }
    }

    void PlayIntroVideo()
    {
        Handheld.PlayFullScreenMovie("intro.mp4", Color.black, FullScreenMovieControlMode.CancelOnInput, FullScreenMovieScalingMode.AspectFill);
        StartGame();
    }

    void StartGame()
    {
        Singleton<TransitionController>.Instance.PlayFadeOut(true);
        gameplayManager.InitGame();
    }
}

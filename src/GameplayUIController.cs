/*
 * Drives the gameplay screen's UI around one level: attack and pause buttons, chest counters, the
 * give-up confirmation, and the end-of-level win, lose, continue and game-over dialogs. Awake
 * subscribes to gameplay manager and team events. When multiplayer is enabled, Awake also adds a
 * CoopGameplayController and routes game-state, quit-on-lose and continue events to it. Start
 * hooks the Android back key and, in multiplayer, routes attack presses to the coop controller.
 * When the state becomes GameEnded, a coroutine picks the win or lose path; the coop controller
 * takes over in multiplayer, otherwise the local dialog sets run. OnDestroy removes the
 * subscriptions.
 */
using LitJson;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class GameplayUIController : MonoBehaviour
{
    public delegate void AttackButtonPressedHandler(GameplayUIController sender);
    public delegate void QuitLevelHandler();
    public delegate void FinishedLevelHandler(LevelVO levelFinished);

    public event AttackButtonPressedHandler OnAttackButtonPressed;
    public event QuitLevelHandler DidContinue;
    public event QuitLevelHandler DidNotContinue;
    public event QuitLevelHandler QuitLevelEvent;
    public event QuitLevelHandler QuitLevelEventLose;
    public event FinishedLevelHandler FinishedLevel;

    public TimeStopController timeStopController;
    public GameplayManager gameplayManager;
    public GameplaySoundController gameplaySoundController;
    public LevelResultManager levelResultManager;
    public TeamController teamController;
    public GameplayBackend gameplayBackend;
    public MainDialogsSet mainDialog;

    public GameObject attackButton;
    public GameObject pauseButton;
    public GameObject winDialog;
    public GameObject reviveDialog;
    public GameObject middlePanel;
    public GameObject autoCombat;
    public ChestRewardUIController bossChest;
    public ChestRewardUIController normalChest;
    public ChestRewardUIController valueChest;
    public GameplayScoring gameplayScoring;
    public Button instantWinButton;
    public Button instantLoseButton;
    public InputKeyListener keyListener;
    
    /// <summary>
    /// Created on the first pause press by ShowPauseDialog and reused by later presses.
    /// </summary>
    private LondonPauseDialog pauseDialog;

    public CoopGameplayController coopGameplayController;

    private int userExp;

    private void Awake()
    {
        gameplayManager.OnGameStateChanged += OnGameStateChanged;

        gameplayManager.OnPlayerWin += OnPlayerWin;
        teamController.OnRewardCollected += OnRewardCollected;

        // The coop controller is added at runtime and registered with the lobby. This happens only
        // when a lobby exists and reports multiplayer enabled.
        if(LobbyManager.Instance != null && LobbyManager.Instance.IsMultiplayerEnable())
        {
            coopGameplayController = gameObject.AddComponent<CoopGameplayController>();
            coopGameplayController.gameplayController = this;
            LobbyManager.Instance.gameplayController = coopGameplayController;
            // Multicast delegates run in subscription order, so for each state change this
            // controller's own handler runs before the coop handler.
            gameplayManager.OnGameStateChanged += coopGameplayController.OnGameStateChanged;
            QuitLevelEventLose += coopGameplayController.PlayerQuit;
            DidContinue += coopGameplayController.Continue;
        }


        // Registers this object's Canvas with the DialogManager.
        Singleton<DialogManager>.Instance.AddNewCanvas(GetComponent<Canvas>());

    }

    void Start()
    {
        keyListener.OnBackAndroidButtonEvent += ShowPauseDialog;
        // The instant win and lose buttons are shown only outside production.
        if (!AppConfig.IsProduction)
        {
            instantWinButton.gameObject.SetActive(true);
            instantLoseButton.gameObject.SetActive(true);
        }
        // Awake has already run on this object by this point, so coopGameplayController is set
        // whenever this condition holds.
        if (LobbyManager.Instance != null && LobbyManager.Instance.IsMultiplayerEnable())
        {
            OnAttackButtonPressed += coopGameplayController.ClickReadyForFightButton;
        }
    }

    private void OnDestroy()
    {
        gameplayManager.OnGameStateChanged -= OnGameStateChanged;
        gameplayManager.OnPlayerWin -= OnPlayerWin;
        teamController.OnRewardCollected -= OnRewardCollected;
        keyListener.OnBackAndroidButtonEvent -= ShowPauseDialog;
        // Coop handlers are removed only if Awake created the coop controller.
        if (coopGameplayController != null)
        {
            QuitLevelEventLose -= coopGameplayController.PlayerQuit;
            DidContinue -= coopGameplayController.Continue;
            gameplayManager.OnGameStateChanged -= coopGameplayController.OnGameStateChanged;
            OnAttackButtonPressed -= coopGameplayController.ClickReadyForFightButton;
        }
    }

    public void OnQuitLevel()
    {
        // The null check is needed because raising an event that has no subscribers throws
        // NullReferenceException.
        if(QuitLevelEvent != null)
        {
            QuitLevelEvent();
        }
    }
    
    public void OnQuitLevelLose()
    {
        if(QuitLevelEventLose != null)
        {
            QuitLevelEventLose();
        }
    }

    public void HideChests()
    {
        bossChest.gameObject.SetActive(false);
        normalChest.gameObject.SetActive(false);
        valueChest.gameObject.SetActive(false);
    }

    /// <summary>
    /// Counts are rebuilt from the whole chest list on every call, so the counters show totals
    /// rather than increments. For example, two BossCharacterChest, one NormalEquipmentChest and
    /// one chest of any other type give boss 2, normal 1 and value 1.
    /// </summary>
    public void OnRewardCollected(TeamController sender)
    {
        int boss = 0;
        int normal = 0;
        int value = 0;
        
        for (int i = 0; i < sender.chests.Count; i++)
        {
            ChestTypeEnum chestType = sender.chests[i].chestType;
            switch (chestType)
            {
                case ChestTypeEnum.BossCharacterChest:
                case ChestTypeEnum.BossEquipmentChest:
                    boss++;
                    break;
                    
                case ChestTypeEnum.NormalCharacterChest:
                case ChestTypeEnum.NormalEquipmentChest:
                    normal++;
                    break;
                    
                // Every chest type not listed above counts as a value chest.
                default:
                    value++;
                    break;
            }
        }
        
        bossChest.SetValue(boss);
        normalChest.SetValue(normal);
        valueChest.SetValue(value);
    }

    public void OnAttackButton()
    {
        if (OnAttackButtonPressed != null)
        {
            OnAttackButtonPressed(this);
        }
    }

    public void OnPauseButton()
    {
        ShowPauseDialog();
    }

    private void ShowPauseDialog()
    {
        // Pausing is blocked until the tutorial lesson with LastTutorialId is finished. The pause
        // button and the Android back key both go through this check.
        if (!ApiHandleService<TutorialService>.Instance.IsLessonFinished(GameConfig.Instance.LastTutorialId))
        {
            return;
        }
        // A second press closes the open pause dialog as its Resume button does, instead of
        // opening another one.
        if (pauseDialog != null)
        {
            pauseDialog.controller.OnResumeButton();
        }
        else
        {
            // The dialog controller gets the time stop controller and OnGiveUp before the dialog
            // is shown, so its give-up action reaches this class.
            pauseDialog = LondonPauseDialog.Init(mainDialog);
            pauseDialog.controller.Init(timeStopController, OnGiveUp);
            pauseDialog.Show();
        }
    }

    /// <summary>
    /// Time stays paused while the confirmation is open. Yes goes to OnGiveUpYes, which resumes
    /// time; No is rewired below.
    /// </summary>
    private void OnGiveUp(LondonPauseDialogController sender)
    {
        timeStopController.Pause();
        
        string message = Util.GetWord("gameplay_giveup_title", "Are you sure?");
        string description = Util.GetWord("gameplay_giveup_info", "If you give up now, you will lose all your chests, gold coins, and any heroes you have obtained so far");
        LondonRibbonDialog dialog = SimpleMessageDialog.ShowOkCancelDialog(message, description, OnGiveUpYes);
        // The default No listeners are removed so that No both resumes time and closes the dialog.
        dialog.noButton.onClick.RemoveAllListeners();
        dialog.noButton.onClick.AddListener(delegate()
                                            {
                                                timeStopController.Resume();
                                                dialog.Back();
                                            });
    }

    /// <summary>
    /// Time is resumed before quitting so the game is not left stopped. QuitLevelEvent fires, then
    /// QuitLevelEventLose (the coop PlayerQuit in multiplayer), and only then does the gameplay
    /// manager quit.
    /// </summary>
    private void OnGiveUpYes()
    {
        timeStopController.Resume();
        OnQuitLevel();
        OnQuitLevelLose();
        gameplayManager.QuitGame();
    }

    private void OnPlayerWin(GameplayManager sender)
    {
        // The yay sound plays only when a pause button is assigned, together with hiding it.
        if(pauseButton != null)
        {
            gameplaySoundController.PlayYaySound();
            DisablePauseButton();
        }
    }
    
    public void DisablePauseButton()
    {
        pauseButton.gameObject.SetActive(false);
    }
    
    public void EnablePauseButton()
    {
        pauseButton.gameObject.SetActive(true);
    }

    private void OnGameStateChanged(GameplayManager sender, GameStateEnum newState, GameStateEnum oldState)
    {
        if (newState == GameStateEnum.GameEnded)
        {
            ShowEndGameDialog();
        }
    }

    private void ShowEndGameDialog()
    {
        // Bot play returns before any dialog or coroutine starts, so automated runs continue
        // without input.
        if (TestGameplay.IsBotPlay) 
        {
            //skip showing dialogs for bot play
            return;
        }

        // The player's Exp is recorded at the moment the game ends.
        userExp = UserService.Instance.Exp;
        
        if (gameplayManager.IsPlayerWin)
        {
            StartCoroutine(WinDialogSequence());
        }
        else
        {
            StartCoroutine(LoseDialogSequence());
        }
    }

    /// <summary>
    /// FinishedLevel subscribers receive the level before LevelService records it as finished with
    /// the total score. The boss bar particles are then hidden, and LevelCompletedManager is
    /// started with QuitGame as its closing callback.
    /// </summary>
    public void ShowWinDialogSet()
    {
        LevelVO level = ApiHandleService<LevelService>.Instance.GetLevel(ApiHandleService<LevelService>.Instance.playLevelId);
        if (FinishedLevel != null)
        {
            FinishedLevel(level);
        }
        ApiHandleService<LevelService>.Instance.LevelFinished(ApiHandleService<LevelService>.Instance.playLevelId, gameplayScoring.TotalScore);  
        
        if (teamController.unitFactory.bossHealthBar != null)
        {
            teamController.unitFactory.bossHealthBar.fxBar.particles.gameObject.SetActive(false);
        }
        
        Singleton<LevelCompletedManager>.Instance.Init(levelResultManager, gameplayManager, gameplayBackend, gameplayManager.QuitGame);
    }

    public void ShowLosingDialogSet()
    {
        // Continuing is offered only when the level's pay_to_continue_enabled equals 1; any other
        // value leads straight to game over.
        if (CanPlayerContinue())
        {
            LondonLoseDialog dialog = LondonLoseDialog.ShowForResult(mainDialog, PayToContinueConfirmed);
            dialog.Controller.Init(gameplayBackend, this);

        }
        else
        {
            ShowGameover();
        }
    }

    private bool CanPlayerContinue()
    {
        LevelVO level = ApiHandleService<LevelService>.Instance.GetLevel(ApiHandleService<LevelService>.Instance.playLevelId);
        return level.pay_to_continue_enabled == 1;
    }

    private void PayToContinueConfirmed(LondonBaseConfirmDialog sender, bool confirmed)
    {
        // Accepting raises DidContinue, which is the coop Continue in multiplayer. The local
        // revive runs only in single player, so in multiplayer reviving is left to the DidContinue
        // handlers.
        if (confirmed)
        {
            if (DidContinue != null)
            {
                DidContinue();
            }

            if(LobbyManager.Instance == null || !LobbyManager.Instance.IsMultiplayerEnable())
            {
                gameplayManager.DoRevivePlayer();
            }
        }
        else
        {
            // Declining raises DidNotContinue first, then starts the game-over sequence.
            if (DidNotContinue != null)
            {
                DidNotContinue();
            }

            ShowGameover();
        }
    }

    /// <summary>
    /// Buy leads to BuyHardCurrency and No to CloseBuyCurrencyDialog. Both close every dialog and
    /// then return to ShowLosingDialogSet, so the continue offer comes back.
    /// </summary>
    public void ShowBuyMoreGem(int continuePrice)
    {
        LondonRibbonDialog dialog = LondonRibbonDialog.Init(mainDialog, string.Empty);
        dialog.content.text = Util.GetWord("not_enough_gems", "You don't have enough gems. Do you want to buy some?");
        dialog.contentImage.sprite = SpriteManager.Instance.GetImage("gem", true);
        dialog.contentMode = LondonRibbonDialog.ContentMode.ImageAndText;
        dialog.SetButton(dialog.yesButton, delegate()
                         {
                             BuyHardCurrency();
                         }, Util.GetWord("text_button_buy", "Buy"));
        
        dialog.SetButton(dialog.noButton, delegate()
                         {
                             CloseBuyCurrencyDialog();
                         }, Util.GetWord("text_button_no", "No"));
        dialog.Show();
        // The title is set after Show, on the dialog that is already displayed.
        dialog.title.text = Util.GetWord("buy_currency", "Buy Currency");
    }

    public void CloseBuyCurrencyDialog()
    {
        mainDialog.CloseAllDialogs(delegate() 
                                    {
                                        ShowLosingDialogSet();
                                    });
    }

    public void BuyHardCurrency()
    {
        mainDialog.CloseAllDialogs(delegate()
                                    {
                                        Singleton<SoundManager>.Instance.PlayFx(SoundFx.Click, 1f, 1f);
                                        LondonIAPDialog dialog = LondonIAPDialog.InitForPurchaseOnly(mainDialog);
                                        dialog.dialogScene = IAPDialogScene.Gameplay;
                                        // When the purchase dialog is destroyed, the losing dialog
                                        // set reopens, whether or not gems were bought.
                                        dialog.SetOnDestroyAction(ShowLosingDialogSet);
                                        dialog.Show();
                                    });
    }

    private IEnumerator WinDialogSequence()
    {   
        // The win path waits one frame before handing off to the coop controller or the local win
        // dialogs.
        yield return null;

        if(coopGameplayController != null)
        {
            coopGameplayController.PrepareToWin();
        }
        else
        {
            ShowWinDialogSet();
        }
    }
    
    private IEnumerator LoseDialogSequence()
    {   
        // The lose path waits one second, then clears the ability buttons before any dialog
        // appears.
        yield return new WaitForSeconds(1.0f);

        teamController.teamAbilityController.ClearAbilityButtonList();

        if (coopGameplayController != null)
        {
            coopGameplayController.PrepareToDie();
        }
        else
        {
            ShowLosingDialogSet();
        }
    }

    /// <summary>
    /// The game-over dialog shows for three seconds and closes. Then the fade starts and map
    /// progress is blocked, and after three more seconds the level quits through the same path as
    /// giving up, about six seconds in all.
    /// </summary>
    private IEnumerator ShowGameOverSequence()
    {
        LondonGameOverDialog dialog = LondonGameOverDialog.Init();
        dialog.Show();

        yield return new WaitForSeconds(3.0f);
        
        dialog.Back();

        Singleton<TransitionController>.Instance.PlayFadeIn(null);
        ApiHandleService<LevelService>.Instance.PreventProgressOnMap();

        yield return new WaitForSeconds(3.0f);

        OnGiveUpYes();
    }

    public void ShowGameover()
    {
        StartCoroutine(ShowGameOverSequence());
    }
}

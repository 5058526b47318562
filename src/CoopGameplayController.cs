/*
 * Drives the co-op flow around a battle. Each phase change (team positioning, ready to fight, win,
 * lose) is announced to the lobby with ChangeGameMode and then waited on through
 * ClientWaitService, with a waiting panel shown until every player arrives. isWaiting mirrors that
 * panel. The private State switches to Exiting once the player is leaving, which suppresses
 * further leave, idle and wait-for-host dialogs. Team positioning runs ReadyForTeamPositioning,
 * then RunTeamPositioning with its attack countdown, then SetReadyToFight, and Fight ends the wait
 * with an attack command.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class CoopGameplayController : MonoBehaviour
{

    public GameplayUIController gameplayController;
    /// <summary>
    /// Seconds given to place the team before CountdownForReadyToFight marks the player ready on
    /// its own.
    /// </summary>
    public float readyToFightCountdown = 30;

    // dialogs
    LondonLoaderModal loader;
    LondonRibbonDialog waitForHostDialog;
    LondonRibbonYesDialog playerLeftDialog;

    Button attackButton;
    public CoopGameplayNotificationController notification;
    public CoopGameplayNotificationController notificationDuringFadein;

    bool isInit;
    /// <summary>
    /// True from ShowLoader until CloseLoader, so it holds while this client waits at a barrier and
    /// while the game is paused.
    /// </summary>
    bool isWaiting;
    public bool IsWaiting { get { return isWaiting; } }
    enum State  { Playing, Exiting }
    /// <summary>
    /// Start sets this to Playing. Once it is Exiting, the guarded methods do nothing, so each
    /// leave dialog can appear at most once.
    /// </summary>
    State CoopGameplayState;

    void Awake()
    {
        // Created under the transition canvas at half scale, not under the gameplay UI.
        // ShowServerLeftDialog destroys it.
        Transform parent = TransitionController.Instance.canvas.transform;
        notificationDuringFadein = CoopGameplayNotificationController.Init(parent);
        notificationDuringFadein.gameObject.GetComponent<RectTransform>().localScale = new Vector3(0.5f, 0.5f, 0.5f);
    }


    void Start()
    {
        // Registers this controller with the lobby's revive controller. The notification created
        // below replaces any value assigned to the public field.
        LobbyManager.Instance.reviveController.coopGameplayController = this;

        // setup messaging notification
        notification = CoopGameplayNotificationController.Init(gameplayController.middlePanel.transform);
        // The panel starts hidden until a wait or a message is shown.
        notification.Hide();

        CoopGameplayState = State.Playing;
    }


    // [continue button - 1. the final revive]
    public void Continue()
    {
        // Once the random seed is synced across the lobby, the waiting panel is cleared and the
        // players are asked to revive their characters.
        Action RandomSeedHandler = delegate
        {
            CloseLoader();
            LobbyManager.Instance.reviveController.AskPlayersToReviveCharacters();
        };
        LobbyManager.Instance.SyncRandomSeed(RandomSeedHandler);
    }


    // [continue button - 2. vote done]
    public void ReviveCharacters()
    {
        // Only clients open this dialog, through ShowWaitForHostDialog. On the host the field is
        // still null, so the check skips it.
        if (waitForHostDialog != null)
            waitForHostDialog.DestroyDialog();
        
        gameplayController.gameplayManager.DoRevivePlayer();
    }

    public void PlayerIsAFK()
    {
        if (CoopGameplayState != State.Exiting)
        {
            CoopGameplayState = State.Exiting;
            // Pressing Leave destroys the dialog, and its destroy action then shows the game over
            // screen.
            playerLeftDialog = LondonRibbonYesDialog.Init(string.Empty);
            playerLeftDialog.content.text = Util.GetWord("coop_afk_player", "You have been idle for too long and have left the game");
            playerLeftDialog.SetButton(playerLeftDialog.yesButton, playerLeftDialog.DestroyDialog, "Leave");
            playerLeftDialog.SetOnDestroyAction(ShowGameover);
            playerLeftDialog.Show();
        }
    }


    public void ShowLosingDialogSet()
    {
        // Clears the lose barrier's waiting panel before either branch runs.
        CloseLoader();

        // when host in last player - host will take decision
        if (LobbyManager.Instance.isHost)
            gameplayController.ShowLosingDialogSet();

        // client will get host response
        else
            ShowWaitForHostDialog();
    }


    public void PrepareToDie()
    {
        // Lose barrier: announce the Lose mode and wait until every player reports it before the
        // revive decision is shown.
        ShowLoader();
        LobbyManager.Instance.ChangeGameMode(LobbyManager.GameMode.Lose);

        // wait players
        Singleton<ClientWaitService>.Instance.WaitPlayers(WaitState.Lose, delegate
        {
            ShowLosingDialogSet();
        });
    }


    public void ShowWinDialogSet()
    {
        CloseLoader();
        // Exiting keeps later wait-for-host or leave dialogs from opening over the win screen. The
        // host also leaves the lobby here.
        CoopGameplayState = State.Exiting;
        gameplayController.ShowWinDialogSet();

        if (LobbyManager.Instance.isHost)
            LobbyManager.Instance.LeaveLobby();
            
    }

    public void PrepareToWin()
    {
        ShowLoader();
        LobbyManager.Instance.ChangeGameMode(LobbyManager.GameMode.Win);

        // wait players
        Singleton<ClientWaitService>.Instance.WaitPlayers(WaitState.Win, delegate
        {
            ShowWinDialogSet();
        });
    }

    // only for client will receive want to continue from host
    void ShowWaitForHostDialog()
    {
        if (CoopGameplayState != State.Exiting)
        {
            waitForHostDialog = LondonRibbonDialog.Init(string.Empty);
            waitForHostDialog.disableYButton = true;
            waitForHostDialog.content.text = Util.GetWord("coop_wait_for_host_revive", "Wait for the host to decide whether to revive");
            waitForHostDialog.SetButton(waitForHostDialog.noButton, Disconnect, "Leave");
            waitForHostDialog.Show();
        }
    }


    void ShowServerLeftDialog()
    {
        if (CoopGameplayState != State.Exiting)
        {
            // Fades the transition overlay out and removes the notification living on its canvas
            // before the disconnect dialog opens.
            TransitionController.Instance.PlayFadeOut(false);
            Destroy(notificationDuringFadein.gameObject);
            CoopGameplayState = State.Exiting;
            playerLeftDialog = LondonRibbonYesDialog.Init(string.Empty);
            playerLeftDialog.content.text = Util.GetWord("coop_client_disconnected", "Disconnected from host");
            playerLeftDialog.SetButton(playerLeftDialog.yesButton, playerLeftDialog.DestroyDialog, "Leave");
            playerLeftDialog.SetOnDestroyAction(ShowGameover);
            playerLeftDialog.Show();
        }
    }

    // if player left - host can see who left
    void ShowPlayerLeftDialog(string userName)
    {
        // A missing name falls back to a localized placeholder. The event appears as a
        // middle-panel message rather than a dialog.
        if (string.IsNullOrEmpty(userName))
            userName = Util.GetWord("coop_unnamed_player", "A player");
        notification.ShowUserHasLeftGame(userName);
    }

    public void PlayerLeftTheGame(string userName)
    {
        ShowPlayerLeftDialog(userName);
    }

    void ShowLoader()
    {
        notification.ShowWaitingForPlayer();
        isWaiting = true;
    }


    void CloseLoader()
    {
        notification.HideWaitingForPlayer();
        isWaiting = false;
    }


    void AttackButtonIsActive(bool isActive = true)
    {
        // Looks up the Button once and caches it. If none is found, the call changes nothing.
        if (attackButton == null)
            attackButton = gameplayController.attackButton.GetComponent<Button>();
        if (attackButton != null)
            attackButton.interactable = isActive;
    }


    public void Disconnect()
    {
        if (CoopGameplayState != State.Exiting)
        {
            // if i am the host - host disconnect is different
            if (LobbyManager.Instance.isHost)
            {
                // game only allow host terminate game when game over (died or after win)
            }
            // client show leave dialog
            else
            {
                // Runs before the state becomes Exiting below; otherwise the method's own Exiting
                // guard would suppress the dialog.
                ShowServerLeftDialog();
            }
            
            // leave lobby
            LobbyManager.Instance.LeaveLobby();

            CoopGameplayState = State.Exiting;
        }
    }

    public void PlayerQuit()
    {
        // Leaves the lobby without changing the state or opening any dialog.
        LobbyManager.Instance.LeaveLobby();
    }

    void ShowGameover()
    {
        CloseLoader();
        gameplayController.ShowGameover();
    }
    

    public void OnGameStateChanged(GameplayManager sender, GameStateEnum newState, GameStateEnum oldState)
    {
        // Only entering TeamPositioning starts anything; every other state is ignored here.
        switch (newState)
        {
            case GameStateEnum.TeamPositioning:
                ReadyForTeamPositioning();
                break;

            case GameStateEnum.Running:
                break;
        }
    }


    void ReadyForTeamPositioning()
    {
        // Attack is disabled and the waiting panel shown first. isWaiting then makes
        // ClickReadyForFightButton ignore presses until every player has entered positioning.
        AttackButtonIsActive(false);
        ShowLoader();
        
        // tell other players that i am ready to set team
        LobbyManager.Instance.ChangeGameMode(LobbyManager.GameMode.SetCharactersPosition);

        // wait players
        Singleton<ClientWaitService>.Instance.WaitPlayers(WaitState.SetCharactersPosition, delegate
        {
            RunTeamPositioning();
        });
    }



    public void RunTeamPositioning()
    {
        // CloseLoader clears isWaiting, which is what lets attack presses through from this point
        // on.
        CloseLoader();
        notification.ShowYourTurn();

        // If anyone die dont wait me that i am ready
        if (LobbyManager.Instance.GetLocalPlayer().IsSomebodyALive())
        {
            AttackButtonIsActive(true);
            StartCoroutine(CountdownForReadyToFight());
        }
        else
        {
            // With no one alive in the local team, readiness is sent at once and no countdown
            // runs.
            SetReadyToFight();
            AttackButtonIsActive(false);
        }
    }


    public void ClickReadyForFightButton(GameplayUIController sender)
    {
        // The attack button's own controller enables it in team positioning while the other
        // players are still awaited: a press then would break the barrier.
        if (isWaiting)
            return;
        // The button is disabled first. SetReadyToFight then sets isWaiting, so any repeat press
        // returns early.
        AttackButtonIsActive(false);
        SetReadyToFight();
        LobbyManager.Instance.PressAttackButton();
    }

    void SetReadyToFight()
    {
        // Stops the countdown so it cannot call this method a second time after a manual press.
        // StopAllCoroutines stops every coroutine on this component, not only that one.
        StopAllCoroutines();
        ShowLoader();

        // tell other players that i am ready to set team
        LobbyManager.Instance.ChangeGameMode(LobbyManager.GameMode.PrepareToFight);

        // wait players
        Singleton<ClientWaitService>.Instance.WaitPlayers(WaitState.PrepareToFight, delegate
        {
            // After all players report ready, the local player prepares to fight. Fight later
            // clears the panel and issues the attack.
            LobbyManager.Instance.GetLocalPlayer().PrepareToFight();
        });
    }


    public void BlockClient()
    {
    }
    void UnBlockClient()
    {
    }


    public void Fight()
    {
        UnBlockClient();
        CloseLoader();

        gameplayController.gameplayManager.OnAttackCommand(null);
    }


    /// <summary>
    /// With the default 30 seconds, the floored time falls 30, 29 and so on. At 7 it shows the
    /// fight-start message, from 5 down to 0 a number (6 is never shown), at 0 also the blocked
    /// message, and at -1 it marks the player ready. Each check runs only when the floored value
    /// changes, so a long frame that skips a whole second also skips that second's message.
    /// </summary>
    IEnumerator CountdownForReadyToFight()
    {
        float remainingTime = readyToFightCountdown;
        int floorTime = Mathf.FloorToInt(remainingTime);
        while (remainingTime > -1)
        {
            yield return null;
            remainingTime -= Time.deltaTime;
            int newFloorTime = Mathf.FloorToInt(remainingTime);
            if (newFloorTime != floorTime)
            {
                floorTime = newFloorTime;
                if (floorTime == 7)
                {
                    notification.ShowFightStartIn();
                }
                if (floorTime < 6 && floorTime >= 0)
                {
                    notification.ShowCountdown(floorTime);
                }
                if (floorTime == 0)
                {
                    notification.ShowYouBlocked();
                }
                if (floorTime < 0)
                {
                    // SetReadyToFight stops all coroutines, but a coroutine stopped from inside
                    // itself still runs until its next yield, so break leaves the loop directly.
                    SetReadyToFight();
                    break;
                }
            }
        }
        yield return null;
    }



    public void PauseGame()
    {
        // Pausing also shows the waiting panel and sets isWaiting, so attack presses are ignored
        // until ResumeGame.
        gameplayController.timeStopController.Pause();
        ShowLoader();
    }

    public void ResumeGame()
    {
        gameplayController.timeStopController.Resume();
        CloseLoader();
    }
}

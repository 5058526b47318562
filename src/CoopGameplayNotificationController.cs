/*
 * Wraps a MiddleNotificationPanel prefab with the co-op messages. Init builds the panel under the
 * given parent, stretches it to fill that parent, and attaches this component to the panel's own
 * object, so destroying this object removes the panel. Each Show method passes the panel a
 * localized text with an English fallback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class CoopGameplayNotificationController : MonoBehaviour {

    MiddleNotificationPanel notificationPanel;

	
    public static CoopGameplayNotificationController Init(Transform parent)
    {
        MiddleNotificationPanel notificationPanel = Util.CreatePrefab<MiddleNotificationPanel>("MiddleNotificationPanel", parent);
        Util.FitRectTransformToParent(notificationPanel.GetComponent<RectTransform>());
        CoopGameplayNotificationController notificationController = notificationPanel.gameObject.AddComponent<CoopGameplayNotificationController>();
        notificationController.notificationPanel = notificationPanel;
        return notificationController;
    }


    public void ShowWaitingForPlayer()
    {
        notificationPanel.ShowLoading(Util.GetWord("waiting_for_players", "WAITING FOR PLAYERS"));
    }

    /// <summary>
    /// Hides only while the panel is in Loading mode, so a message shown after the waiting text is
    /// left alone. With destroyNotificationObject set, the whole object is destroyed half a second
    /// later.
    /// </summary>
    public void HideWaitingForPlayer(bool destroyNotificationObject = false)
    {
        if (notificationPanel.panelMode == MiddleNotificationPanel.PanelMode.Loading)
            Hide();

        if (destroyNotificationObject)
            StartCoroutine(WaitFor(0.5F, delegate
            {
                Destroy(gameObject);
            }));
    }

    /// <summary>
    /// Runs callback after sec seconds; a null callback just ends the wait.
    /// </summary>
    IEnumerator WaitFor(float sec, Action callback)
    {
        yield return new WaitForSeconds(sec);
        if (callback != null)
            callback();
    }

    public void ShowFightStartIn()
    {
        notificationPanel.ShowMessage(Util.GetWord("fight_start_in", "FIGHT START IN"), 0);
    }

    public void ShowCountdown(int remainingTime)
    {
        notificationPanel.ShowCountdown(remainingTime);
    }
    

    public void ShowYouBlocked()
    {
        notificationPanel.ShowMessage(Util.GetWord("you_blocked", "FIGHT!"), 1);
    }

    public void ShowYourTurn()
    {
        notificationPanel.ShowMessage(Util.GetWord("your_turn", "YOUR TURN"), 2);
    }

    public void ShowUserHasLeftGame(string userName)
    {
        // The localized format's {0} receives the name, so a name X gives "X has left the game."
        notificationPanel.ShowMessage(string.Format(Util.GetWord("coop_player_left_game", "{0} has left the game."), userName), 2);
    }
    
    public void Hide()
    {
        notificationPanel.Hide();
    }

}

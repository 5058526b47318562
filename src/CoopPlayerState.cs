/*
 * Tracks one connected player's readiness for the server-side wait barrier. WaitForNewState stores
 * the expected state, marks the player as waiting and restarts a 200-second timeout coroutine.
 * SetState marks the player ready only when it is waiting and the reported state matches;
 * otherwise it only logs the timeout message. ResetState returns the player to idle between
 * rounds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CoopPlayerState : MonoBehaviour
{
    private enum PlayerState
    {
        PlayerReady,
        WaitPlayer,
        WaitNothing
    }

    public NetworkPlayer player;

    [SerializeField]
    WaitState expectedState;
    PlayerState playerState = PlayerState.WaitNothing;
    public IEnumerator timer;
    float timeout = 200f;

    void Awake()
    {
        timer = TimerToTimeout(timeout);
    }
    
    public bool IsReady()
    {
        return playerState == PlayerState.PlayerReady;
    }

    public void ResetState()
    {
        playerState = PlayerState.WaitNothing;
    }

    public void SetState(WaitState waitState)
    {
        if (playerState == PlayerState.WaitPlayer && expectedState == waitState)
        {
            playerState = PlayerState.PlayerReady;
            StopCoroutine(timer);
        }

        else
        {
            PlayerTimeout();
        }
    }

    public void WaitForNewState(WaitState expectedState)
    {
        this.expectedState = expectedState;
        playerState = PlayerState.WaitPlayer;
        
        // The old timer is stopped before a new one is created, so each object has at most one
        // timeout coroutine running.
        StopCoroutine(timer);
        timer = TimerToTimeout(timeout);
        StartCoroutine(timer);
    }

    IEnumerator TimerToTimeout(float timeout)
    {
	    yield return new WaitForSeconds(timeout);
	    
	    PlayerTimeout();
    }
    
    void PlayerTimeout()
    {
        ConsoleLog.Log("[CoopPlayerState][Wait for player state] Player timeout!");
    }

    /// <summary>
    /// Places the component on a new child of parent; ServerWaitStateController destroys that child
    /// when the player disconnects.
    /// </summary>
    public static CoopPlayerState Create(NetworkPlayer player, Transform parent)
    {
        var go = new GameObject();
        go.transform.parent = parent;
        var result = go.AddComponent<CoopPlayerState>();
        result.player = player;
        return result;
    }
}

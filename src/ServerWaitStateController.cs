/*
 * Server-side barrier that waits until every connected player reports the same wait state, then
 * broadcasts that state. Each connect adds a CoopPlayerState child and each disconnect destroys
 * it. The first report in a round fixes the round's state and sets every player to wait for it.
 * When all state objects are ready, they are reset to idle and CoopNetworkService broadcasts the
 * state.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

public class ServerWaitStateController : MonoBehaviour
{
    enum State
    {
        ListeningForInitialState,
        ListeningRemainingStates
    }

    State state;
    WaitState currentWaitState;
    List<CoopPlayerState> playersState = new List<CoopPlayerState>();

    public ServerWaitStateController()
    {
        state = State.ListeningForInitialState;
    }

    /// <summary>
    /// Awake runs while CoopNetworkService.Initialize adds this component, which is after the
    /// events were cleared, so these subscriptions survive.
    /// </summary>
    void Awake()
    {
        CoopNetworkService.Instance.RequestForStateReceived += AddPlayerState;
        CoopNetworkService.Instance.PlayerConnected += CreateStateObject;
        CoopNetworkService.Instance.PlayerDisconnected += RemoveStateObject;
    }

    void OnDestroy()
    {
        CoopNetworkService.Instance.RequestForStateReceived -= AddPlayerState;
        CoopNetworkService.Instance.PlayerConnected -= CreateStateObject;
        CoopNetworkService.Instance.PlayerDisconnected -= RemoveStateObject;
    }

    void CreateStateObject(NetworkPlayer player)
    {
        var playerState = CoopPlayerState.Create(player, transform);
        playersState.Add(playerState);
        CheckPlayersReady();
    }

    void RemoveStateObject(NetworkPlayer player)
    {
        var playerState = playersState.Find(p => p.player == player);
        if (playerState == null)
        {
            return;
        }
        playersState.Remove(playerState);
        Destroy(playerState.gameObject);
        // Removing a player who had not reported can complete the round. When all remaining
        // players are ready, or none are left, the state is broadcast at once.
        CheckPlayersReady();
    }

    public void RemoveAllStateObjects()
    {
        foreach (var playerState in playersState)
        {
            Destroy(playerState.gameObject);
        }

        playersState.Clear();
        state = State.ListeningForInitialState;
    }

    void AddPlayerState(NetworkPlayer player, WaitState waitState)
    {
        ConsoleLog.Log("[ServerWaitStateController] add state from uuid" + player.uuid + ", state: " + waitState.ToString());
        var playerState = playersState.Find(p => p.player == player);
        if (playerState == null)
        {
            ConsoleLog.Log("[ServerWaitStateController] the state does not exist, for user uuid" + player.uuid);
            return;
        }
        
        // Only the first report in a round sets currentWaitState. With players A and B, A
        // reporting state S makes both wait for S. B then reporting S completes the round, while B
        // reporting any other state leaves it not ready.
        if (state == State.ListeningForInitialState)
        {
            currentWaitState = waitState;
            SetPlayerStatesToWaitAState(waitState);
        }
        
        // The reporter was just set to wait as well, so its own matching report marks it ready.
        playerState.SetState(waitState);

        CheckPlayersReady();
    }

    void SetPlayerStatesToWaitAState(WaitState waitState)
    {
        foreach (var playerState in playersState)
        {
            playerState.WaitForNewState(waitState);
        }

        state = State.ListeningRemainingStates;
    }

    void CheckPlayersReady()
    {
        if (AreEveryPlayersReady())
        {
            ResetPlayers();
            CoopNetworkService.Instance.RaiseBroadcastState(currentWaitState);
        }
    }

    void ResetPlayers()
    {
        foreach (var playerState in playersState)
        {
            playerState.ResetState();
        }

        state = State.ListeningForInitialState;
    }

    /// <summary>
    /// Returns true for an empty list.
    /// </summary>
    bool AreEveryPlayersReady()
    {
        foreach (var playerState in playersState)
        {
            if (!playerState.IsReady())
            {
                return false;
            }
        }

        return true;
    }
}

/*
 * Client side of a wait barrier. WaitPlayers records a state and a callback and sends the state
 * through CoopNetworkService, and the callback runs when the same state comes back. Initialize
 * must run first so that the received state reaches this class.
 */
using UnityEngine;
using System;

public class ClientWaitService : Singleton<ClientWaitService>
{
	private WaitState state;
	private Action callback;
	private bool isWaitPlayers;
    
	public WaitState GetSynchronizedState()
	{
		// While a wait is pending, callers see None rather than the pending state.
		if (isWaitPlayers)
		{
			return WaitState.None;
		}
		return state;
	}
    
	public void Initialize()
	{
		CoopNetworkService.Instance.StateReceived += RunCallback;
	}

	public void WaitPlayers(WaitState state, Action callback)
	{
		this.isWaitPlayers = true;
		this.callback = callback;
		this.state = state;
		ConsoleLog.Log($"[ClientWaitService] Set state '{state.ToString()}' and wait for players");

		CoopNetworkService.Instance.RaiseSendState(state);
	}

	private void RunCallback(WaitState state)
	{
		this.isWaitPlayers = false;
		
		// Any received state ends the wait, but only a matching one runs the callback.
		if (this.state != state)
		{
			return;
		}
		callback?.Invoke();
    }
}

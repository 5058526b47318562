/// <summary>
/// Links a player's controller to the shared CoopNetworkService. It announces the player's owner ID
/// on connect. For the local player it subscribes handlers that route wait-state updates either to
/// every client through LobbyManager or to the parent for the server. UnsubscribeListeners detaches
/// both handlers.
/// </summary>
public class BasePlayerControllerUNET
{
	private IPlayerControllerUNETable parent;

	public BasePlayerControllerUNET(IPlayerControllerUNETable parent)
	{
		this.parent = parent;
	}

	public void InitNetworkPlayer(int ownerID)
	{
		NetworkPlayer args = new NetworkPlayer(ownerID);
		Singleton<CoopNetworkService>.Instance.RaisePlayerConnected(args);
	}

	public void InitSingleNetworkCommands(bool isLocal)
	{
		if (isLocal)
		{
			Singleton<CoopNetworkService>.Instance.BroadcastState += new CoopNetworkService.BroadcastStateHandler(SendStateToEveryClient);
		}
	}

	public void InitNetworkCommands(bool isLocal)
	{
		if (isLocal)
		{
			Singleton<CoopNetworkService>.Instance.SendState += new CoopNetworkService.SendStateHandler(SendStateToServer);
		}
	}

	public void UnsubscribeListeners(bool isLocal)
	{
		if (isLocal)
		{
			// Removing a new delegate works because delegates for the same method on the same
			// instance compare equal.
			Singleton<CoopNetworkService>.Instance.BroadcastState -= new CoopNetworkService.BroadcastStateHandler(SendStateToEveryClient);
			Singleton<CoopNetworkService>.Instance.SendState -= new CoopNetworkService.SendStateHandler(SendStateToServer);
		}
	}

	private void SendStateToEveryClient(WaitState waitState)
	{
		LobbyManager.Instance.SendStateToAll(waitState);
	}

	/// <summary>
	/// The parent does the actual server send.
	/// </summary>
	private void SendStateToServer(int uuid, WaitState waitState)
	{
		parent.SendStateToServer(uuid, waitState);
	}
}

/*
 * Contract for a networked player controller: setup with character IDs, command registration, and
 * WaitState sync in both directions.
 */
using System.Collections.Generic;

public interface IPlayerControllerUNETable {
	void InitNetworkPlayer (List<string> charactersIuid);
	void InitNetworkCommands ();
	void SendStateToServer (int uuid, WaitState waitState);
	void SendStateToClient (WaitState waitState);
}

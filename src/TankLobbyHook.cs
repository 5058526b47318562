/*
 * When the lobby scene loads for a player on the server, this returns early on a null lobby object
 * and otherwise fetches its LobbyPlayer component, without using it.
 */
using UnityEngine;

public class TankLobbyHook : UnityStandardAssets.Network.LobbyHook
{
    public override void OnLobbyServerSceneLoadedForPlayer(UnityEngine.Networking.NetworkManager manager, 
        GameObject lobbyPlayer, GameObject gamePlayer)
    {
        if (lobbyPlayer == null)
        {
            return;
        }

        UnityStandardAssets.Network.LobbyPlayer lobby = lobbyPlayer.GetComponent<UnityStandardAssets.Network.LobbyPlayer>();

        if (lobby != null)
        {
        }
    }
}

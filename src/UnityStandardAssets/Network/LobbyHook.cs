using UnityEngine;

namespace UnityStandardAssets.Network
{
    /// <summary>
    /// Abstract base with an empty virtual hook; subclasses override it to copy lobby settings onto
    /// the game player.
    /// </summary>
    public abstract class LobbyHook : MonoBehaviour
    {
        // Used to apply settings from the lobby player object to the game player object
        public virtual void OnLobbyServerSceneLoadedForPlayer(UnityEngine.Networking.NetworkManager manager, GameObject lobbyPlayer, GameObject gamePlayer)
        {
        }
    }
}

/*
 * Replicates a lobby player's list of chosen characters to clients, in the state data that UNET
 * sends for the object. The list is written and read only during full serialization, when the
 * object first appears on a client.
 */
using UnityEngine.Networking;
using Unity;

namespace UnityStandardAssets.Network
{
    /// <summary>
    /// Lobby player object of the UNET lobby; carries the player's chosen characters to every
    /// client as a synced list.
    /// </summary>
    public class LobbyPlayer : NetworkLobbyPlayer
    {
        /// <summary>
        /// Each list entry is written and read through the generated network code for
        /// LobbyCharacterInfoVO.
        /// </summary>
        public class LobbyPlayerCharacters : SyncListStruct<LobbyCharacterInfoVO>
        {
            public override void SerializeItem(NetworkWriter writer, LobbyCharacterInfoVO item)
            {
                GeneratedNetworkCode._WriteLobbyCharacterInfoVO_None(writer, item);
            }

            public override LobbyCharacterInfoVO DeserializeItem(NetworkReader reader)
            {
                return GeneratedNetworkCode._ReadLobbyCharacterInfoVO_None(reader);
            }
        }

        public LobbyPlayerCharacters characters = new LobbyPlayerCharacters();

        public override bool OnSerialize(NetworkWriter writer, bool forceAll)
        {
            bool written = base.OnSerialize(writer, forceAll);
            // The characters are added only on a full write. Returning true tells UNET that data
            // was written; otherwise the base result decides.
            if (forceAll)
            {
                GeneratedNetworkCode._WriteStructLobbyPlayerCharacters_LobbyPlayer(writer, characters);
                return true;
            }
            return written;
        }

        public override void OnDeserialize(NetworkReader reader, bool initialState)
        {
            base.OnDeserialize(reader, initialState);
            // This mirrors the writer: the list is read only in the initial state, after the base
            // data, in the same order it was written.
            if (initialState)
            {
                GeneratedNetworkCode._ReadStructLobbyPlayerCharacters_LobbyPlayer(reader, characters);
            }
        }
    }
}

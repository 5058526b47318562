/*
 * Reads and writes lobby player data on UnityEngine.Networking streams. A character list travels
 * as a ushort count followed by each item, and a character info record travels as seven fields in
 * a fixed order. Each Read method must take fields in exactly the order its Write partner emits
 * them, or every later field is misread. Integers go through packed uint32 encoding, so they are
 * cast to uint on write and back to int on read.
 */
using UnityEngine.Networking;




namespace Unity
{
	[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet=System.Runtime.InteropServices.CharSet.Auto)]
	public class GeneratedNetworkCode
	{
		public static void _ReadStructLobbyPlayerCharacters_LobbyPlayer(NetworkReader reader, UnityStandardAssets.Network.LobbyPlayer.LobbyPlayerCharacters instance)
		{
			ushort num = reader.ReadUInt16 ();
			// A count of zero adds nothing; items are appended in stream order.
			for (ushort num2 = 0; num2 < num; num2 += 1)
			{
				instance.AddInternal (instance.DeserializeItem (reader));
			}
		}

		public static void _WriteStructLobbyPlayerCharacters_LobbyPlayer(NetworkWriter writer, UnityStandardAssets.Network.LobbyPlayer.LobbyPlayerCharacters value)
		{
			ushort count = (ushort)value.Count;
			writer.Write (count);
			for (ushort num = 0; num < count; num += 1)
			{
				// Items go out by index from 0 to count-1, which is the order the reader appends
				// them.
				value.SerializeItem (writer, value.GetItem ((int)num));
			}
		}
		public static LobbyCharacterInfoVO _ReadLobbyCharacterInfoVO_None(NetworkReader reader)
		{
			// The initializer runs in textual order, so these reads match the write sequence field
			// for field.
			return new LobbyCharacterInfoVO
			{
				character_cms_id = reader.ReadString (), 
				level = (int)reader.ReadPackedUInt32 (), 
				grade = (int)reader.ReadPackedUInt32 (), 
				iuid = reader.ReadString (), 
				owner_id = (int)reader.ReadPackedUInt32 (), 
				playerName = reader.ReadString (), 
				characterImageSrc = reader.ReadString ()
			};
		}

		public static void _WriteLobbyCharacterInfoVO_None(NetworkWriter writer, LobbyCharacterInfoVO value)
		{
			writer.Write (value.character_cms_id);
			writer.WritePackedUInt32 ((uint)value.level);
			writer.WritePackedUInt32 ((uint)value.grade);
			writer.Write (value.iuid);
			writer.WritePackedUInt32 ((uint)value.owner_id);
			writer.Write (value.playerName);
			writer.Write (value.characterImageSrc);
		}

	}
}

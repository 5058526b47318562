/*
 * A button prefab for one lobby row, exposing the labels, tags and lobby data that a list screen
 * fills in.
 */
using UnityEngine;
using UnityEngine.UI;

public class LobbyUIEntry : SimpleDialogButton
{
	public static LobbyUIEntry CreateObject (GameObject parent)
	{
		// prefabName is static and shared, so it is set immediately before each CreateButton call.
		prefabName = "LobbyUIEntry";
		return CreateButton<LobbyUIEntry> (parent);
	}

	public CharacterButton characterButton;
	public Text playerNameText;
	public Text characterNameText;
	public Text characterLevelText;
	public GameObject clanTag;
	public GameObject friendTag;
	public Text memberCountText;
	public Color roomFullCountColor;

	public Button lobbyButton;

	public LobbyObject lobby;
}

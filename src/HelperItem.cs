/*
 * Row for a helper, showing the player's name and level and one character's button, stats and
 * ability slots. The name area holds two labels, and SetPlayerName and SetCharacterName toggle
 * them so only one shows. SetPlayer takes the first character and, when the username is empty,
 * replaces the name with that character's name.
 */
using UnityEngine;
using UnityEngine.UI;

public class HelperItem : MonoBehaviour {
	public Text friendName, characterName;
	public Image facebookImage;
	public Text hp;
	public Text attack;
	public Text defend;
	public Text userLevel;
	public Button item;
	
	public CharacterButton characterButton;
	public CharacterSlotsAbility characterSlotsAbility;
	
	public static HelperItem Init(Transform parent)
	{
		return Util.CreatePrefab<HelperItem>("DarkHelperItem", parent);
	}

	public void SetPlayerName(string name)
	{
		// An empty name falls back to the localized "noname" word, whose default is empty.
		if (string.IsNullOrEmpty(name))
		{
			name = Util.GetWord("noname", string.Empty);
		}

		friendName.gameObject.SetActive(true);
		characterName.gameObject.SetActive(false);
		friendName.text = name;
	}

	public void SetCharacterName(string name)
	{
		friendName.gameObject.SetActive(false);
		characterName.gameObject.SetActive(true);
		characterName.text = name;
	}
	
	public void SetUserLevel(string level)
	{
		userLevel.text = level;
	}

	public void SetPlayer(PlayerRO player)
	{
		string username = player.user.username;
		SetUserLevel(player.user.Level.ToString());
		SetPlayerName(username);

		// Reads index 0, so the player needs at least one character.
		PlayerCharacterRO playerCharacter = player.characters[0];
		SetCharacter(playerCharacter);

		// Checks the raw username, not the fallback, so a player with no name shows the
		// character's name instead.
		if (string.IsNullOrEmpty (username)) {
			SetCharacterName(playerCharacter.characterInfo.Name);
		}
	}

	public void SetCharacter(PlayerCharacterRO playerCharacter)
	{
		characterButton.hideInfoIcon = true;
		characterButton.SetItem(playerCharacter);

		// Each stat label is optional, and prefabs without one skip it.
		if(hp!=null)
			hp.text = playerCharacter.TotalStats.hitPoint.ToString();
		if(attack!=null)
			attack.text = playerCharacter.TotalStats.Attack.ToString();
		if(defend!=null)
			defend.text = playerCharacter.TotalStats.Defense.ToString();

		if (characterSlotsAbility != null) 
		{
			// The slots are refreshed right after the character is set, so they reflect that
			// character.
			characterSlotsAbility.SetCharacter (playerCharacter);
			characterSlotsAbility.UpdateSlots ();
		}
	}
	
}

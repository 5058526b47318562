/*
 * Shows or hides a player name on an ability button. While the name is visible the button content
 * moves up 14.5 units, and when hidden it returns to the origin. The local player's name is drawn
 * in a blue parsed from a hex string, and other players' names in white.
 */
using UnityEngine;
using UnityEngine.UI;

public class ActiveAbilityButtonPlayerName : MonoBehaviour {

	public RectTransform buttonContent;
	public Text playerNameText;

	private Vector3 buttonContentVerticalShift = new Vector3(0, 14.5f, 0);
	private Vector3 buttonContentVerticalInit = Vector3.zero;

	public void SetPlayerName(string playerName, bool isCurrentPlayer = false) {
		playerNameText.text = playerName.Cut(8, "..");
		SetNameColor(isCurrentPlayer);
		ShowPlayerName(true);
	}

	public void ResetButton() {
		ShowPlayerName(false);
	}

	void ShowPlayerName(bool isShow) {
		Util.SetActive(playerNameText.gameObject, isShow);
		if(isShow) {
			buttonContent.localPosition = buttonContentVerticalShift;
		} else {
			buttonContent.localPosition = buttonContentVerticalInit;
		}
	}

	void SetNameColor(bool isCurrentPlayer) {
		if(isCurrentPlayer) {
			playerNameText.color = CurrentPlayerColor;
		} else {
			playerNameText.color = FriendColor;
		}
	}

	public static Color CurrentPlayerColor
	{
		get
		{
			// Parsed from the hex string on every access.
			var color = new Color ();
			ColorUtility.TryParseHtmlString ("#0096ff", out color);
			return color;
		}
	}
	public static Color FriendColor
	{
		get{
			return Color.white;
		}
	}
}

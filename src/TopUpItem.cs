/*
 * Top-up row whose button opens the configured top-up page in a browser, passing the player's uuid
 * as the id query value, such as "?id=42".
 */
using UnityEngine;
using UnityEngine.UI;

public class TopUpItem : MonoBehaviour {

	public Text description;
	public Text facebookButtonText;

	public static TopUpItem CreateItem (GameObject parent) {
		return Util.CreatePrefab <TopUpItem>("DarkTopUpItem", parent.transform);
	}

	public void OnButtonClick()
    {
        string url = GameConfig.Instance.TopUpURL + "?id=" + ApiHandleService<PlayerService>.Instance.player.user.uuid;
        Application.OpenURL(url);
	 }
}

/*
 * Play button with two layouts: a stamina cost and its icon beside the localized play label, or a
 * title supplied by the caller with the cost and icon hidden.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayButton : MonoBehaviour {
    public Text playCost;
    public Text playTitle;
    public GameObject iconWrapper;
    
    public Button playButton;
    public GameObject gap;

    public void SetLevelPrice(string staminaCost) {
        playCost.gameObject.SetActive(true);
        iconWrapper.gameObject.SetActive(true);
        playTitle.text = Util.GetWord("play", string.Empty);
        playCost.text = staminaCost;
    }

    public void SetTitleOnly(string title) {
        playCost.gameObject.SetActive(false);
        iconWrapper.gameObject.SetActive(false);
        playTitle.text = title;
    }
}

/*
 * Awake builds the countdown effect once, and every RunCountdown call reuses it after hiding the
 * start text.
 */
using UnityEngine;
using UnityEngine.UI;

//Component for showing GameStartNow.
public class GameStartNowContainer : MonoBehaviour
{
	//Texts
	public Text gameStartNowText;

	public GameObject		countdownContainer;
	public CountdownFx		countdownController;

	private void Awake()
	{
		// Overwrites any controller set in the Inspector; countdownContainer must be assigned or
		// Awake throws.
		countdownController = Util.CreatePrefab<CountdownFx>("FxCountdown", countdownContainer.transform);
	}

	private void HideGameStartNow()
	{
		//hide
		if (gameStartNowText != null && gameStartNowText.IsActive())
		{
			gameStartNowText.gameObject.SetActive(false);
		}
	}

	public void RunCountdown(string number)
	{
		HideGameStartNow();
		countdownController.ShowCountdownNumber(number);
	}
}

/*
 * Shows the game-over dialog from the GameOverDialog prefab, with or without a dialog set; each
 * time it is showing, it plays the GameOver sound and fills both title texts with localized words.
 */
using UnityEngine;
using UnityEngine.UI;

public class LondonGameOverDialog : LondonBaseDialog
{
	public Text gameText;
	public Text overText;

	public static string dialogPrefabName = "GameOverDialog";

	#region Init
	public static LondonGameOverDialog Init(MainDialogsSet ds)
	{
		return Init<LondonGameOverDialog>(dialogPrefabName, ds);
	}

	public static LondonGameOverDialog Init()
	{
		return Init<LondonGameOverDialog>(prefab: dialogPrefabName);
	}
	#endregion

	protected override void Showing()
	{
		base.Showing();
		SoundManager.Instance.PlayFx("GameOver", 1.0f, 1.0f);

		gameText.text = Util.GetWord("gameplay_game", "Game");
		overText.text = Util.GetWord("gameplay_over", "OVER");
	}

	protected override void Shown()
	{
		base.Shown();
	}
}

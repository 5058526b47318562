/*
 * Double-speed toggle button. It flips TimeStopController's speed-up, swaps the 1x and 2x images
 * and pressed sprites to match, and saves the choice to ClientSetting. In multiplayer, Awake
 * forces 2x speed, and later presses only show a notice through ActionOverride.
 */
using UnityEngine;
using UnityEngine.UI;

public class X2ButtonController : MonoBehaviour
{
	public Button button;
	public Image x1Image;
	public Image x2Image;
	public Sprite x1Pressed;
	public Sprite x2Pressed;

	public TimeStopController timeController;

    public System.Action ActionOverride;

	void Awake()
	{
        if (LobbyManager.Instance != null && LobbyManager.Instance.IsMultiplayerEnable())
        {
            if (!timeController.IsSpeedUp)
            {
                ToggleSpeedUp();
            }

            UpdateGraphic();

            // Assigned after the forced toggle, because once it is set it blocks every toggle.
            ActionOverride = () =>
            {
                Singleton<InGameNotificationManager>.Instance.ShowMessage(Util.GetWord("x2_speed_only", "Co-op game mode can only be played in 2X"), InGameNotificationManager.MessageColor.Red, null);
            };
        }
        else
        {
            // Set to the opposite of the saved value so the following toggle lands on the saved
            // value and refreshes the graphic. For example, a saved "on" gives false, then true.
            timeController.IsSpeedUp = !ClientSetting.Instance.IsDoubleSpeedOn;
            ToggleSpeedUp();
        }
	}

	void UpdateGraphic()
	{
		if (timeController.IsSpeedUp)
		{
			x1Image.enabled = false;
			x2Image.enabled = true;

			button.targetGraphic = x2Image;
			var spriteState = button.spriteState;
			spriteState.pressedSprite = x2Pressed;

			button.spriteState = spriteState;
		}
		else
		{
			x1Image.enabled = true;
			x2Image.enabled = false;

			button.targetGraphic = x1Image;
			var spriteState = button.spriteState;
			spriteState.pressedSprite = x1Pressed;
			button.spriteState = spriteState;
		}
	}

	public void ToggleSpeedUp()
	{
        if (ActionOverride != null)
        {
            ActionOverride();
            return;
        }

		timeController.ToggleSpeedUp();
		UpdateGraphic();

		ClientSetting.Instance.IsDoubleSpeedOn = timeController.IsSpeedUp;
	}
}

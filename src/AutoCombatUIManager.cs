/*
 * Switches between manual and automatic combat from the UI button, starting or stopping the bot.
 * While automatic mode is on, a cover blocks clicks. Listeners on OnCombatStateChanged hear the
 * new mode before the cover, the button and the bot are updated. Start hides the button on a
 * non-event level that has never been played, and also in multiplayer.
 */
using UnityEngine;

public class AutoCombatUIManager : Singleton<AutoCombatUIManager>
{
    public AutoCombatBot bot;
    public enum CombatMode
    {
        Auto,
        Manual
    }
    public CombatMode combatMode = CombatMode.Manual;
    public delegate void OnCombatModeChangedHandler(CombatMode newCombatMode);
    public OnCombatModeChangedHandler OnCombatStateChanged;
    public GameObject preventClicksCover;
    public ToggleButtonWithoutCheck autocombatButton;

    private void RaiseOnCombatModeChangedEvent(CombatMode newCombatMode)
    {
        if (OnCombatStateChanged != null)
            OnCombatStateChanged(newCombatMode);
    }

    void Start()
    {
        LevelVO currentLevelVo = ApiHandleService<LevelService>.Instance.GetLevel(ApiHandleService<LevelService>.Instance.playLevelId);
        // The button is hidden only when a level record exists, is not an event and has a play
        // count of zero.
        if (currentLevelVo != null && !currentLevelVo.IsEvent && currentLevelVo.PlayCount == 0)
        {
            autocombatButton.gameObject.SetActive(false);
        }
        
        if (LobbyManager.Instance != null && LobbyManager.Instance.IsMultiplayerEnable())
        {
           autocombatButton.gameObject.SetActive(false);
        }
    }

    private void SetButtonVisibility()
    {
        
    }

    public void ChangeCombatMode()
    {
        switch (combatMode)
        {
            case CombatMode.Manual:
                combatMode = CombatMode.Auto;
                break;
            case CombatMode.Auto:
                combatMode = CombatMode.Manual;
                break;
        }
        RaiseOnCombatModeChangedEvent(combatMode);

        switch (combatMode)
        {
            case CombatMode.Auto:
                Util.SetActive(preventClicksCover, true);
                autocombatButton.SetState(true);
                // RunBot acts at once only during team positioning; otherwise the bot waits for
                // the next positioning state.
                bot.RunBot();
                break;
            case CombatMode.Manual:
                Util.SetActive(preventClicksCover, false);
                autocombatButton.SetState(false);
                bot.StopBot();
                break;
        }
    }
}

/*
 * Singleton holding UI state, here only whether the world map's opening animation has played. The
 * constructor and the "Reset Settings" context menu both run InitSettings, which swaps in a fresh
 * WorldmapUI with the flag cleared.
 */
using UnityEngine;

public class UISettingsManager : Singleton<UISettingsManager>
{
    [System.Serializable]
    public class WorldmapUI
    {
        bool initialAnimationShowed;

        public WorldmapUI()
        {
            this.initialAnimationShowed = false;
        }

        public void InitialAnimationShowed(bool isShowed = true)
        {
            this.initialAnimationShowed = isShowed;
        }

        public bool CanShowInitialAnimation()
        {
            // While a tutorial is in progress, the animation is allowed whatever the flag says.
            if (Utilities.TutorialInProgress())
            {
                return true;
            }

            return !this.initialAnimationShowed;
        }
    }

    public WorldmapUI worldmapUI;

    public UISettingsManager()
    {
        InitSettings();
    }

    [ContextMenu("Reset Settings")]
    public void InitSettings()
    {
        this.worldmapUI = new UISettingsManager.WorldmapUI();
    }
}

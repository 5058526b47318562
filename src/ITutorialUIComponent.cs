/*
 * UI component that signals when it is ready for the tutorial and returns the tutorial button,
 * optionally chosen by key; the derived interface also signals when the tutorial finishes.
 */
using System;
using UnityEngine;

public interface ITutorialUIComponent
{
    event EventHandler OnReadyForTutorial;

    GameObject GetTutorialButton(string tutorialKey = null);
}

public interface ITutorialUIWithListenerOfFinishEvent : ITutorialUIComponent
{
    event EventHandler OnFinishTutorial;
}

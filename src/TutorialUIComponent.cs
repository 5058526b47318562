using System;
using UnityEngine;

public class TutorialUIComponent : ITutorialUIComponent
{
    public GameObject tutorialButton;


    public TutorialUIComponent(GameObject tutorialButton)
    {
        this.tutorialButton = tutorialButton;
    }
    public TutorialUIComponent()
    {
    }

    /// <summary>
    /// Kept private and exposed only through the explicit interface event, so only code holding
    /// ITutorialUIComponent can subscribe.
    /// </summary>
    private event EventHandler OnReadyForTutorial;

    event EventHandler ITutorialUIComponent.OnReadyForTutorial
    {
        add { OnReadyForTutorial += value; }
        remove { OnReadyForTutorial -= value; }
    }

    /// <summary>
    /// Active UI button, that has to be interacted by user in the tutorial.
    /// If lesson do not required user interraction, it will be empty.
    /// </summary>
    /// <returns>UI GameObject</returns>
    public GameObject GetTutorialButton(string tutorialKey = null)
    {
        return tutorialButton;
    }

    public void ReadyForTutorial()
    {
        if (OnReadyForTutorial != null)
        {
            OnReadyForTutorial(this, null);
        }
    }
}

/*
 * Waits for the lesson UI's finish event, then completes the lesson through the base class and
 * enables the evolve effect on the character dialog.
 */
using System;
using UnityEngine;

public class EvolveTutorial : SingleTutorialController
{
    public static string TutorialKey = "evolve_character";
    public LondonCharacterDialog characterDialog;

    protected override void Init()
    {
        SetSingleLessonKey (TutorialKey);
        base.Init ();
        if (enabled)
        {
            var lessonListener = lessonObject as ITutorialUIWithListenerOfFinishEvent;
            if (null != lessonListener)
            {
                lessonListener.OnFinishTutorial += RaiseFinishTutorial;
            }
        }
    }

    void RaiseFinishTutorial (object sender, EventArgs args)
    {
        // Calls the base version directly because this class's override is empty, so the lesson is
        // completed only through this event path.
        base.OnFinishLesson ();
        characterDialog.GetComponent<EvolveEffectTutorial>().enabled = true;
    }

    protected override void OnFinishLesson()
    {
       // Do nothing
    }
}

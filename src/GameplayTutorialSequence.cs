/*
 * Holds an ordered list of tutorial actions and a cursor into it. actionIndex starts at -1, and
 * whenever no action is current, CurrentAction takes the next entry and moves the index forward.
 * EndCurrentAction clears the current action so that the next read moves on, and GetNextAction
 * looks one entry past the index without moving it.
 */
using System;
using System.Collections.Generic;

public class GameplayTutorialSequence
{
    public readonly List<GameplayTutorialAction>   actions = new List<GameplayTutorialAction>();
    public readonly string                         tutorial_id = null;
    public readonly string                         guaranteed_character = null;
    public readonly bool                           show_ui;

    private int                      actionIndex = -1;
    private GameplayTutorialAction   currentAction;

    public GameplayTutorialAction CurrentAction
    {
        get
        {
            if (this.currentAction == null)
            {
                this.currentAction = this.GetNextAction();
                this.actionIndex ++;
            }

            return this.currentAction;
        }
    }

    public GameplayTutorialAction GetNextAction()
    {
        int index = this.actionIndex + 1;

        // Past the last entry this returns null, which is how callers see that the sequence has
        // ended.
        if (this.actions == null || this.actions.Count <= index)
            return null;

        return this.actions[index];
    }
    
    public void EndCurrentAction()
    {
        this.currentAction = null;
    }
}

using System;
using System.Collections.Generic;
using UnityEngine;

using LitJson;

/// <summary>
/// Monster's attack pattern
/// </summary>
public class ActionPattern : MonoBehaviour {

    public List<ActionPatternItem> actions = new List<ActionPatternItem>();
	
    private int actionCountdown;
    private int actionIndex = -1;
    private int actionRepeated;
    private ActionPatternItem currentAction;

    /// <summary>
    /// Init the specified unit and patternJson.
    /// </summary>
    /// <param name="unit">Unit.</param>
    /// <param name="patternJson">Pattern json.</param>
    public void Init(OpponentUnit unit, string patternJson)
    {
        // Without an attack_sequence key the list stays empty and GetCurrentAction returns null.
        actions.Clear();

        if (!string.IsNullOrEmpty(patternJson))
        {
			JsonData json = JsonMapper.ToObject (patternJson);

			if (json.Keys.Contains ("attack_sequence")) 
			{
				// New format
				string jsonString = json["attack_sequence"].ToJson();
				actions = LitJson.JsonMapper.ToObject<List<ActionPatternItem>>(jsonString);
			}    
        }
    }

    /// <summary>
    /// Dos the countdown.
    /// </summary>
    public void DoCountdown()
    {
        // Check current action
        GetCurrentAction();

        // Countdown
        actionCountdown -= 1;

        // Check		
        if (actionCountdown < 0)
        {
            FetchNextAction();
        }
    }

    /// <summary>
    /// Gets the action countdown.
    /// </summary>
    /// <value>The action countdown.</value>
    public int ActionCountdown
    {
        get
        {
            // Check current action
            GetCurrentAction();

            // Countdown can go to -1 inside DoCountdown before the next action is fetched, so it
            // is clamped to 0 for display.
            return Mathf.Max(actionCountdown, 0);
        }
    }

    /// <summary>
    /// Determines if action is ready
    /// </summary>
    /// <returns><c>true</c> if is action is ready; otherwise, <c>false</c>.</returns>
    public bool IsActionReady()
    {
        // Fetches the first action lazily, so this may reset the countdown on first call.
        return ((GetCurrentAction() != null) && (actionCountdown <= 0));
    }

    /// <summary>
    /// Gets the current action.
    /// </summary>
    /// <returns>The current action.</returns>
    public ActionPatternItem GetCurrentAction()
    {
        if (currentAction == null)
        {
            FetchNextAction();
        }

        return currentAction;
    }

    /// <summary>
    /// Rotates to next action
    /// </summary>
    private void FetchNextAction()
    {
        if (actions == null || actions.Count == 0)
        {
            currentAction = null;
            return;
        }

        // Wraps to the first action after the last, so the sequence loops; index starts at -1 so
        // the first fetch picks item 0.
        actionIndex = (actionIndex + 1) % actions.Count;

        currentAction = actions [actionIndex];
        // turn and repeat below 1 are treated as 1.
        actionCountdown = Mathf.Max(currentAction.turn, 1);
        actionRepeated = 0;
    }

    /// <summary>
    /// Ends the current action.
    /// </summary>
    public void EndCurrentAction()
    {
        actionRepeated += 1;

        // After repeat uses the action is dropped and the next call to GetCurrentAction fetches
        // the next one; otherwise the wait restarts.
        if (currentAction != null && actionRepeated >= Mathf.Max(currentAction.repeat, 1))
        {
            currentAction = null;
        }
        else if (currentAction != null)
        {
            actionCountdown = Mathf.Max(currentAction.turn, 1);
        }
    }
}

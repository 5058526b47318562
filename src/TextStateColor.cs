/*
 * Colours a Text by a numeric state. Setting CurrentState stores the state and, if the state
 * indexes colors, applies that colour. OnValidate rebuilds the first two entries of colors from
 * activeColor and inactiveColor, so those two fields drive the array. The Text property reads and
 * writes the label and warns when none is set.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class TextStateColor : MonoBehaviour {
    public const int ActiveState = 0;
    public const int InactiveState = 1;

    public Text text;

    public Color[] colors = new Color[2];

    public Color activeColor = Color.white;
    public Color inactiveColor = Color.gray;
	
	[SerializeField] private int currentState;

	public int CurrentState {
		set {
			currentState = value;

			// States beyond the array are still stored but leave the colour unchanged.
			if(text != null && currentState < colors.Length){
				text.color = colors[currentState];
			}
		}

		get{ return currentState; }
	}

    public string Text {
        set {
            if (text != null) {
                text.text = value;
            }
        }

        get {
            if (text == null) {
                ConsoleLog.LogWarning("[Warning] You did not set TextStateColor's text at game object: " + name);
                return string.Empty;
            }

            return text.text;
        }
    }

    void OnValidate() {
        if (colors == null || colors.Length < 2) {
            // The array grows to two slots so the writes below stay in range, and longer arrays
            // keep their extra entries.
            Array.Resize(ref colors, 2);
        }

        colors[0] = activeColor;
        colors[1] = inactiveColor;

        // Assigning through the setter reapplies the current state's colour after inspector edits.
        CurrentState = currentState;
    }

    public void SetTextActive(bool isActive) {
        if (isActive)
            CurrentState = TextStateColor.ActiveState;
        else
            CurrentState = TextStateColor.InactiveState;
    }
}

/*
 * Previews an area-of-effect pattern on the TeamBoard attached to the same object. Arrow keys move
 * a start point inside x 0 to 3 and y 0 to 2, and each move redraws. DrawPattern parses the input
 * field's JSON as an AOEPart array and asks the board which slots it covers from the start point.
 * It then toggles each slot's buff marker for covered slots and its activating effect for the
 * start slot.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class TestPattern : MonoBehaviour {
    public InputField input;
    private TeamBoard board;
    private IntVector2 startPoint = new IntVector2(2,2);
    private void Awake()
    {
        board = GetComponent<TeamBoard>();
    }
    void Update()
    {
        bool isChanged = false;
        if (Input.GetKeyDown(KeyCode.UpArrow))
        {
            // Up lowers y, so y grows downward on the board.
            startPoint += new IntVector2(0,-1);
            isChanged = true;
        }
        else if (Input.GetKeyDown(KeyCode.DownArrow))
        {
            startPoint += new IntVector2(0,1);
            isChanged = true;
        }
         else if (Input.GetKeyDown(KeyCode.LeftArrow))
        {
            startPoint += new IntVector2(-1,0);
            isChanged = true;
        }
        else if (Input.GetKeyDown(KeyCode.RightArrow))
        {
            startPoint += new IntVector2(1,0);
            isChanged = true;
        }
        // Only one key is handled per frame, and without a move nothing redraws.
        if (!isChanged)
        {
            return;
        }
        // Clamps after adding. For example, pressing Right at x 3 gives 4, which is clamped back
        // to 3, and the pattern still redraws.
        startPoint.x = Mathf.Clamp(startPoint.x,  0, 3);
        startPoint.y = Mathf.Clamp(startPoint.y,  0, 2);

        DrawPattern();
        
    }
    public void DrawPattern()
    {
        if (string.IsNullOrEmpty(input.text))
        {
            return;
        }
        // Malformed JSON makes LitJson throw here, and the markers are left as they were.
        AOEPart[] temps = LitJson.JsonMapper.ToObject<AOEPart[]>(input.text);
        List<UnitSlot> highlightedSlots = board.GetSlotsUsingAOEData(temps, startPoint);
        List<UnitSlot> allSlot = board.GetSlots(false);
        foreach (UnitSlot slot in allSlot)
        {
            bool isHighlight = highlightedSlots.Contains(slot);
            slot.Appearance.buffTarget.gameObject.SetActive(isHighlight);

            // Only the slot at the start point shows the activating effect.
            bool isStarter = slot.Position == startPoint;
            slot.Appearance.activatingEffect.gameObject.SetActive(isStarter);
        }

    }
}

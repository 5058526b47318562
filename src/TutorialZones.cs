/*
 * Decides whether a highlighted button is in the top or the bottom half of this zone object. Awake
 * hides the images of the four zone rectangles.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialZones : MonoBehaviour
{


    public RectTransform topZone;
    public RectTransform bottomZone;
    public RectTransform leftZone;
    public RectTransform rightZone;

    RectTransform activeButton;

	RectTransform[] zones;

    void Awake()
    {

        zones = new RectTransform[] {topZone , bottomZone, leftZone, rightZone};

        foreach (var item in zones) {
            item.GetComponent<Image>().enabled = false;
        }

    }

    public LessonManager.ActiveButtonPosition GetActiveButtonPosition(RectTransform activeButton)
    {
        this.activeButton = activeButton;

        // A bottom zone still near the world origin is taken to mean the zones have not yet been
        // laid out; the method only logs this and continues.
        if (Vector3.Distance(bottomZone.position, Vector3.zero) <= 0.1f)
        {
            ConsoleLog.LogError("The tutorial zones wasn't init! Put the TutorialSetvice.InitTutorial before start this");
        }

        ConsoleLog.Log("height rect transfowm " + gameObject.GetComponent<RectTransform>().GetHeight());

        // Example: a height of 1920 gives 960; a button with anchored y 400 is Bottom, and y 1200
        // is Top. Left and Right are never returned.
        float halfHeight = gameObject.GetComponent<RectTransform>().GetHeight() / 2;

        LessonManager.ActiveButtonPosition finalZone = LessonManager.ActiveButtonPosition.Top;
        if (activeButton.anchoredPosition.y < halfHeight)
        {
            finalZone = LessonManager.ActiveButtonPosition.Bottom;
        }


        ConsoleLog.Log("selected zone - " + finalZone.ToString());

        return finalZone;

    }


}

/*
 * Shows or hides the assigned blocker object, which starts hidden when Awake runs.
 */
using UnityEngine;

public class TutorialBlocker : MonoBehaviour
{
    public GameObject tutorialBlocker;
    void Awake()
    {
        tutorialBlocker.SetActive(false);
    }

    public void Block()
    {

        tutorialBlocker.SetActive(true);

    }

    public void UnBlock()
    {
        tutorialBlocker.SetActive(false);
    }
}

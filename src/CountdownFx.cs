using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Big countdown number: each call shows the next number and replays the pop-in animation.
/// </summary>
public class CountdownFx : MonoBehaviour
{
    public Text numberText;
    public Animator animator;
    public string showStateName = "CountdownShow";

    public void ShowCountdownNumber(string number)
    {
        gameObject.SetActive(true);
        numberText.text = number;
        if (animator != null)
        {
            animator.Play(showStateName, -1, 0f);
        }
    }
}

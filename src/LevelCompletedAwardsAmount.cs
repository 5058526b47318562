/*
 * Shows a chest's remaining reward count as text, or hides its own object once that count is zero
 * or less.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelCompletedAwardsAmount : MonoBehaviour
{
    public Text awardAmountText;

    public void SetAwardAmount(int amount)
    {
        if (amount <= 0) {
            gameObject.SetActive(false);
        } else {
            awardAmountText.text = "" + amount;
        }
    }
}

/*
 * Awake shows zero at once, while SetValue waits updateDelay seconds in a coroutine before
 * applying the count.
 */
using UnityEngine;
using BRARIDEX.UI;
using System.Collections;

public class ChestRewardUIController : MonoBehaviour
{
    public FxChestCounter fxController;
    public float updateDelay = 0.5f;

    private void Awake()
    {
        SetValueImmediately(0);
    }

    public void SetValue(int value)
    {
        StartCoroutine(SetValueRoutine(value));
    }

    IEnumerator SetValueRoutine(int value)
    {
        yield return new WaitForSeconds(updateDelay);
        SetValueImmediately(value);
    }

    void SetValueImmediately(int value)
    {
        if (value > 0)
        {
            fxController.SetCounterValue(value);
        }
        else
        {
            // Zero and negative values skip the effect and write zero straight into the counter
            // text.
            fxController.counter.text = "0";
        }
    }
}

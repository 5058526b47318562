using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Bar between minProgress and maxProgress with an optional label ("value", "value/max" or
/// "n%"). SetProgress and AddProgress move the fill over fillDuration; while it rises
/// ProgressbarFillingEvent is raised, and ProgressbarFullEvent once it reaches the maximum.
/// </summary>
public class ProgressBar : MonoBehaviour
{
    public delegate void ProgressbarAction();
    public event ProgressbarAction ProgressbarFullEvent;
    public event ProgressbarAction ProgressbarFillingEvent;

    public Image bar;
    public Text textProgress;
    public bool showInPercent;
    public bool showMaxValue;
    public float minProgress = 0;
    public float maxProgress = 100;
    public float fillDuration = 0.5f;

    float progress;
    float shownProgress;
    float fillStartProgress;
    float fillStartTime;
    bool filling;

    public float Progress
    {
        get { return progress; }
    }

    /// <summary>
    /// Shows the value at once, without events.
    /// </summary>
    public void Init(float value)
    {
        progress = value;
        shownProgress = value;
        filling = false;
        UpdateView();
    }

    public void SetProgress(float value, ProgressDirection direction)
    {
        progress = value;
        fillStartProgress = shownProgress;
        fillStartTime = Time.time;
        filling = true;
        if (direction == ProgressDirection.Up && value > fillStartProgress && ProgressbarFillingEvent != null)
        {
            ProgressbarFillingEvent();
        }
    }

    /// <summary>
    /// Adds one finished part (for example a loading step) to the bar.
    /// </summary>
    public void AddProgress(float value, string partName)
    {
        ConsoleLog.Log("ProgressBar: " + partName + " +" + value);
        SetProgress(progress + value, value < 0 ? ProgressDirection.Down : ProgressDirection.Up);
    }

    void Update()
    {
        if (!filling)
        {
            return;
        }
        float t = fillDuration > 0 ? (Time.time - fillStartTime) / fillDuration : 1;
        shownProgress = Mathf.Lerp(fillStartProgress, progress, t);
        if (t >= 1)
        {
            shownProgress = progress;
            filling = false;
        }
        UpdateView();
        if (!filling && progress >= maxProgress && ProgressbarFullEvent != null)
        {
            ProgressbarFullEvent();
        }
    }

    void UpdateView()
    {
        float range = maxProgress - minProgress;
        float fill = range > 0 ? Mathf.Clamp01((shownProgress - minProgress) / range) : 1;
        if (bar != null)
        {
            bar.fillAmount = fill;
        }
        if (textProgress == null)
        {
            return;
        }
        if (showInPercent)
        {
            textProgress.text = Mathf.RoundToInt(fill * 100) + "%";
        }
        else if (showMaxValue)
        {
            textProgress.text = Mathf.RoundToInt(shownProgress) + "/" + Mathf.RoundToInt(maxProgress);
        }
        else
        {
            textProgress.text = Mathf.RoundToInt(shownProgress).ToString();
        }
    }
}

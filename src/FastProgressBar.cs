using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// Smooths fill changes over progressDuration using unscaled time, so it still moves while the game
/// is paused.
/// </summary>
public class FastProgressBar : MonoBehaviour
{
	// label and progress (progress at the background)
	public Text label;
	public Image bar;

	private float prevProgress;
	private float prevProgressTime;

	public float currentProgress;
	private bool currentProgressChanged;
	public float progressDuration = 0.5f;

	public void InitProgress(float progress)
	{

		prevProgress = progress;
		prevProgressTime = Time.unscaledTime;

		currentProgress = progress;
		currentProgressChanged = false;
	}

	public void SetProgress(float progress)
	{
		currentProgressChanged = true;
		currentProgress = progress;
	}

	void Update()
	{
		float t = Time.unscaledTime;
		float percent = t - prevProgressTime;

		// A new value restarts the lerp from the current fill only once half the duration has
		// passed; quicker updates keep the current lerp and only change its target.
		if (currentProgressChanged && percent > progressDuration * 0.5f)
		{
			// just did some progress

			prevProgress = bar.fillAmount;
			prevProgressTime = Time.unscaledTime;
			percent = 0;
		}
		currentProgressChanged = false;

		if (percent < 0)
		{
			// wait until InitProgress for the actual progress bar invocation
			return;
		}

		if (percent >= progressDuration || prevProgress == currentProgress)
		{
			// we do not have to use Lerp in this case
			bar.fillAmount =  currentProgress;
			return;
		}

		// For example 0.25 seconds into a 0.5 duration, the fill is halfway from the previous
		// value to the target.
		float fProgress = percent / progressDuration;

		bar.fillAmount = Mathf.Lerp(prevProgress, currentProgress, fProgress);
	}

	[ContextMenu("Test Progress")]
	void TestProgress()
	{
		SetProgress(currentProgress + 0.1f);
	}
}

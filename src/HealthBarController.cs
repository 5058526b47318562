/*
 * Health bar view bound to an IHealthChanged source. It subscribes to HP change and HP set events
 * and turns HP into a fill ratio. It draws that ratio by scaling progressObj when assigned, or
 * else by easing Image fills with optional increase and decrease cue bars. An assigned FxHpBar
 * takes over all drawing. At zero health the bar hides once the cue animations have had time to
 * run.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class HealthBarController : MonoBehaviour
{
	public GameObject healthBarBack;
	public GameObject colorSprite;
	public GameObject healthBarFront;
	public GameObject progressObj;
	public Image mainBar;
	public FxHpBar fxBar;
	public float minDiff = 0.01f;
	public float cueDelay = 0.3f;
	public float cueDuration = 0.3f;
	public bool deactivateObject = true;
	public GameObject hideWhenZeroObject;
	public Image increaseCue;
	public Image decreaseCue;
	public Sprite playerSprite;
	public Sprite opponentSprite;
	public SpriteRenderer progressSprite;
	public GameObject HPBar;

	public Text progressLabel;

	private float healthRatio = 1f;
	private IHealthChanged gameUnit;
	private bool isOpponentUnit = false;
	private bool isInit;

	public float smallValueThreshold = 0.01f;

	void Awake()
	{
		// Binds itself when the same object carries an IHealthChanged. The isInit guard keeps a
		// later external Init from subscribing twice.
		if (gameUnit == null)
		{
			gameUnit = gameObject.GetComponent<IHealthChanged>();
		}
		
		if (gameUnit != null)
		{
			Init(gameUnit, 1f);
		}
	}

	public void Init(IHealthChanged gameUnit, float parentScaleY)
	{
		if (isInit || gameUnit == null)
		{
			return;
		}
		
		isInit = true;
		this.gameUnit = gameUnit;
		this.gameUnit.OnHPChanged += OnHPChanged;
		this.gameUnit.OnHPSet += OnHPSet;
		
		OpponentUnit OpponentGameUnit = (gameUnit as OpponentUnit);
		isOpponentUnit = OpponentGameUnit != null;
		if (isOpponentUnit && progressSprite != null)
		{
			progressSprite.sprite = opponentSprite;
		}
		else if (!isOpponentUnit && progressSprite != null)
		{
			progressSprite.sprite = playerSprite;
		}

		if (HPBar != null)
		{
			Vector3 localPos = HPBar.transform.localPosition;
			// Local height is multiplied by the parent's Y scale, so 2 at scale 1.5 becomes 3.
			localPos.y = localPos.y * parentScaleY;
			HPBar.transform.localPosition = localPos;
		}

		UpdateHP();
	}

	void OnHPSet(BaseCharacterUnit sender)
	{
		UpdateHealthRatio(sender.CurrentHP, sender.MaxHP);
	}
	
	void UpdateHP()
	{
		gameObject.SetActive(true);
		BaseCharacterUnit characterUnit = gameUnit as BaseCharacterUnit;
		if (characterUnit != null)
		{
			// Starts the bar at full health by passing MaxHP as both the new and the old HP.
			OnHPChanged(gameUnit, characterUnit.MaxHP, characterUnit.MaxHP, characterUnit.MaxHP, 0, new AttackInfo());
		}
	}

	void OnDestroy()
	{
		if (gameUnit != null)
		{
			gameUnit.OnHPChanged -= OnHPChanged;
			gameUnit.OnHPSet -= OnHPSet;
		}
	}

    /// <summary>
    /// Zero or below gives 0, and full or above gives 1. In between, the ratio is squeezed into
    /// [threshold, 1 - threshold], so partial HP never looks empty or full. With 0.01, 50/100 gives
    /// 0.01 + 0.5 * 0.98 = 0.5, and 1/100 gives 0.0198.
    /// </summary>
    void UpdateHealthRatio(int newHP, int maxHP)
    {
		if (newHP <= 0)
		{
			healthRatio = 0f;
		}
		else if (newHP >= maxHP)
		{
			healthRatio = 1f;
		}
		else
		{
			float valueRange = 1f - (smallValueThreshold * 2f);
			float fractionValue = ((float)newHP/(float)maxHP) * valueRange;
			healthRatio = smallValueThreshold + fractionValue;
		}
		
		UpdateBar();
	}
	
	public void OnHPChanged(IHealthChanged sender, int newHP, int oldHP, int maxHP, int originalChange, AttackInfo attackSpec)
	{
		// With fxBar set, the ratio, the hiding and the label are all skipped.
		if (fxBar)
		{
			fxBar.UpdateHpBar(newHP, oldHP, maxHP);
		}
		else
		{
			bool wasShown = gameObject.activeInHierarchy;
			UpdateHealthRatio(newHP, maxHP);
			
			// hide health bar
			if (healthRatio <= 0f)
			{
				// Delayed by cueDelay + 1.5 * cueDuration, which is 0.75 s with the defaults, so
				// the cue animations can finish first.
				HideBar(true);
			}
			else
			{
				gameObject.SetActive(true);
				// A hidden bar skipped the update above, so it is drawn once shown again.
				if (!wasShown)
				{
					UpdateBar();
				}
			}
			
			if (progressLabel != null)
			{
				progressLabel.text = newHP + "/" + maxHP;
			}
		}
	}

	private void UpdateBar()
    {
		if (progressObj != null)
		{
			ScaleBar();
		}
		else
		{
			AnimateBar();
		}
    }
	
	private void ScaleBar()
	{
		Vector3 newScale = progressObj.transform.localScale;
		newScale.x = healthRatio;
		progressObj.transform.localScale = newScale;
	}

	private void AnimateBar()
	{
		// Coroutines cannot start on an inactive object, so nothing animates while the bar is
		// hidden.
		if (mainBar == null || !gameObject.activeInHierarchy)
		{
			return;
		}

		bool increasing = (mainBar.fillAmount < healthRatio);
		float orgFillAmount = mainBar.fillAmount;

		// update main bar
		if ((!increasing && decreaseCue != null) || (increasing && increaseCue == null))
		{
			// main bar will act as cue bar if damaging
			StartCoroutine(AnimateBarRoutineBody(mainBar, 0f, 0f));
		}
		else if (increasing && increaseCue != null)// main bar will act as main bar if healing is there to act as cue 
		{
			StartCoroutine(AnimateBarRoutineBody(mainBar, cueDuration,cueDelay));
		}
		else	// main bar will act as main bar if no cue bar value
		{
			StartCoroutine(AnimateBarRoutineBody(mainBar, cueDuration, 0f));
		}

		// update cue bar for damaging
		if (decreaseCue != null && !increasing)
		{
			// The decrease cue starts at the old fill and trails down after the delay, showing the
			// portion that was lost.
			decreaseCue.fillAmount = orgFillAmount;
			StartCoroutine(AnimateBarRoutineBody(decreaseCue, cueDuration, cueDelay));
		}
		// update cue bar for damaging
		else if (decreaseCue != null)
		{
			decreaseCue.fillAmount = 0f;
		}

		// update cue bar for healing
		if (increaseCue != null && increasing)
		{
			increaseCue.fillAmount = healthRatio;
		}
		// update cue bar for damaging
		else if (increaseCue != null)
		{
			increaseCue.fillAmount = 0f;
		}
	}

	private IEnumerator AnimateBarRoutineBody(Image bar, float duration, float delay)
	{
		if (delay > 0f)
		{
			yield return new WaitForSeconds(delay);
		}

		// healthRatio is read every frame, so a newer HP change retargets an animation that is
		// already running.
		while (bar != null && bar.fillAmount != healthRatio)
		{
			if (!AnimateBar(bar, duration))
			{
				break;
			}

			yield return null;
		}
	}

	private bool AnimateBar(Image bar, float duration)
	{
		float diff = 0f;

		if (duration == 0f)
		{
			bar.fillAmount = healthRatio;
		}
		else
		{
			float orgFillAmount = bar.fillAmount;
			// Moves a fraction of the gap each frame using unscaled time, so the bar keeps moving
			// when Time.timeScale is 0. Within minDiff it snaps to the target and reports
			// completion.
			float newFillAmount = Mathf.Lerp(orgFillAmount, healthRatio, 1.5f * Time.unscaledDeltaTime / cueDuration);
			diff = Mathf.Abs(newFillAmount - healthRatio);

			if (diff < minDiff)
			{
				newFillAmount = healthRatio;
				diff = 0f;
			}

			bar.fillAmount = newFillAmount;
		}

		bool notCompleted = (diff > 0f);
		return notCompleted;
	}

	private void HideBar(bool delayed)
	{
		if (!gameObject.activeInHierarchy)
		{
			return;
		}

		float delay = cueDelay + (cueDuration * 1.5f);
		StartCoroutine(HideBarDelayedRoutineBody(delay));
	}

	private IEnumerator HideBarDelayedRoutineBody(float delay)
	{
		yield return new WaitForSeconds(delay);
		HideBar();
	}

	private void HideBar()
	{
		if (deactivateObject)
		{
			gameObject.SetActive(false);
		}

		if (hideWhenZeroObject != null)
		{
			hideWhenZeroObject.SetActive(false);
		}
	}
}

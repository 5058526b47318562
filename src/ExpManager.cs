/*
 * Shows the player's level and a progress bar of experience earned within the current level. Start
 * subscribes to the user service's experience-change events, which are passed straight to the bar.
 * A button handler switches the bar's label between a number view and a percent view with a
 * half-second cross-fade.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ExpManager : MonoBehaviour {

	public Text			userLevel;
	public Button		changeModButton;

	public CanvasGroup	NumberValueContainer;
	public Text			NumberValueText;

	public CanvasGroup PercentValueContainer;
	public Text			PercentValueText;
	
	private ProgressBar	userLevelBar;

	// Use this for initialization
	void Start () {
		UserService.Instance.ExpChangeEvent += OnExpChangeEvent;
		userLevelBar = GetComponent<ProgressBar>();
		setProgress();
	}

	void OnDestroy () {
		UserService.Instance.ExpChangeEvent -= OnExpChangeEvent;
	}

	void OnExpChangeEvent(int exp, ProgressDirection direction) {
		userLevelBar.SetProgress(exp, direction);
	}

	public void ChangeBarMode(){
		if (userLevelBar.showInPercent) {
			userLevelBar.showMaxValue = true;
			userLevelBar.showInPercent = false;
			// Kill running fades first so that, on a quick second toggle, an older fade's
			// OnComplete cannot deactivate the container that is now meant to be shown.
			DOTween.Kill(NumberValueContainer);
			DOTween.Kill(PercentValueContainer);
			NumberValueContainer.gameObject.SetActive(true);
			NumberValueContainer.alpha = 0;
			NumberValueContainer.DOFade(1f, 0.5f);
			PercentValueContainer.alpha = 1;
			PercentValueContainer.DOFade(0,0.5f).OnComplete(()=>{
				PercentValueContainer.gameObject.SetActive(false);
			});
			// The bar writes its text into whichever label it references, so point it at the
			// container fading in.
			userLevelBar.textProgress = NumberValueText;

		} else {
			userLevelBar.showInPercent = true;
			userLevelBar.showMaxValue = false;
			DOTween.Kill(NumberValueContainer);
			DOTween.Kill(PercentValueContainer);
			PercentValueContainer.gameObject.SetActive(true);
			PercentValueContainer.alpha = 0;
			PercentValueContainer.DOFade(1,0.5f);
			NumberValueContainer.alpha = 1;
			NumberValueContainer.DOFade(0,0.5f).OnComplete(()=>{
				NumberValueContainer.gameObject.SetActive(false);
			});
			userLevelBar.textProgress = PercentValueText;
		}
		setProgress();
	}

	void setProgress(){
		int minExp = 0;
		int maxExp;
		int curExp;
		UserLevelVO currLevelVO = UserService.Instance.GetUserLevelVOByExp(ApiHandleService<PlayerService>.Instance.player.user.Exp);
		UserLevelVO nextLevelVO = UserService.Instance.GetUserLevelVOByLevel(currLevelVO.user_level + 1);
		// The bar range is relative to the current level: with thresholds 100 and 250 and 180 exp,
		// max is 150 and current is 80.
		maxExp = nextLevelVO.exp_required - currLevelVO.exp_required;
		curExp = ApiHandleService<PlayerService>.Instance.player.user.Exp - currLevelVO.exp_required;
		if (userLevelBar != null) {
			userLevelBar.minProgress = minExp;
			userLevelBar.maxProgress = maxExp;
			userLevelBar.Init(curExp);
		}

		if(userLevel != null){
			userLevel.text = currLevelVO.user_level.ToString();
		}
	}

}

/*
 * One day cell of the daily reward track, with setters for the day, amount, icon, received marker
 * and check mark; PlayCheckEffect invokes the UnityEvent bound in the inspector.
 */
using UnityEngine;
using UnityEngine.UI;

public class DailyRewardItem : MonoBehaviour {

	public Text dayText;
	public Text amountText;
	public Image itemImage;
	public Image receivedImage;
	public Image checkImage;

	public UnityEngine.Events.UnityEvent OnPlayCheckEffect;

	public static DailyRewardItem CreateNew(Transform parent)
	{
		// New cells always start unchecked.
		DailyRewardItem obj = Util.CreatePrefab<DailyRewardItem>("DailyRewardItem", parent);
		obj.SetChecked(false);
		return obj;
	}

	public void SetItemImage(Sprite sprite)
	{
		itemImage.sprite = sprite;
	}

	public void SetChecked(bool isCheck)
	{
		checkImage.gameObject.SetActive(isCheck);
	}

	public void SetReceived(bool isReceived)
	{
		receivedImage.gameObject.SetActive(isReceived);
	}

	public void SetDay(int day)
	{
		dayText.text = string.Empty + day;
	}

	public void SetAmount(int amount)
	{
		// N0 adds group separators and no decimals, so 1500 shows "x1,500" in a culture that
		// groups with commas.
		amountText.text = "x" + amount.ToString("N0");
	}

	public void PlayCheckEffect()
	{
		OnPlayCheckEffect.Invoke();
	}

}

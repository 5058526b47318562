/*
 * Plus and minus stepper shown as "current/max", moving by one per click and clamped between the
 * starting amount and the maximum.
 */
using UnityEngine;
using UnityEngine.UI;

public class SelectAmountController : MonoBehaviour
{
	public Button minusButton;
	public Button plusButton;
	public Text inputText;
	private int minAmount;
	private int currentAmount;
	private int maxAmount;

	public int GetCurrentAmount()
	{
		return currentAmount;
	}

	void Start ()
	{
		minusButton.onClick.AddListener (() => {
			DecreaseAmount();
		});

		plusButton.onClick.AddListener (() => {
			IncreaseAmount();
		});
	}

	public void Init(int currentAmount, int maxAmount)
	{
		this.currentAmount = currentAmount;
		// The floor is the starting amount: after Init(3, 10), minus stays at 3 and plus climbs to
		// 10. If the start is above the max, the first plus drops it to the max.
		this.minAmount = currentAmount;
		this.maxAmount = maxAmount;

		this.UpdateAmount ();

	}
	
	void UpdateAmount()
	{
		this.inputText.text = currentAmount + "/" + maxAmount;
	}

	void IncreaseAmount()
	{
		int amount = 1;
		currentAmount += amount;
		if (currentAmount > maxAmount) {
			currentAmount = maxAmount;
		}

		this.UpdateAmount ();
	}

	void DecreaseAmount()
	{
		int amount = 1;
		currentAmount -= amount;
		if (currentAmount < minAmount) {
			currentAmount = minAmount;
		}

		this.UpdateAmount ();
	}
}

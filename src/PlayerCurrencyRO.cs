/*
 * Holds nullable currency amounts. The getters read a missing amount as 0, and Clone copies all
 * three fields into a new object.
 */
using UnityEngine;

public class PlayerCurrencyRO {

	public int? hard_currency;
	public int? soft_currency1;
	public int? soft_currency2;

	public int HardCurrency {
		get { return hard_currency ?? 0; }
	}
	public int SoftCurrency1 {
		get { return soft_currency1 ?? 0; }
	}
	public int SoftCurrency2 {
		get { return soft_currency2 ?? 0; }
	}

	public virtual PlayerCurrencyRO Clone(){
		PlayerCurrencyRO result = new PlayerCurrencyRO ();
		result.soft_currency1 = soft_currency1;
		result.soft_currency2 = soft_currency2;
		result.hard_currency = hard_currency;
		return result;
	}
}

using UnityEngine;

/// <summary>
/// Something with read-write hard and soft currency purchase prices.
/// </summary>
public interface IBuyable {
	int HardCurrencyBuyValue {
		get;
		set;
	}

	int SoftCurrencyBuyValue {
		get;
		set;
	}

}

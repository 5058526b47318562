/// <summary>
/// In-app purchase dialog mode: normal, purchase only, or exchange only.
/// </summary>
public enum IAPDialogMode {
	Normal = 0,
	PurchaseOnly = 1,
	ExchangeOnly = 2,
}

/// <summary>
/// Store error codes; GENERAL is zero although it is listed last.
/// </summary>
public enum MarketErrors {
	VERIFICATION_TIMEOUT = 1,
	VERIFICATION_FAIL = 2,
	PURCHASE_FAIL = 3,
	GENERAL = 0,
}

/// <summary>
/// Filter for in-app purchase offers; All is the zero default.
/// </summary>
public enum IAPOfferType {
	All = 0,
	Normal = 1,
	Special = 2,
}

using UnityEngine;

/// <summary>
/// Android info purchase token and other informations for verification of purchase.
/// </summary>
public struct AndroidInfoStruct
{

	/// <value>The purchase token.</value>
	public string purchaseToken;
	/// <value>The order identifier.</value>
	public string orderId;
	/// <value>The original json.</value>
	public string originalJson;
	/// <value>The signature.</value>
	public string signature;
}

/*
 * Builds a POST request that passes a purchase's receipt, signature, store and offer id to the
 * server unchanged, as four string parameters.
 */
using System.Collections.Generic;

public class APIBuyHardCurrency : APIRequestClass
{
	private string receipt;
	private string signature;
	private string store;
	private string offerId;

	public APIBuyHardCurrency(string receipt, string signature, string store, string offerId, ServiceCallbackAction OnServiceCallbacked)
		: base("APIBuyHardCurrency", RequestType.Actual, RequestMethod.POST, ServerSpecification.Generic, OnServiceCallbacked)
	{
		this.receipt = receipt;
		this.signature = signature;
		this.store = store;
		this.offerId = offerId;
		// This runs last so that the parameter array sees the four values stored just above.
		basicParam = GetBasicParameter();
	}

	protected override APIParameter[] GetBasicParameter()
	{
		List<APIParameter> param = new List<APIParameter>();
		param.Add(new APIParameter("receipt", receipt));
		param.Add(new APIParameter("signature", signature));
		param.Add(new APIParameter("store", store));
		// The offerId field goes out under the snake_case key offer_id.
		param.Add(new APIParameter("offer_id", offerId));
		return param.ToArray();
	}

	public override string DoLogic()
	{
		return string.Empty;
	}
}

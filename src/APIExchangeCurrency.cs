/*
 * Builds a POST request that sends a currency name together with an int amount to exchange.
 */
using System.Collections.Generic;

public class APIExchangeCurrency : APIRequestClass
{
	private string currency;
	private int amount;

	public APIExchangeCurrency(string currency, int amount, ServiceCallbackAction OnServiceCallbacked)
		: base("APIExchangeCurrency", RequestType.Actual, RequestMethod.POST, ServerSpecification.Generic, OnServiceCallbacked)
	{
		this.currency = currency;
		this.amount = amount;
		basicParam = GetBasicParameter();
	}

	protected override APIParameter[] GetBasicParameter()
	{
		List<APIParameter> param = new List<APIParameter>();
		param.Add(new APIParameter("currency", currency));
		// The amount is an int sent as its decimal text, so 500 becomes "500".
		param.Add(new APIParameter("amount", amount.ToString()));
		return param.ToArray();
	}

	public override string DoLogic()
	{
		return string.Empty;
	}
}

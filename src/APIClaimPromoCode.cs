/*
 * Builds a POST request that sends the code the player typed, unchanged, as the single parameter
 * promo_code.
 */
using System.Collections.Generic;

public class APIClaimPromoCode : APIRequestClass
{
	private string promoCode;

	public APIClaimPromoCode(string promoCode, ServiceCallbackAction OnServiceCallbacked)
		: base("APIClaimPromoCode", RequestType.Actual, RequestMethod.POST, ServerSpecification.Generic, OnServiceCallbacked)
	{
		this.promoCode = promoCode;
		// This is built after promoCode is set, since GetBasicParameter reads that field.
		basicParam = GetBasicParameter();
	}

	protected override APIParameter[] GetBasicParameter()
	{
		List<APIParameter> param = new List<APIParameter>();
		param.Add(new APIParameter("promo_code", promoCode));
		return param.ToArray();
	}

	public override string DoLogic()
	{
		return string.Empty;
	}
}

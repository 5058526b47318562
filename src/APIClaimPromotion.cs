/*
 * Builds a POST request that sends an operator name, and declares two plain data classes: a result
 * holding a list of PromotionVO and a balance with an int hard_currency.
 */
using System.Collections.Generic;

public class APIClaimPromotion : APIRequestClass
{
	public class CarrierSpecificPromoResult
	{
		public List<PromotionVO> promotions;
		public PromotionBalance balance;
	}

	public class PromotionBalance
	{
		public int hard_currency;
	}

	private string operatorName;

	public APIClaimPromotion(string operatorName, ServiceCallbackAction OnServiceCallbacked)
		: base("APIClaimPromotion", RequestType.Actual, RequestMethod.POST, ServerSpecification.Generic, OnServiceCallbacked)
	{
		this.operatorName = operatorName;
		// This comes after operatorName is stored; its value goes out under the key operator.
		basicParam = GetBasicParameter();
	}

	protected override APIParameter[] GetBasicParameter()
	{
		List<APIParameter> param = new List<APIParameter>();
		param.Add(new APIParameter("operator", operatorName));
		return param.ToArray();
	}

	public override string DoLogic()
	{
		return string.Empty;
	}
}

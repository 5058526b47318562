/*
 * Builds a parameterless POST request and declares GetDailyRewardResult, a plain shape with an int
 * day and a bool is_new.
 */
using System.Collections.Generic;

public class APIGetDailyReward : APIRequestClass
{
	public class GetDailyRewardResult
	{
		public int day;
		public bool is_new;
	}

	public APIGetDailyReward(ServiceCallbackAction OnServiceCallbacked)
		: base("APIGetDailyReward", RequestType.Actual, RequestMethod.POST, ServerSpecification.Generic, OnServiceCallbacked)
	{
		basicParam = GetBasicParameter();
	}

	protected override APIParameter[] GetBasicParameter()
	{
		List<APIParameter> param = new List<APIParameter>();
		// No parameters are added; the empty list becomes an empty array.
		return param.ToArray();
	}

	public override string DoLogic()
	{
		return string.Empty;
	}
}

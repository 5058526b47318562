/*
 * Builds a parameterless GET request and declares GetMileStoneResult, which holds an int
 * totalGiftPoint and a list of claimed strings.
 */
using System.Collections.Generic;

public class APIGetMileStone : APIRequestClass
{
	public class GetMileStoneResult
	{
		public int totalGiftPoint;
		public List<string> claimed;
	}

	public APIGetMileStone(ServiceCallbackAction OnServiceCallbacked)
		: base("APIGetMileStone", RequestType.Actual, RequestMethod.GET, ServerSpecification.Generic, OnServiceCallbacked)
	{
		basicParam = GetBasicParameter();
	}

	protected override APIParameter[] GetBasicParameter()
	{
		List<APIParameter> param = new List<APIParameter>();
		// The empty list gives an empty array, so no keys are sent.
		return param.ToArray();
	}

	public override string DoLogic()
	{
		return string.Empty;
	}
}

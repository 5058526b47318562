/*
 * Builds a POST request that sends a single milestone id, under the key milestone_id, as given.
 */
using System.Collections.Generic;

public class APIClaimMileStone : APIRequestClass
{
	private string milestoneId;

	public APIClaimMileStone(string milestoneId, ServiceCallbackAction OnServiceCallbacked)
		: base("APIClaimMileStone", RequestType.Actual, RequestMethod.POST, ServerSpecification.Generic, OnServiceCallbacked)
	{
		this.milestoneId = milestoneId;
		// This follows the assignment so the parameter carries the caller's milestoneId rather
		// than null.
		basicParam = GetBasicParameter();
	}

	protected override APIParameter[] GetBasicParameter()
	{
		List<APIParameter> param = new List<APIParameter>();
		param.Add(new APIParameter("milestone_id", milestoneId));
		return param.ToArray();
	}

	public override string DoLogic()
	{
		return string.Empty;
	}
}

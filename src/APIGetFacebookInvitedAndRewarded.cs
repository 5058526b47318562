/*
 * Builds a GET request that sends a uuid and a rewarded value, both as strings exactly as the
 * caller gave them.
 */
using System.Collections.Generic;

public class APIGetFacebookInvitedAndRewarded : APIRequestClass
{
	private string uuid;
	private string rewarded;

	public APIGetFacebookInvitedAndRewarded(string uuid, string rewarded, ServiceCallbackAction OnServiceCallbacked)
		: base("APIGetFacebookInvitedAndRewarded", RequestType.Actual, RequestMethod.GET, ServerSpecification.Generic, OnServiceCallbacked)
	{
		this.uuid = uuid;
		this.rewarded = rewarded;
		// This comes after both assignments because GetBasicParameter reads uuid and rewarded.
		basicParam = GetBasicParameter();
	}

	protected override APIParameter[] GetBasicParameter()
	{
		List<APIParameter> param = new List<APIParameter>();
		param.Add(new APIParameter("uuid", uuid));
		// rewarded is a string here and is sent with no conversion.
		param.Add(new APIParameter("rewarded", rewarded));
		return param.ToArray();
	}

	public override string DoLogic()
	{
		return string.Empty;
	}
}

/*
 * Sends a social network name and a social id by POST to the APISaveSocialID endpoint. Both
 * strings go out unchanged, and a null one is sent as an empty form value.
 */
using System.Collections.Generic;

public class APISaveSocialID : APIRequestClass
{
	private string socialNetwork;
	private string socialId;

	public APISaveSocialID(string socialNetwork, string socialId, ServiceCallbackAction OnServiceCallbacked)
		: base("APISaveSocialID", RequestType.Actual, RequestMethod.POST, ServerSpecification.Generic, OnServiceCallbacked)
	{
		this.socialNetwork = socialNetwork;
		this.socialId = socialId;
		basicParam = GetBasicParameter();
	}

	protected override APIParameter[] GetBasicParameter()
	{
		List<APIParameter> param = new List<APIParameter>();
		param.Add(new APIParameter("social_network", socialNetwork));
		param.Add(new APIParameter("social_id", socialId));
		return param.ToArray();
	}

	public override string DoLogic()
	{
		return string.Empty;
	}
}

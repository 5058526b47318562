/*
 * Builds a GET request that sends a social id and the name of its network, both as strings under
 * snake_case keys.
 */
using System.Collections.Generic;

public class APIGetUUIDBySocialID : APIRequestClass
{
	private string socialId;
	private string socialNetwork;

	public APIGetUUIDBySocialID(string socialId, string socialNetwork, ServiceCallbackAction OnServiceCallbacked)
		: base("APIGetUUIDBySocialID", RequestType.Actual, RequestMethod.GET, ServerSpecification.Generic, OnServiceCallbacked)
	{
		this.socialId = socialId;
		this.socialNetwork = socialNetwork;
		// This follows both assignments because GetBasicParameter reads socialId and
		// socialNetwork.
		basicParam = GetBasicParameter();
	}

	protected override APIParameter[] GetBasicParameter()
	{
		List<APIParameter> param = new List<APIParameter>();
		param.Add(new APIParameter("social_id", socialId));
		// The socialNetwork field travels under the key social_network.
		param.Add(new APIParameter("social_network", socialNetwork));
		return param.ToArray();
	}

	public override string DoLogic()
	{
		return string.Empty;
	}
}

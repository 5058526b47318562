/*
 * Builds a GET request that sends a set of social ids as one JSON array text parameter.
 */
using System.Collections.Generic;
using LitJson;

public class APIGetFriendsInfo : APIRequestClass
{
	private string[] socialIds;

	public APIGetFriendsInfo(string[] socialIds, ServiceCallbackAction OnServiceCallbacked)
		: base("APIGetFriendsInfo", RequestType.Actual, RequestMethod.GET, ServerSpecification.Generic, OnServiceCallbacked)
	{
		this.socialIds = socialIds;
		basicParam = GetBasicParameter();
	}

	protected override APIParameter[] GetBasicParameter()
	{
		List<APIParameter> param = new List<APIParameter>();
		// JsonMapper writes the array as JSON text, so the ids "a" and "b" are sent as ["a","b"].
		param.Add(new APIParameter("social_ids", JsonMapper.ToJson(socialIds)));
		return param.ToArray();
	}

	public override string DoLogic()
	{
		return string.Empty;
	}
}

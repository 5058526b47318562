/*
 * Builds a POST request, not a GET, that asks for one player by an int uuid.
 */
using System.Collections.Generic;

public class APIGetUser : APIRequestClass
{
	private int uuid;

	public APIGetUser(int uuid, ServiceCallbackAction OnServiceCallbacked)
		: base("APIGetUser", RequestType.Actual, RequestMethod.POST, ServerSpecification.Generic, OnServiceCallbacked)
	{
		this.uuid = uuid;
		basicParam = GetBasicParameter();
	}

	protected override APIParameter[] GetBasicParameter()
	{
		List<APIParameter> param = new List<APIParameter>();
		// The int uuid is sent as decimal text, so a uuid of 7 goes out as "7".
		param.Add(new APIParameter("uuid", uuid.ToString()));
		return param.ToArray();
	}

	public override string DoLogic()
	{
		return string.Empty;
	}
}

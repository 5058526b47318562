/*
 * Requests a user profile by GET with the int uuid in the query string. For uuid 42 the base class
 * appends "?uuid=42" to the server address plus endpoint name.
 */
using System.Collections.Generic;

public class APILondonGetUserProfile : APIRequestClass
{
	private int uuid;

	public APILondonGetUserProfile(int uuid, ServiceCallbackAction OnServiceCallbacked)
		: base("APILondonGetUserProfile", RequestType.Actual, RequestMethod.GET, ServerSpecification.Generic, OnServiceCallbacked)
	{
		this.uuid = uuid;
		basicParam = GetBasicParameter();
	}

	protected override APIParameter[] GetBasicParameter()
	{
		List<APIParameter> param = new List<APIParameter>();
		param.Add(new APIParameter("uuid", uuid.ToString()));
		return param.ToArray();
	}

	public override string DoLogic()
	{
		return string.Empty;
	}
}

/*
 * Sends a GET to the CMS with the client version as its only parameter; DoLogic does no local
 * work.
 */
using System.Collections.Generic;

public class LondonGetCMSVersionFromClientVersion : APIRequestClass
{
	private string clientVersion;

	public LondonGetCMSVersionFromClientVersion(string clientVersion, ServiceCallbackAction OnServiceCallbacked)
		: base("LondonGetCMSVersionFromClientVersion", RequestType.Actual, RequestMethod.GET, ServerSpecification.CMS, OnServiceCallbacked)
	{
		this.clientVersion = clientVersion;
		// Built after clientVersion is assigned because GetBasicParameter reads it; built earlier,
		// it would send null.
		basicParam = GetBasicParameter();
	}

	protected override APIParameter[] GetBasicParameter()
	{
		List<APIParameter> param = new List<APIParameter>();
		param.Add(new APIParameter("client_version", clientVersion));
		return param.ToArray();
	}

	public override string DoLogic()
	{
		return string.Empty;
	}
}

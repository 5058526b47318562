using System.Collections.Generic;

/// <summary>
/// Asks the CMS which API version serves a client version; the endpoint is the name the caller
/// passes. Answer: {"api_version": "..."}.
/// </summary>
public class CMSGetAPIVersion : APIRequestClass
{
	private string clientVersion;

	public CMSGetAPIVersion(string apiName, string clientVersion, ServiceCallbackAction OnServiceCallbacked)
		: base(apiName, RequestType.Actual, RequestMethod.GET, ServerSpecification.CMS, OnServiceCallbacked)
	{
		this.clientVersion = clientVersion;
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

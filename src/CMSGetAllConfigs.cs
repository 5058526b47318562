using System.Collections.Generic;

/// <summary>
/// All CMS data in one answer: {"data": base64(zlib(JSON of CMSinfoVO))}.
/// </summary>
public class CMSGetAllConfigs : APIRequestClass
{
	public CMSGetAllConfigs(ServiceCallbackAction OnServiceCallbacked)
		: base("londongetAllConfigs", RequestType.Actual, RequestMethod.GET, ServerSpecification.CMS, OnServiceCallbacked)
	{
		basicParam = GetBasicParameter();
	}

	protected override APIParameter[] GetBasicParameter()
	{
		return new List<APIParameter>().ToArray();
	}

	public override string DoLogic()
	{
		return string.Empty;
	}
}

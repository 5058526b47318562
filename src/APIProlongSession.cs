/// <summary>
/// Keeps the session alive; the reply carries the server's time: {"currentTime": unix seconds}.
/// </summary>
public class APIProlongSession : APIRequestClass
{
	public APIProlongSession(ServiceCallbackAction OnServiceCallbacked) : base("APIProlongSession", RequestType.Actual, RequestMethod.GET, ServerSpecification.Generic, OnServiceCallbacked)
	{
		basicParam = GetBasicParameter();
	}

	protected override APIParameter[] GetBasicParameter()
	{
		return new APIParameter[0];
	}

	public override string DoLogic()
	{
		return string.Empty;
	}
}

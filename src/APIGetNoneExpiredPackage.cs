/// <summary>
/// Asks which promotion packs the player may still buy: {"packages": [package id, ...]}.
/// </summary>
public class APIGetNoneExpiredPackage : APIRequestClass
{
	public APIGetNoneExpiredPackage(ServiceCallbackAction OnServiceCallbacked) : base("APIGetNoneExpiredPackage", RequestType.Actual, RequestMethod.GET, ServerSpecification.Generic, OnServiceCallbacked)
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

/// <summary>
/// Asks for the player's stamina as the backend counts it now; the reply is
/// {"user": {"stamina", "stamina_timestamp"}}.
/// </summary>
public class APISyncStamina : APIRequestClass
{
	public APISyncStamina(ServiceCallbackAction OnServiceCallbacked) : base("APISyncStamina", RequestType.Actual, RequestMethod.GET, ServerSpecification.Generic, OnServiceCallbacked)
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

/// <summary>
/// Refills the player's stamina for hard currency; the reply is the changed player:
/// {"user": {"stamina", "stamina_timestamp"}, "balance": {...}}.
/// </summary>
public class APIRefillStamina : APIRequestClass
{
	public APIRefillStamina(ServiceCallbackAction OnServiceCallbacked) : base("APIRefillStamina", RequestType.Actual, RequestMethod.POST, ServerSpecification.Generic, OnServiceCallbacked)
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

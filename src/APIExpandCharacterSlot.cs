/*
 * Builds a POST request named APIExpandCharacterSlot that adds no parameters of its own.
 */
using System.Collections.Generic;

public class APIExpandCharacterSlot : APIRequestClass
{
	public APIExpandCharacterSlot(ServiceCallbackAction OnServiceCallbacked)
		: base("APIExpandCharacterSlot", RequestType.Actual, RequestMethod.POST, ServerSpecification.Generic, OnServiceCallbacked)
	{
		basicParam = GetBasicParameter();
	}

	protected override APIParameter[] GetBasicParameter()
	{
		List<APIParameter> param = new List<APIParameter>();
		// The empty list turns into an empty array, so no keys are sent.
		return param.ToArray();
	}

	public override string DoLogic()
	{
		return string.Empty;
	}
}

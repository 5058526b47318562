/*
 * Builds a POST request that sends a list of lesson keys as one JSON array parameter.
 */
using System.Collections.Generic;
using LitJson;

public class APIFinishedUserLessons : APIRequestClass
{
	private string[] lessonKeys;

	public APIFinishedUserLessons(string[] lessonKeys, ServiceCallbackAction OnServiceCallbacked)
		: base("APIFinishedUserLessons", RequestType.Actual, RequestMethod.POST, ServerSpecification.Generic, OnServiceCallbacked)
	{
		this.lessonKeys = lessonKeys;
		basicParam = GetBasicParameter();
	}

	protected override APIParameter[] GetBasicParameter()
	{
		List<APIParameter> param = new List<APIParameter>();
		// LitJson writes the array as JSON array text, so the keys "intro" and "shop" go out as
		// ["intro","shop"].
		param.Add(new APIParameter("lesson_keys", JsonMapper.ToJson(lessonKeys)));
		return param.ToArray();
	}

	public override string DoLogic()
	{
		return string.Empty;
	}
}

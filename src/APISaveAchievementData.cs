/*
 * Collects achievement property names and values from either of two input shapes into one
 * name-to-float map. LitJson then writes that map into the single achievement_data field of a
 * POST. Both constructors fill the map before building basicParam, which is built once.
 */
using System.Collections.Generic;
using System.Text;
using LitJson;

/// <summary>
/// Saves achievement property values; achievement_data is a JSON object of name to value, the
/// same shape APIGetAchievementProperties answers.
/// </summary>
public class APISaveAchievementData : APIRequestClass
{
	/// <summary>
	/// Assignment goes through the indexer, so a name given twice keeps its last value instead of
	/// throwing.
	/// </summary>
	private Dictionary<string, float> achievementData = new Dictionary<string, float>();

	public APISaveAchievementData(Dictionary<string, AchievementProperty> properties, ServiceCallbackAction OnServiceCallbacked)
		: base("APISaveAchievementData", RequestType.Actual, RequestMethod.POST, ServerSpecification.Generic, OnServiceCallbacked)
	{
		// Only the value of each AchievementProperty is kept; the rest of the property is not
		// sent.
		foreach (KeyValuePair<string, AchievementProperty> property in properties)
		{
			achievementData[property.Key] = property.Value.value;
		}
		basicParam = GetBasicParameter();
	}

	public APISaveAchievementData(List<PropertyToSave> properties, ServiceCallbackAction OnServiceCallbacked)
		: base("APISaveAchievementData", RequestType.Actual, RequestMethod.POST, ServerSpecification.Generic, OnServiceCallbacked)
	{
		foreach (PropertyToSave property in properties)
		{
			achievementData[property.propertyName] = property.propertyValue;
		}
		basicParam = GetBasicParameter();
	}

	protected override APIParameter[] GetBasicParameter()
	{
		StringBuilder json = new StringBuilder();
		JsonWriter writer = new JsonWriter(json);
		writer.WriteObjectStart();
		foreach (KeyValuePair<string, float> property in achievementData)
		{
			writer.WritePropertyName(property.Key);
			// Each float is widened to double for the writer, giving one JSON number per property
			// name.
			writer.Write((double)property.Value);
		}
		writer.WriteObjectEnd();

		List<APIParameter> param = new List<APIParameter>();
		param.Add(new APIParameter("achievement_data", json.ToString()));
		return param.ToArray();
	}

	public override string DoLogic()
	{
		return string.Empty;
	}
}

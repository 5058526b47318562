/*
 * Builds a POST request that sends fame to the given player uuids, with the sender's uuid and a
 * JSON array of receiver uuids as parameters. Its DoLogic returns a fixed JSON reply shaped like
 * SentFameResult.
 */
using System.Collections.Generic;
using LitJson;

public class APISendFame : APIRequestClass
{
	public class SentFameResult : PlayerRO
	{
		public int fame_reward;
		public List<PlayerRO> fame_receivers;
	}

	int[] fameReceiversUuid;

	public APISendFame (int[] fameReceiversUuid, ServiceCallbackAction OnServiceCallbacked) : 
		base ("APISendFame", RequestType.Actual, RequestMethod.POST, ServerSpecification.Generic, OnServiceCallbacked)
	{
		// The field must be set before GetBasicParameter runs, because that method serializes it.
		// The base constructor runs before this body, while the field is still null.
		this.fameReceiversUuid = fameReceiversUuid;

		basicParam = GetBasicParameter ();
	}

	#region TEST

	static int testUUID;

	#endregion

	protected override APIParameter[] GetBasicParameter ()
	{
		var parameterList = new List<APIParameter> ();
		parameterList.Add (new APIParameter ("uuid", ApiHandleService<PlayerService>.Instance.player.user.uuid.ToString ()));
		parameterList.Add (new APIParameter ("fame_receivers_uuid", JsonMapper.ToJson (fameReceiversUuid)));

		#region TEST

		// This needs a non-empty array. SendFameManager sends only when at least one friend
		// qualifies.
		testUUID = fameReceiversUuid [0];

		#endregion

		return parameterList.ToArray ();
	}

	public override string DoLogic ()
	{
		string res = @"
			{
				""fame_receivers"" : [
					{
						""uuid"":{0}, 
						""fameSentDate"":""7/31/2015""
					}
				],
				
				""balance"":
				{
				      ""soft_currency2"":250
				},
				""user"":
				{
				      ""uuid"":111
				},
				""fame_reward"":250
			}
";
		// Replace is used instead of string.Format because the JSON's own braces would break
		// format parsing. testUUID is static, so the reply names the first receiver of the most
		// recently built request.
		res = res.Replace ("{0}", testUUID + string.Empty);
		return res;
	}
}

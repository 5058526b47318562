/*
 * Turns an inbox reply into a typed list, using an empty list when the reply isn't an object or
 * its inbox is missing or null.
 */
using System.Collections.Generic;
using LitJson;

/// <summary>
/// The answer of APIGetInbox: {"inbox": [entries]}.
/// </summary>
public class APIGetInboxResult
{
	public List<InboxEntryRO> inboxItems;

	public APIGetInboxResult(string json)
	{
		JsonData data = JsonMapper.ToObject(json);
		if (data.IsObject && data.Keys.Contains("inbox") && data["inbox"] != null)
		{
			// The subtree is written back to JSON and read again to get typed InboxEntryRO
			// objects.
			inboxItems = JsonMapper.ToObject<List<InboxEntryRO>>(data["inbox"].ToJson());
		}
		else
		{
			inboxItems = new List<InboxEntryRO>();
		}
	}
}

/*
 * Builds a POST request that sends social-network ids, the network name and an operation word to
 * the game backend. The constructor fills the fields before calling GetBasicParameter, which reads
 * them. SocialNetworkManager reads the reply into UpdateFriendsResult.
 */
using System.Collections.Generic;
using LanmeTra;
using LitJson;

public class APIUpdateSocialFriends : APIRequestClass
{
    private string[] friendsIds;
    private string socialNetwork;
    private string operation;
    private static int testUUID;

    public APIUpdateSocialFriends(string[] friendsIds, string socialNetwork, string operation, ServiceCallbackAction OnServiceCallbacked) : base("APIUpdateSocialFriends", RequestType.Actual, RequestMethod.POST, ServerSpecification.Generic, OnServiceCallbacked)
    {
        this.friendsIds = friendsIds;
        this.socialNetwork = socialNetwork;
        this.operation = operation;
        basicParam = GetBasicParameter();
    }

    protected override APIParameter[] GetBasicParameter()
    {
        List<APIParameter> param = new List<APIParameter>();
        // The ids travel as one JSON array string, so two ids "1" and "2" become ["1","2"].
        param.Add(new APIParameter("social_ids", JsonMapper.ToJson(friendsIds)));
        param.Add(new APIParameter("social_network", socialNetwork));
        param.Add(new APIParameter("operation", operation));
        return param.ToArray();
    }

    public override string DoLogic()
    {
        string ret = string.Empty;
        return ret;
    }

    public class UpdateFriendsResult
    {
        /// <summary>
        /// SocialNetworkManager treats 1 as success and any other value as failure.
        /// </summary>
        public int success; // 0~1
    }
}

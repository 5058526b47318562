/*
 * Builds a GET request that asks the game backend for the player's friends on one social network,
 * sending the network name as its only parameter. The constructor stores the name before calling
 * GetBasicParameter, because that method reads the field.
 */
using System.Collections.Generic;
using LanmeTra;

public class APIGetFriends : APIRequestClass
{
    private string socialNetwork;
    private static int testUUID;

    public APIGetFriends(string socialNetwork, ServiceCallbackAction OnServiceCallbacked) : base("APIGetFriends", RequestType.Actual, RequestMethod.GET, ServerSpecification.Generic, OnServiceCallbacked)
    {
        this.socialNetwork = socialNetwork;
        basicParam = GetBasicParameter();
    }

    protected override APIParameter[] GetBasicParameter()
    {
        List<APIParameter> param = new List<APIParameter>();
        param.Add(new APIParameter("social_network", socialNetwork));
            return param.ToArray();
        }

    public override string DoLogic()
        {
            string ret = string.Empty;
            return ret;
        }
    }

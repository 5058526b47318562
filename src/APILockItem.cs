/*
 * Describes a POST request to the APISetLockItem endpoint that carries an item id and a lock flag,
 * both passed as strings. The constructor stores them and builds the parameter array. DoLogic
 * returns a fixed JSON text listing one locked character.
 */
using System.Collections.Generic;
public class APILockItem : APIRequestClass {
    private string itemIUID;
    private string isLocked;
    private string characterIUID;

    public APILockItem(string itemIUID,string isLocked, ServiceCallbackAction OnServiceCallbacked) : base(
        url: "APISetLockItem",
        requestType: RequestType.Actual,
        requestMethod: RequestMethod.POST,
        serverSpecification: ServerSpecification.Generic,
        onServiceCallbacked: OnServiceCallbacked
    )
    {
        this.itemIUID = itemIUID;
        this.isLocked = isLocked;
        
        // Must run after both fields are assigned, because GetBasicParameter reads them when it
        // builds the array.
        this.basicParam = GetBasicParameter();
    }
    #region implemented abstract members of APIRequestClass
    protected override APIParameter[] GetBasicParameter ()
    {
        List<APIParameter> param = new List<APIParameter>(){
            new APIParameter("iuid", itemIUID),new APIParameter("is_locked", isLocked)
        };
        return param.ToArray();
    }
    public override string DoLogic ()
    {
        return "\n{      \n   \"characters\":[\n      {\n         \"iuid\":2,\n         \"family\":\"F1-22\",\n         \"is_locked\":true\n      }\n   ]\n}\n\n";
    }
    #endregion

}

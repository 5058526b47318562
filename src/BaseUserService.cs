/*
 * Holds the user's record and currency balances in static fields shared by every instance, and
 * fills them from a backend user response. GetBackendData sends the request. OnUserGetCallback
 * parses the response one section at a time and raises GetUserFinishedEvent with the outcome. The
 * user, currency and clan_pending sections are handled here, and other sections go to the subclass
 * through ParseExtendUserData. Currency updates write the balance, raise a change event, and then
 * raise a source or sink event depending on the sign of the difference.
 */
using System.Collections.Generic;
using LitJson;

public abstract class BaseUserService
{
    public delegate void GetUserFinished(bool success);
    /// <summary>
    /// An instance event, while the data it reports on is static and shared.
    /// </summary>
    public event GetUserFinished GetUserFinishedEvent;

    public delegate void CurrencyChange(string currencyID, int amount, int oldAmount);
    /// <summary>
    /// Static, so subscribers stay across instances until ResetCurrencyChangeListener clears them
    /// all.
    /// </summary>
    public static event CurrencyChange CurrencyChangeEvent;

    public delegate void CurrencySinkSourceHandler(string currencyID, int amount, string itemType, string itemID);
    public static event CurrencySinkSourceHandler CurrencySinkEvent;
    public static event CurrencySinkSourceHandler CurrencySourceEvent;

    protected static UserRO info = new UserRO ();
    /// <summary>
    /// Filled only with response keys containing "currency". UpdateCurrency refuses keys that are
    /// not already present.
    /// </summary>
    protected static Dictionary<string, int> balance = new Dictionary<string, int> ();

    List<UserLevelVO> UserLevelList {
        get {
            return CSharpSingleton<CMSinfoService>.Instance.cmsInfo.user_level;
        }
    }

    public static Dictionary<string, int> Balance{
        get {
            return balance;
        }
    }

    public int Level {
        get {
            return GetUserLevelVOByExp (info.Exp).user_level;
        }
    }

    public void GetBackendData (int uuid) {
        APIGetUser apiRequest = new APIGetUser (uuid, OnUserGetCallback);
        Singleton<NetworkManager>.Instance.Send (apiRequest);
    }

    void OnUserGetCallback (APIRequestClass.BackendResult backendResult, string backendResultData,
                                APIRequestClass request) {
        // Only Success and Fail raise GetUserFinishedEvent. Any other result raises no event.
        switch (backendResult) {
        case APIRequestClass.BackendResult.Success:
            bool userParseSuccess;
            if (ParseUserData (backendResultData))
                userParseSuccess = true;
            else
                userParseSuccess = false;
            if (GetUserFinishedEvent != null)
                GetUserFinishedEvent (userParseSuccess);
            break;
        case APIRequestClass.BackendResult.Fail:
            if (GetUserFinishedEvent != null)
                GetUserFinishedEvent (false);
            break;
        }
    }

    public bool ParseUserData (string jsonString) {
        var json = new JsonData ();
        json = JsonMapper.ToObject (jsonString);

        // Keys are copied in the same order as the values, so sections[i] names json[i]. Example:
        // a response with user and currency objects gives the sections "user" and "currency".
        string[] sections = new string[json.Count];
        json.Keys.CopyTo (sections, 0);

        for (var i = 0; i < json.Count; i++) {
            var data = default (string);
            if (json[i] != null)
                data = json[i].ToJson ();
            // Parsing stops at the first section that returns false. Sections already handled keep
            // their changes, and a null value is passed on as a null string.
            if (!ParseUserData (sections[i], data))
                return false;
        }
        return true;
    }

    bool ParseUserData (string section, string data) {
        switch (section) {
        case "user":
            var userJson = JsonMapper.ToObject (data);
            // The static info is replaced before the uuid check, so a user section with uuid 0
            // still overwrites the stored record.
            info = JsonMapper.ToObject<UserRO> (data);
            if (info.uuid == 0)
                return false;
            // The session token comes from the section's raw JSON rather than from the UserRO
            // object.
            NetworkManager.SessionToken = userJson["access_token"].ToString();
            break;

        case "currency":
            var currencyJson = JsonMapper.ToObject (data);
            foreach(string currencyKey in currencyJson.Keys){
                // Values are cast to int. Currency keys missing from this response keep their
                // earlier balance.
                if (currencyKey.Contains ("currency"))
                    balance [currencyKey] = (int)currencyJson [currencyKey];
            }
            break;

        case "clan_pending":
            ApiHandleService<ClanService>.Instance.SetInitialPendingRequests(data);
            break;

        // add other data section here (optional)

        default:
            // Any section not handled here goes to the subclass, and its false result fails the
            // whole parse.
            if (!ParseExtendUserData (section, data))
                return false;
            break;
        }
        return true;
    }

    protected abstract bool ParseExtendUserData(string section, string data);

    public static string android_token {
        get {
            return info.android_token;
        }
    }

    public static string avid {
        get {
            return info.avid;
        }
    }

    public static string fbid {
        get {
            return info.facebook_id;
        }
        set {info.facebook_id = value;}
    }

    public static string gcid {
        get {
            return info.gcid;
        }
    }

    public static string gpid {
        get {
            return info.gpid;
        }
    }

    public static string ios_token {
        get {
            return info.ios_token;
        }
    }

    public static string updated {
        get {
            return info.updated_at;
        }
    }

    public static string email {
        get {
            return info.email;
        }
    }

    public static string gender {
        get {
            return info.gender;
        }
    }

    public static string photo {
        get {
            return info.photo;
        }
    }

    public static string ClanID {
        get {
            return info.clan_id;
        }
        set {
            info.clan_id = value;
        }
    }

    [System.Obsolete("please use type enum Currency.Coin instead")]
    public static int GetCurrency (string currencyID) {
        return Singleton<BalanceService>.Instance.GetBalance(currencyID);
    }

    [System.Obsolete("please use type enum Currency.Coin instead")]
    public static int GetSoftCurrency () {
        return Singleton<BalanceService>.Instance.GetSoftCurrency1();
    }

    [System.Obsolete("please use type enum Currency.Gem instead")]
    public static int GetHardCurrency () {
        return Singleton<BalanceService>.Instance.GetHardCurrency();
    }

    public static void AddCurrency (string currencyID, int amount, string itemType, string itemID = "standard") {
        // The new amount starts from BalanceService's balance but is written to this class's
        // dictionary. Example: a balance of 100 with amount -30 calls UpdateCurrency with 70.
        int newAmount = GetCurrency (currencyID) + amount;
        UpdateCurrency (currencyID, newAmount, itemType, itemID);
    }

    [System.Obsolete("please use type enum Currency.Coin instead")]
    public static void UpdateCurrency (string currencyID, int amount, string itemType, string itemID = "standard") {
        // An unknown currency only logs a warning. Nothing is written and no event fires.
        if (!balance.ContainsKey (currencyID)) {
            ConsoleLog.LogWarningFormat ("UpdateCurrency : Key {0} was not found on balance Dictionary", currencyID);
            return;
        }
        var originalValue = balance [currencyID];
        balance [currencyID] = amount;
        
        // The change event fires before the source or sink event. Continuing the example, the
        // change event reports (70, 100), and then the sink event reports 30. A zero difference
        // raises only the change event.
        if (CurrencyChangeEvent != null)
            CurrencyChangeEvent (currencyID, amount, originalValue);

        var difference = (amount - originalValue);
        if (difference > 0) {
            if (CurrencySourceEvent != null)
                CurrencySourceEvent (currencyID, difference, itemType, itemID);
        }
        else if (difference < 0) {
            if (CurrencySinkEvent != null)
                CurrencySinkEvent (currencyID, System.Math.Abs(difference), itemType, itemID);
        }
    }

    public static void ResetCurrencyChangeListener () {
        CurrencyChangeEvent = null;
    }

    public UserLevelVO GetUserLevelVOByLevel (int userLevel) {
        // Returns the first entry whose user_level equals the argument. If none matches, it logs
        // an error and returns null.
        int index = UserLevelList.FindIndex (s1 => s1.user_level.Equals (userLevel));
        if (index < 0) {
            ConsoleLog.LogErrorFormat ("GetUserLevelVOByLevel : {0} is not found.", userLevel);
            return null;
        }
        return UserLevelList [index];
    }

    public UserLevelVO GetUserLevelVOByExp (int exp) {
        // An empty level list logs an error and returns null rather than indexing.
        if (UserLevelList.Count == 0) {
            ConsoleLog.LogErrorFormat ("UserLevel is not initiated.");
            return null;
        }
        // The list is assumed sorted by exp_required ascending. The answer is the level before the
        // first threshold above exp. Example: thresholds 0, 100, 250 and exp 120 give the second
        // level. Exp below the first threshold would index -1, and exp at or above the last
        // threshold gives the last level.
        for (int i = 0; i < UserLevelList.Count; i++) {
            if (exp < UserLevelList [i].exp_required) {
                return UserLevelList [i - 1];
            }
        }
        return UserLevelList [UserLevelList.Count - 1];
    }

    public List<UserLevelVO> GetUserLevelList () {
        // Returns the CMS list itself, so changes made by the caller affect the shared content.
        return UserLevelList;
    }

    public abstract int GetTrophyPoints ();
}

/*
 * Sends the player's consecutive and total login-day counts to the backend. The static entry point
 * stores the callbacks on the singleton and routes the response to its handler, which logs a
 * failure and then runs those callbacks with the result.
 */
using System;

public class LoginService : ApiHandleService<LoginService>
{
    public LoginService()
    {
    }

    public static void SaveLoginDays(float consecutiveLoginDays, float totalLoginDays, System.Action[] callbacks)
    {
        ApiHandleService<LoginService>.Instance.requestCallbacks = callbacks;
        // The method is static, so it takes the handler from Instance, the same object whose
        // requestCallbacks were just set.
        APISaveLoginDays api = new APISaveLoginDays(consecutiveLoginDays, totalLoginDays, Instance.OnLoginDaysSaved);
        NetworkManager.Instance.Send(api, false);
    }

    void OnLoginDaysSaved(APIRequestClass.BackendResult backendResult, string backendResultData, APIRequestClass request)
    {
        switch (backendResult)
        {
            case APIRequestClass.BackendResult.Success:
                break;
            case APIRequestClass.BackendResult.Fail:
                ConsoleLog.LogError("DoCallback >> Fail : " + backendResult);
                break;
        }

        this.RunCallback(backendResult);
    }
}

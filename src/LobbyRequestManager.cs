/*
 * Sends a start-level request to the server and reports the outcome through OnStartLevelCompleted.
 * startLevelRequest holds the request in flight, so IsBusy is true from Send until the completion
 * callback clears it. Callbacks for any other request object are ignored. On success the returned
 * data is parsed into a PlayerRO and applied to the player before listeners are told.
 */
using System;
using System.Collections;
using UnityEngine;

public class LobbyRequestManager
{
    private APIStartLevel startLevelRequest;

    public delegate void StartLevelHandler(bool success, string errorMessage);

    public event StartLevelHandler OnStartLevelCompleted;

    public bool IsBusy
    {
        get { return startLevelRequest != null; }
    }

    /// <summary>
    /// Coroutine form: waits half a second, then reports success without sending any request.
    /// </summary>
    [Obsolete]
    public IEnumerator StartLevel()
    {
        yield return new WaitForSeconds(0.5f);

        if (OnStartLevelCompleted != null)
        {
            OnStartLevelCompleted(true, null);
        }
    }

    public void StartLevel(string levelId, int helperUUId, int usedFriendsHelper)
    {
        // A null or empty level ID sends nothing and raises no event, so a caller waiting on the
        // event gets no callback.
        if (string.IsNullOrEmpty(levelId))
        {
            return;
        }

        // A new call replaces any pending request, and the earlier one's reply then fails the
        // identity check in StartLevelCompleted.
        startLevelRequest = new APIStartLevel(levelId, helperUUId, usedFriendsHelper, StartLevelCompleted);
        Singleton<NetworkManager>.Instance.Send(startLevelRequest, false);
    }

    private void StartLevelCompleted(APIRequestClass.BackendResult backendResult, string backendResultData, APIRequestClass request)
    {
        if (startLevelRequest != request)
        {
            return;
        }

        bool tSuccess = false;
        string errorMessage = request.ErrorMessage;
        // A parse or update exception becomes a failure carrying the exception's message in place
        // of the request's error message, and the event still fires. Results other than Success
        // leave success false.
        try
        {
            switch (backendResult)
            {
                case APIRequestClass.BackendResult.Success:
                    ConsoleLog.Log("StartLevelCompleted:Success");

                    PlayerRO player = PlayerRO.Parse(backendResultData);
                    ApiHandleService<PlayerService>.Instance.player.UpdatePlayer(player);

                    tSuccess = true;
                    break;
                case APIRequestClass.BackendResult.Fail:
                    ConsoleLog.LogError("StartLevelCompleted:Fail");
                    break;
            }
        }
        catch (Exception ex)
        {
            errorMessage = ex.Message;
        }

        startLevelRequest = null;
        if (OnStartLevelCompleted != null)
        {
            OnStartLevelCompleted(tSuccess, errorMessage);
        }
    }
}

/*
 * Converts between the lock enum, a bool and the "1" or "0" string sent to the backend, and sends
 * lock changes through the network manager. SetLockState stores the callbacks and sends an
 * APILockItem request. The response handler then merges the parsed reply into the local player
 * data.
 */
using System;
using LitJson;

public class LockItemService : ApiHandleService<LockItemService>
{
    public LockItemService()
    {

    }

    public PlayerItemRO.LockType GetOppositeLockState(PlayerItemRO.LockType oldLockState)
    {
        // Locked maps to Unlocked, and any other state maps to Locked.
        PlayerItemRO.LockType newLockState = PlayerItemRO.LockType.Locked;
        if (oldLockState == PlayerItemRO.LockType.Locked)
        {
            newLockState = PlayerItemRO.LockType.Unlocked;
        }

        return newLockState;
    }

    public bool GetBoolOfLockState(PlayerItemRO.LockType lockType)
    {
        if(lockType == PlayerItemRO.LockType.Locked)
        {
            return true;
        }

        return false;
    }

    public PlayerItemRO.LockType GetEnumOfLockState(bool isLocked)
    {
        if (isLocked)
        {
            return PlayerItemRO.LockType.Locked;
        }

        return PlayerItemRO.LockType.Unlocked;
    }

    public string GetStringOfLockState(PlayerItemRO.LockType lockType)
    {
        if (lockType == PlayerItemRO.LockType.Locked)
        {
            return "1";
        }

        return "0";
    }

    public void SetLockState(PlayerItemRO item, PlayerItemRO.LockType newLockState, Action[] callbacks)
    {
        // The callbacks are stored on the service before the request is sent.
        requestCallbacks = callbacks;
        APILockItem request = new APILockItem(item.IUID.ToString(), GetStringOfLockState(newLockState), OnLockStateResponse);
        NetworkManager.Instance.Send(request, false);
    }

    private void OnLockStateResponse(APIRequestClass.BackendResult backendResult, string backendData, APIRequestClass request)
    {
        // Parsing runs through ProcessBackendResponse, with an empty failure action and the given
        // error message.
        ProcessBackendResponse(backendResult, backendData, () => ParseResponse(backendData), () => { }, "Error on change lock state on item", true);
    }

    private void ParseResponse(string backendData)
    {
        // The whole response body is parsed as a player and applied with UpdatePlayer.
        PlayerService.Instance.player.UpdatePlayer(PlayerRO.Parse(backendData));
    }
}

using System;
using LitJson;

/// <summary>
/// Base of the services that talk to the backend. One shared instance per service holds the
/// callbacks of the running request: requestCallbacks[0] runs on success, [1] otherwise. When a
/// call chains several requests, waitingCallbacks counts the successes still to come before the
/// success callback runs.
/// </summary>
public class ApiHandleService<T> where T : class
{
	private static T instance;
	private static readonly object instanceLock = new object();

	public static T Instance
	{
		get
		{
			if (instance == null)
			{
				lock (instanceLock)
				{
					if (instance == null)
					{
						instance = (T)Activator.CreateInstance(typeof(T), true);
					}
				}
			}
			return instance;
		}
	}

	public Action[] requestCallbacks;
	public int waitingCallbacks;
	public string currentErrorMessage = string.Empty;

	public void RunCallback(APIRequestClass.BackendResult result)
	{
		if (result == APIRequestClass.BackendResult.Success)
		{
			if (waitingCallbacks > 1)
			{
				waitingCallbacks--;
				return;
			}
			waitingCallbacks = 0;
			RunCallback(0);
		}
		else
		{
			waitingCallbacks = 0;
			RunCallback(1);
		}
	}

	// A request's callbacks run once: they are dropped as they run.
	private void RunCallback(int index)
	{
		Action[] callbacks = requestCallbacks;
		requestCallbacks = null;
		if (callbacks != null && callbacks.Length > index && callbacks[index] != null)
		{
			callbacks[index]();
		}
	}

	// The callbacks run are this request's: a next request that onSuccess or onFail has started
	// with its own callbacks runs them when it ends.
	public void ProcessBackendResponse(APIRequestClass.BackendResult result, string data, Action onSuccess, Action onFail = null, string failText = null, bool showPopupOnFail = false)
	{
		Action[] callbacks = requestCallbacks;
		if (result == APIRequestClass.BackendResult.Success)
		{
			if (onSuccess != null)
			{
				onSuccess();
			}
		}
		else
		{
			HandleErrorCallback(failText, data, onFail, showPopupOnFail);
		}
		if (requestCallbacks == callbacks)
		{
			RunCallback(result);
		}
	}

	public void ProcessBackendResponse(APIRequestClass.BackendResult result, string data, Action<JsonData> onSuccess, Action onFail = null, string failText = null, bool showPopupOnFail = false)
	{
		ProcessBackendResponse(result, data, () =>
		{
			if (onSuccess != null)
			{
				onSuccess(JsonMapper.ToObject(data));
			}
		}, onFail, failText, showPopupOnFail);
	}

	public void ProcessBackendResponse(APIRequestClass.BackendResult result, string data, Action onSuccess, string errorMessage)
	{
		ProcessBackendResponse(result, data, onSuccess, null, errorMessage, false);
	}

	/// <summary>
	/// Keeps the message for the caller's fail callback: the word for the backend's "error" key
	/// when the body has one, else failText.
	/// </summary>
	public void HandleErrorCallback(string failText, string data, Action onFail, bool showPopup = false)
	{
		string message = GetBackendError(data);
		if (!string.IsNullOrEmpty(message))
		{
			message = Util.GetWord(message, message);
		}
		else
		{
			message = failText ?? string.Empty;
		}
		currentErrorMessage = message;

		ConsoleLog.LogWarningFormat("{0} >> {1} >> {2}", typeof(T).Name, failText, data);

		if (showPopup && !string.IsNullOrEmpty(currentErrorMessage))
		{
			Singleton<InGameNotificationManager>.Instance.ShowMessage(currentErrorMessage, InGameNotificationManager.MessageColor.Red);
		}

		if (onFail != null)
		{
			onFail();
		}
	}

	private static string GetBackendError(string data)
	{
		if (string.IsNullOrEmpty(data))
		{
			return null;
		}

		try
		{
			JsonData json = JsonMapper.ToObject(data);
			if (json != null && json.IsObject && json.Keys.Contains("error") && json["error"] != null)
			{
				return json["error"].ToString();
			}
		}
		catch (JsonException)
		{
		}
		return null;
	}
}

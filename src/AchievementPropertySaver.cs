/*
 * Batches achievement property updates so several changes go to the server in one request. The
 * first AddPropertyToQueue call starts a two-second wait, and calls made during that wait join the
 * same batch. When the wait ends, the whole queue is sent and then emptied. The server's answer is
 * passed on through UpdatePropertyCallback, and the object is kept across scene loads.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AchievementPropertySaver : MonoBehaviour
{

    private List<PropertyToSave> propertiesQueue = new List<PropertyToSave>();
	private float timeToWaitForQueue = 2f;
	/// <summary>
	/// True from the start of a wait until its batch has been sent, so only one wait runs at a
	/// time.
	/// </summary>
	private bool coroutineHasStarted = false;

	public delegate void UpdatePropertyHandler(APIRequestClass.BackendResult backendResult, string backendResultData);

	public UpdatePropertyHandler UpdatePropertyCallback;

	private void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}

	public void AddPropertyToQueue(string name, float value)
	{
		PropertyToSave propertyToSave = new PropertyToSave();
		propertyToSave.propertyName = name;
		propertyToSave.propertyValue = value;
		propertiesQueue.Add(propertyToSave);
		
		// Example: adds at 0s, 0.5s and 1.9s give one request at about 2s with three entries,
		// while an add at 2.1s starts a new wait.
		if (!coroutineHasStarted) {
			StartCoroutine(WaitToSave());
		}
	}

	IEnumerator WaitToSave()
	{
		coroutineHasStarted = true;
		yield return new WaitForSeconds(timeToWaitForQueue);
		SaveToBackend();
		coroutineHasStarted = false;
	}
	
	private void SaveToBackend()
	{
		// The request gets its own copy because the shared queue is cleared straight after
		// sending.
		List<PropertyToSave> arraySnapshot = new List<PropertyToSave>(propertiesQueue);
		APISaveAchievementData apiSaveAchievementData = new APISaveAchievementData(arraySnapshot, PropertySavedCallback);
		NetworkManager.Instance.Send(apiSaveAchievementData);
		
		propertiesQueue.Clear();
	}
	
	private void PropertySavedCallback(APIRequestClass.BackendResult backendResult, string backendResultData, APIRequestClass request)
	{
		UpdatePropertyCallback(backendResult, backendResultData);
	}

	


}

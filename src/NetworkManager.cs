/*
 * Sends HTTP requests to a backend and manages chat-socket rooms, as a single Unity component.
 * Send passes Actual requests into one of two queues. Each queue's coroutine runs one action every
 * 0.1 s, and that action registers the request as running and starts SendAsync. SendAsync polls
 * the WWW until it is done, errors or times out, retries empty replies while retriesLeft lasts,
 * then sorts the status code into success, acceptable failure, session loss or fatal error. A
 * request gets an answer only while it is in runningRequests, so clearing that list silences every
 * in-flight reply.
 */
using System;
using LitJson;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Net.Sockets;
using System.Text;

public class NetworkManager : Singleton<NetworkManager>
{

	#region Fields & Properties

	/// <summary>
	/// Added as the "token" header only when non-null; BlockNewRequest and the context-menu action
	/// set it back to null.
	/// </summary>
	public static string SessionToken = null;

	/// <summary>
	/// While true, Send drops new requests and every polling SendAsync disposes its WWW and exits
	/// at its next 0.1 s check; NetworkFailed exposes it.
	/// </summary>
	private bool blockNewRequest;

	/// <summary>
	/// Only 200 counts as success, so any other code, 201 included, goes through the failure
	/// branches.
	/// </summary>
	private static int[] successResponse = { 200 };
	/// <summary>
	/// Codes here give the requester a Fail callback instead of a fatal error; 401 is absent, so it
	/// can reach the session-lost branch.
	/// </summary>
	private static int[] acceptableFailResponse = { 400, 404, 422, 430, 431, 432, 440, 441, 442, 443, 444, 445, 446, 447, 448, 450, 451, 452, 453, 500 };

	/// <summary>
	/// Requests that have been let through and still wait for an outcome; SendAsync checks
	/// membership before sending and after the reply, and FireCallback checks it before answering.
	/// </summary>
	private List<APIRequestClass> runningRequests = new List<APIRequestClass>();
	/// <summary>
	/// Requests that are retrying; the list going from empty to one entry raises OnRetryStarted,
	/// and becoming empty raises OnRetryEnded.
	/// </summary>
	private List<APIRequestClass> retryingRequests = new List<APIRequestClass>();

	/// <summary>
	/// Foreground and background requests have separate queues, so background work never waits
	/// behind foreground work.
	/// </summary>
	Queue<Action> sendQueue = new Queue<Action>();
	Queue<Action> backgroundQueue = new Queue<Action>();
	
	/// <summary>
	/// Each flag is true while its drain coroutine runs, so enqueueing starts at most one drain per
	/// queue.
	/// </summary>
	bool isSendingQueue;
	bool isSendingBackground;

	public delegate void NetworkEventHandler(NetworkManager sender);
	public delegate void FatalErrorHandler(NetworkManager sender, APIRequestClass request);

	public event NetworkEventHandler OnConnectionLose;
	public event FatalErrorHandler OnFatalError;
	public event NetworkEventHandler OnRetryStarted;
	public event NetworkEventHandler OnRetryEnded;
	public event NetworkEventHandler OnSocketReconnected;
	public event NetworkEventHandler OnSessionLost;

	#endregion

	#region Session Lost

	[ContextMenu("Instant Session Lost")]
	private void PerformInstantSessionLost(){
		SessionToken = null;
	}

	/// <summary>
	/// A 401 reaches OnSessionLost only for foreground requests, because background failures are
	/// handled by an earlier branch.
	/// </summary>
	private int sessionLostCode = 401;

	#endregion

	#region Properties

	public bool NetworkFailed {
		get {
			return this.blockNewRequest;
		}
	}

	#endregion

	#region Socket

	Coroutine socketKeepAliveRoutine;

	HashSet<string> socketRooms = new HashSet<string>();

	SocketManager socketManager;

	int socketKeepAliveInterval = 15; // Interval between keep-alive packages (in seconds)

	/// <summary>
	/// The TaskExecutor is created here, before any socket reconnect reply can schedule
	/// OnSocketReconnected through it.
	/// </summary>
	void Awake(){
		taskExecutor = gameObject.AddComponent<TaskExecutor>();

		CSharpSingleton<ParseManager>.Instance.RegisterCustomJsonTypeImporter();
	}

	private TaskExecutor taskExecutor;
	void OnSocketManagerReconnectResponse(string response){
		taskExecutor.ScheduleTask(new Task(() => {
			if (OnSocketReconnected != null) OnSocketReconnected(this);
		}));
	}

	public bool IsSocketConnected{
		get {
			return socketManager != null && socketManager.IsConnected;
		}
	}

	public bool IsConnectedToSocketRoom( string roomName ){
		return socketRooms.Contains(roomName);
	}

	#endregion
	
	#region Http Request 

	private void SendToBackend (APIRequestClass request)
	{
		ConsoleLog.LogFormat ("HttpClient >> Send >> ServicesUrl = '{0}', retries = {1}", request.ServicesURL, request.retriesLeft);

		StartCoroutine (SendAsync (request));
	}
	#endregion

	#region Image
	
	/// <summary>
	/// Downloads only when url is non-empty and spriteName is not already recorded with this same
	/// url; the url is recorded as soon as the download starts, so a repeat call with the same pair
	/// is ignored even while the first is in flight.
	/// </summary>
	public void DownloadImageFromWeb (string spriteName, string url, Action<Sprite> callback = null, bool pivotOnCenter = false)
	{
		if (!string.IsNullOrEmpty (url) && (!haveBeenDownloadedImages.ContainsKey (spriteName) || !(haveBeenDownloadedImages [spriteName] == url))) {
			StartCoroutine (StartDownloading (spriteName, url, callback, pivotOnCenter));
			haveBeenDownloadedImages [spriteName] = url;
		}
	}

	private Dictionary<string, string> haveBeenDownloadedImages = new Dictionary<string, string> ();

	/// <summary>
	/// On success the sprite pivots at (0.5, 0.5) or at the bottom-left corner, is registered with
	/// SpriteManager under spriteName, and then the callback runs; on error the callback is not
	/// called.
	/// </summary>
	private IEnumerator StartDownloading (string spriteName, string url, Action<Sprite> callback, bool pivotOnCenter)
	{

		WWW imageURL = new WWW (url);

		imageURL.threadPriority = ThreadPriority.Low;
		yield return imageURL;

		if (string.IsNullOrEmpty(imageURL.error)) {
			Sprite sprite = new Sprite ();
			Texture2D texture = imageURL.texture;

			yield return null;
			int width = texture.width;

			yield return null;
			int height = texture.height;
			yield return null;

			if (pivotOnCenter)
				sprite = Sprite.Create (texture, new Rect (0, 0, texture.width, texture.height), new Vector2 (0.5f, 0.5f));
			else
				sprite = Sprite.Create (texture, new Rect (0, 0, width, height), Vector2.zero);

			SpriteManager.Instance.AddSprite (spriteName, sprite);

			if (callback != null)
				callback (sprite);
		} else {
			ConsoleLog.LogWarning ("StartDownloading >> imageURL.texture is null)");
		}

		yield return null;
	}

	#endregion

	#region Socket
	
	/// <summary>
	/// Creates the SocketManager on the first join and starts the keep-alive coroutine once; later
	/// joins reuse both.
	/// </summary>
	public void JoinSocketRoom (string roomName, bool mainLobby, SocketManager.ResponseCallbackHandler ResponseCallback, SocketManager.SocketErrorHandler ErrorCallback)
	{

		if (socketManager == null)
            socketManager = new SocketManager();

		socketManager.JoinChatRoom( roomName, mainLobby, ResponseCallback, ErrorCallback);
		socketRooms.Add(roomName);

		if (socketKeepAliveRoutine == null) {
			socketKeepAliveRoutine = StartCoroutine(SocketKeepAliveRoutineBody());
		}
	}
	
	/// <summary>
	/// Leaving the only joined room disconnects the whole socket and stops keep-alive instead of
	/// leaving just that room; rooms never joined are only logged.
	/// </summary>
	public void LeaveSocketRoom (string roomName)
	{

		if (socketManager == null) return;

		if(socketRooms.Contains(roomName)){
			
			if(socketRooms.Count > 1){
				socketManager.LeaveChatRoom( roomName );
				socketRooms.Remove(roomName);
			}
			else{
				DisconnectFromSocket();
				socketRooms.Clear();
			}
			
		}else{
			ConsoleLog.LogWarning("You're trying to leave a room that you didn't join! Is not work!");
		}
	}

	public void SayToRoom( string room, string message ){
		if( socketManager == null ){
			ConsoleLog.LogError("Socket was not created!");
			return;
		}
		socketManager.SayToRoom( room, message );
	}

	/// <summary>
	/// Afterwards IsSocketConnected is false and the next JoinSocketRoom creates a fresh
	/// SocketManager; socketRooms is not changed here.
	/// </summary>
	public void DisconnectFromSocket(){

		if( socketManager != null ){
			socketManager.Disconnect();
		}
		socketManager = null;


		if (socketKeepAliveRoutine != null)
		{
			StopCoroutine(socketKeepAliveRoutine);
			socketKeepAliveRoutine = null;
		}
	}

	/// <summary>
	/// The first keep-alive goes out after one full interval, not at once.
	/// </summary>
	IEnumerator SocketKeepAliveRoutineBody()
	{
		do {
			yield return new WaitForSeconds(socketKeepAliveInterval);
			// Send KEEP_ALIVE package
			if( socketManager != null ){
				socketManager.KeepAlive();
			}
		} while (socketKeepAliveRoutine != null);
	}

	/// <summary>
	/// Only a resume (paused false) with an existing socket reconnects; the reply is passed to
	/// OnSocketManagerReconnectResponse.
	/// </summary>
	void OnApplicationPause (bool paused)
	{
		if (!paused && socketManager != null) {
			socketManager.Connect(OnSocketManagerReconnectResponse);
		}
	}

	#endregion

	/// <summary>
	/// Registration happens inside the queued action, so a request counts as running only when its
	/// turn in the queue arrives.
	/// </summary>
	void AddToQueue(APIRequestClass request)
	{
		if( request.isBackground ){
			AddToBackgroundQueue ( () => {
				AddRunningRequest(request);
				SendToBackend(request);
			});
		}else{
			AddToSendQueue ( () => {
				AddRunningRequest(request);
				SendToBackend (request);
			});
		}
	}

	void AddToSendQueue (Action action)
	{
		sendQueue.Enqueue(action);
		
		if (!isSendingQueue) {
			StartCoroutine(GoThroughSendQueue());
		}
	}

	void AddToBackgroundQueue (Action action)
	{
		backgroundQueue.Enqueue(action);

		if (!isSendingBackground) {
			StartCoroutine(GoThroughBackgroundQueue());
		}
	}

	/// <summary>
	/// Runs one action per 0.1 s and also picks up actions enqueued meanwhile; three queued sends
	/// start at about 0, 0.1 and 0.2 s.
	/// </summary>
	private IEnumerator GoThroughSendQueue ()
	{
		isSendingQueue = true;

		while (sendQueue.Count > 0) {
			sendQueue.Dequeue().Invoke();
			
			yield return new WaitForSeconds(0.1f);
		}
		
		isSendingQueue = false;
	}

	private IEnumerator GoThroughBackgroundQueue ()
	{
		isSendingBackground = true;
		
		while (backgroundQueue.Count > 0) {
			backgroundQueue.Dequeue().Invoke();
			
			yield return new WaitForSeconds(0.1f);
		}
		
		isSendingBackground = false;
	}

	/// <summary>
	/// Virtual requests go to VirtualBackend without queueing, Hybrid requests are ignored, and the
	/// isBackground argument always overwrites the request's own flag.
	/// </summary>
	public void Send (APIRequestClass request, bool isBackground=false)
	{
		if (blockNewRequest) return;

		if (request != null && request.ServicesURL != null) {
			request.isBackground = isBackground;
			switch (request.APIRequestType) {
			case APIRequestClass.RequestType.Actual:
				AddToQueue(request);
				break;
			case APIRequestClass.RequestType.Virtual:
				Singleton<VirtualBackend>.Instance.Send (request);
				break;
			case APIRequestClass.RequestType.Hybrid:
				break;
			default:
				ConsoleLog.LogErrorFormat ("NetworkManager >> Send >> request.APIRequestType don't match");

				SendToBackend (request);
				break;
			}
		} else {
			ConsoleLog.LogErrorFormat ("NetworkManager >> Send >> request is null or request.ServicesUrl is null");
		}
	}

	/// <summary>
	/// The version and game-id headers are always sent; the token only when it is set.
	/// </summary>
	private Dictionary<string, string> GetRequestHeader()
	{
		Dictionary<string, string> header = new Dictionary<string, string>();

		if (SessionToken != null) {
			header.Add("token",SessionToken);
		}



		header.Add("X-Game-Version",AppConfig.Instance.AppSettings.clientVersion);
		header.Add("X-Game-ID",AppConfig.Instance.CMSSettings.gameName);
		
		ConsoleLog.Log("SessionToken: " + (SessionToken != null ? "set" : "null"));

		return header;
	}

	private IEnumerator SendAsync (APIRequestClass apiRequest)
	{
		ConsoleLog.Log("[called]" + apiRequest.ServicesURL);
		// Requests that have been cleared or already answered stop here, before any network work.
		if( !runningRequests.Contains(apiRequest) )
			yield break;
		ConsoleLog.Log("[starting]" + apiRequest.ServicesURL);

		WWW www = null;
		Dictionary<string, string> headers = GetRequestHeader();
		ConsoleLog.Log("[called] with params: " + apiRequest.BasicParamOutput());

		if (apiRequest.APIRequestMethod == APIRequestClass.RequestMethod.GET) {
			www = new WWW (apiRequest.ServicesURL, null, headers);
		} else if (apiRequest.APIRequestMethod == APIRequestClass.RequestMethod.POST) {
			var postParams = apiRequest.ServicesParams;
			ConsoleLog.Log("[staring] with service params: " + Encoding.UTF8.GetString(postParams.data));
			www = new WWW (apiRequest.ServicesURL, postParams.data, headers);
		}

		www.threadPriority = ThreadPriority.Low;
		ConsoleLog.Log("[started]" + apiRequest.ServicesURL);

		// Unscaled time keeps the timeout in real seconds whatever Time.timeScale is; a
		// per-request timeout overrides the configured one and is truncated to int, so 7.9 becomes
		// 7.
		float timestart = Time.unscaledTime;
		float timeoutDuration = AppConfig.Instance.NetworkSettings.timeoutDuration;
		float timeused = 0;
		if (apiRequest.timeoutDuration != null && apiRequest.timeoutDuration != null) {
			timeoutDuration = (int)apiRequest.timeoutDuration;
		}

		// Checks every 0.1 s, so a 10 s timeout means about 100 checks before giving up.
		while (!www.isDone && string.IsNullOrEmpty(www.error) && timeused < timeoutDuration) {

			yield return new WaitForSeconds (0.1f);
			timeused = Time.unscaledTime - timestart;
			
			if(this.blockNewRequest){
				www.Dispose ();
				yield break;
			}
		}

		// A timeout means neither done nor errored; its text is then ignored, so it follows the
		// same path as an empty reply.
		bool timeout = !www.isDone && string.IsNullOrEmpty(www.error);
		if (timeout) {
			ConsoleLog.LogWarning("[timeout]" + apiRequest.ServicesURL);
		}

		ConsoleLog.Log("[respond]" + apiRequest.ServicesURL);
		
		// The request may have been removed while waiting, for example by BlockNewRequest; then
		// the reply is thrown away.
		if( !runningRequests.Contains(apiRequest) ) {
			www.Dispose ();
			yield break;
		}
				
		if (www != null) {
			string wwwText = null;
		
			if(!timeout){
				wwwText = www.text;
			}

			// A network error, a timeout or an empty body all retry while retriesLeft > 0, so
			// retriesLeft = 2 gives three attempts in total. Retries go straight to SendToBackend,
			// skipping the queue, and the request stays in runningRequests.
			if (string.IsNullOrEmpty (wwwText)) {
				string errorMessage = string.Empty;
				
				if(!string.IsNullOrEmpty(www.error)){
					errorMessage = www.error;
				}

				if (apiRequest.retriesLeft > 0) {
					ConsoleLog.LogWarningFormat ("HttpClient >> StartSend >> www.text is null >> ServicesUrl = '{0}', retries = {1}, Error = '{2}', text = '{3}'", apiRequest.ServicesURL, apiRequest.retriesLeft, errorMessage, wwwText);
					apiRequest.retriesLeft -= 1;
					this.AddRetryingRequest(apiRequest);
					SendToBackend (apiRequest);
				} else {
					ConsoleLog.LogErrorFormat ("HttpClient >> StartSend >> www.text is null >> ServicesUrl = '{0}', retries = {1}, Error = '{2}', text = '{3}'", apiRequest.ServicesURL, apiRequest.retriesLeft, errorMessage, wwwText);

					if (OnConnectionLose != null) {
						OnConnectionLose(this);
					}

					// Code 0 marks a lost connection for the requester.
					apiRequest.SetResponseInfo(0, "Connection Lost");
					FireCallback(APIRequestClass.BackendResult.Fail, www.error, apiRequest);
				}

				www.Dispose ();
			} else {
				// Client have got result from server
				int responseCode = GetResponseStatus (www);
				bool success = successResponse.Contains<int>(responseCode);

				string errorMessage = null;
				if (!success) {
					errorMessage = GetErrorMessage (www);
				}

				apiRequest.SetResponseInfo (responseCode, errorMessage);
				
				ConsoleLog.LogFormat("Response: {0}, API: {1}", responseCode.ToString(), apiRequest.ServicesURL);

				if (success)
					FireCallback (APIRequestClass.BackendResult.Success, www.text, apiRequest);
				else {

					// Background requests get a plain Fail for every non-200 code, so they never
					// reach the session-lost or fatal branches.
					if (acceptableFailResponse.Contains (responseCode) || apiRequest.isBackground) {
						ConsoleLog.LogWarningFormat ("Response: {0}, Message: {1}", responseCode.ToString(), errorMessage);

						FireCallback (APIRequestClass.BackendResult.Fail, www.text, apiRequest);
					} else if (responseCode == this.sessionLostCode) {
						this.FireSessionlost();
					} else {
						ConsoleLog.LogErrorFormat ("Response: {0}, Message: {1}", responseCode.ToString(), errorMessage);

						FireFatalError (apiRequest);
					}
				}

				www.Dispose ();
			}
		} else {
			ConsoleLog.LogErrorFormat ("HttpClient >> StartSend >> www = null >> ServicesUrl = '{0}', retries = {1}", apiRequest.ServicesURL, apiRequest.retriesLeft);
			
			apiRequest.SetResponseInfo(1, "Missing WWW Object");
			FireCallback (APIRequestClass.BackendResult.Fail, "www is null", apiRequest);
		}
	}

	/// <summary>
	/// The request is removed before its callback runs, so it is answered at most once; any later
	/// outcome for it is dropped.
	/// </summary>
	private void FireCallback(APIRequestClass.BackendResult backendResult, string backendResultData, APIRequestClass request){
		if( !runningRequests.Contains(request) ){
			return;
		}
		
		RemoveRunningRequest(request);
		request.FireCallback(backendResult, backendResultData);
	}

	private void FireSessionlost(){
		if (OnSessionLost != null) {
			OnSessionLost (this);
		}
	}

	/// <summary>
	/// Fatal errors are raised only when a listener exists and the request is still running.
	/// </summary>
	private void FireFatalError(APIRequestClass request){
		if (OnFatalError != null) {
			if( !runningRequests.Contains(request) )
				return;

			OnFatalError (this, request);
		}
	}

	/// <summary>
	/// Clears the token and every running request, so current SendAsync calls end silently;
	/// StandbyForNewRequest lifts the block but does not restore the token.
	/// </summary>
	public void BlockNewRequest(){
		this.blockNewRequest = true;
		SessionToken = null;
		ClearRunningRequests();
	}

	public void StandbyForNewRequest(){
		this.blockNewRequest = false;
	}

	private void AddRunningRequest(APIRequestClass request){
		if(!runningRequests.Contains(request)){
			runningRequests.Add(request);
		}
	}

	/// <summary>
	/// Each removal also leaves the retrying list, so OnRetryEnded fires whenever that list ends up
	/// empty, even if this request never retried.
	/// </summary>
	private void RemoveRunningRequest(APIRequestClass request){
		runningRequests.Remove(request);
		RemoveRetryingRequest(request);
	}

	private void ClearRunningRequests(){
		// Iterates backwards because each call shrinks the list.
		for (int i = runningRequests.Count - 1; i >= 0 ; i--) {
			RemoveRunningRequest (runningRequests[i]);
		}
	}

	/// <summary>
	/// OnRetryStarted fires whenever the count is 1 after adding, including when the same lone
	/// request retries again.
	/// </summary>
	private void AddRetryingRequest(APIRequestClass request){
		if(!retryingRequests.Contains(request)){
			retryingRequests.Add(request);
		}

		if (this.retryingRequests.Count == 1) {
			if (OnRetryStarted != null) {
				OnRetryStarted (this);
			}
		}
	}

	private void RemoveRetryingRequest(APIRequestClass request){
		this.retryingRequests.Remove(request);

		if (this.retryingRequests.Count == 0) {
			if (OnRetryEnded != null) {
				OnRetryEnded (this);
			}
		}
	}
	
	/// <summary>
	/// "HTTP/1.1 404 Not Found" splits on spaces to "404". With no STATUS header the result is -1;
	/// an unparsable code gives 0, because TryParse writes 0 on failure.
	/// </summary>
	private int GetResponseStatus(WWW www) {
		int responseCode = -1;
		if (www.responseHeaders.ContainsKey("STATUS")) {
			string statusString = www.responseHeaders["STATUS"];
			string[] statusSplit = statusString.Split(' ');
			string code = statusSplit[1];

			int.TryParse(code, out responseCode);
		}
		return responseCode;
	}

	/// <summary>
	/// Returns the "error" field of a JSON body, or null when the body is empty, is not valid JSON
	/// or has no such key.
	/// </summary>
	private string GetErrorMessage(WWW www) {
		string errorMessage = null;
		if (!string.IsNullOrEmpty(www.text)) {
			try {
				JsonData json = LitJson.JsonMapper.ToObject(www.text);
				if (json != null && json.Keys.Contains("error")) {
					errorMessage = json["error"].ToString();
				}
			} catch (Exception) {
				errorMessage = null;
			}
		}
		return errorMessage;
	}

	void OnApplicationQuit ()
	{
		DisconnectFromSocket ();
	}
}

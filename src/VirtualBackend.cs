using System.Collections;

/// <summary>
/// Answers Virtual requests in the client: each gets its own DoLogic() as a successful reply on
/// the next frame, as a server reply would arrive.
/// </summary>
public class VirtualBackend : Singleton<VirtualBackend>
{
	public void Send(APIRequestClass request)
	{
		StartCoroutine(Answer(request));
	}

	private IEnumerator Answer(APIRequestClass request)
	{
		yield return null;

		string response = request.DoLogic();
		ConsoleLog.LogFormat("VirtualBackend >> {0} >> {1}", request.GetType().Name, response);
		request.SetResponseInfo(200, null);
		request.FireCallback(APIRequestClass.BackendResult.Success, response);
	}
}

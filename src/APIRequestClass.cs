using System;
using System.Text;
using UnityEngine;

/// <summary>
/// One backend request: where it goes, how it is sent, its parameters and the callback that gets
/// its result. Subclasses fill basicParam from GetBasicParameter once their fields are set.
/// </summary>
public abstract class APIRequestClass
{
	public enum BackendResult
	{
		Success,
		Fail,
		Warning
	}

	/// <summary>
	/// Actual goes to the server, Virtual is answered in the client by DoLogic.
	/// </summary>
	public enum RequestType
	{
		Actual,
		Virtual,
		Hybrid
	}

	public enum RequestMethod
	{
		GET,
		POST
	}

	public enum ServerSpecification
	{
		Generic,
		CMS
	}

	public delegate void ServiceCallbackAction(BackendResult backendResult, string backendResultData, APIRequestClass request);

	public const int defaultRetries = 3;

	protected APIParameter[] basicParam;

	public bool isBackground;
	public int retriesLeft = defaultRetries;
	/// <summary>
	/// Seconds; when set it replaces the configured network timeout for this request.
	/// </summary>
	public float? timeoutDuration;

	private readonly string url;
	private readonly RequestType requestType;
	private readonly RequestMethod requestMethod;
	private readonly ServerSpecification serverSpecification;
	private readonly ServiceCallbackAction onServiceCallbacked;

	private int responseCode;
	private string errorMessage;

	protected APIRequestClass(string url, RequestType requestType, RequestMethod requestMethod, ServerSpecification serverSpecification, ServiceCallbackAction onServiceCallbacked)
	{
		this.url = url;
		this.requestType = requestType;
		this.requestMethod = requestMethod;
		this.serverSpecification = serverSpecification;
		this.onServiceCallbacked = onServiceCallbacked;
	}

	protected abstract APIParameter[] GetBasicParameter();

	/// <summary>
	/// The answer of a Virtual request.
	/// </summary>
	public abstract string DoLogic();

	public RequestType APIRequestType
	{
		get { return requestType; }
	}

	public RequestMethod APIRequestMethod
	{
		get { return requestMethod; }
	}

	public int ResponseCode
	{
		get { return responseCode; }
	}

	public string ErrorMessage
	{
		get { return errorMessage; }
	}

	private string ServerURL
	{
		get
		{
			if (serverSpecification == ServerSpecification.CMS)
			{
				return AppConfig.Instance.CMSSettings.servicesServer;
			}
			return AppConfig.Instance.NetworkSettings.servicesServer;
		}
	}

	/// <summary>
	/// Server address plus endpoint; a GET carries its parameters in the query string.
	/// </summary>
	public string ServicesURL
	{
		get
		{
			if (string.IsNullOrEmpty(url))
			{
				return null;
			}

			string servicesURL = ServerURL + url;
			if (requestMethod == RequestMethod.GET && basicParam != null && basicParam.Length > 0)
			{
				servicesURL += "?" + QueryString();
			}
			return servicesURL;
		}
	}

	/// <summary>
	/// The parameters as POST form fields.
	/// </summary>
	public WWWForm ServicesParams
	{
		get
		{
			WWWForm form = new WWWForm();
			if (basicParam != null)
			{
				foreach (APIParameter param in basicParam)
				{
					form.AddField(param.name, param.value ?? string.Empty);
				}
			}
			return form;
		}
	}

	private string QueryString()
	{
		StringBuilder query = new StringBuilder();
		foreach (APIParameter param in basicParam)
		{
			if (query.Length > 0)
			{
				query.Append('&');
			}
			query.Append(Uri.EscapeDataString(param.name));
			query.Append('=');
			query.Append(Uri.EscapeDataString(param.value ?? string.Empty));
		}
		return query.ToString();
	}

	public string BasicParamOutput()
	{
		if (basicParam == null || basicParam.Length == 0)
		{
			return string.Empty;
		}

		StringBuilder output = new StringBuilder();
		foreach (APIParameter param in basicParam)
		{
			output.AppendFormat("{0}={1}; ", param.name, param.value);
		}
		return output.ToString();
	}

	public void SetResponseInfo(int responseCode, string errorMessage)
	{
		this.responseCode = responseCode;
		this.errorMessage = errorMessage;
	}

	public void FireCallback(BackendResult backendResult, string backendResultData)
	{
		if (onServiceCallbacked != null)
		{
			onServiceCallbacked(backendResult, backendResultData, this);
		}
	}
}

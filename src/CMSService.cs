using UnityEngine;
using Ionic.Zlib;
using System;
using LitJson;
using System.Collections;


[Obsolete]
public class CMSService
{
    private string apiGetConfigName;

    public delegate void CMSFinished(bool success, string jsonString);

    public event CMSFinished CMSFinishedEvent;
    public delegate void checkClientUpdate();
    public event checkClientUpdate clientUpdateEvent;
    public delegate void getCMSVersionFinished();

    public event getCMSVersionFinished getCMSVersionFinishedEvent;

    public void GetCMSVersion()
    {
        AppConfig.Instance.SetCMSVersion(String.Empty);
        LondonGetCMSVersionFromClientVersion saveDeviceId = new LondonGetCMSVersionFromClientVersion(AppConfig.Instance.AppSettings.clientVersion, this.OnGetCMSVersionCallBacked);
        Singleton<NetworkManager>.Instance.Send(saveDeviceId, false);
    }
    private void OnGetCMSVersionCallBacked(APIRequestClass.BackendResult backendResult, string backendResultData, APIRequestClass request)
    {
        switch (backendResult)
        {
            case APIRequestClass.BackendResult.Success:
                try
                {
                    JsonData jd = JsonMapper.ToObject(backendResultData);
                    IDictionary iDict = jd as IDictionary;
                    if ((iDict.Contains("should_force_update")) && ((int)jd["should_force_update"] == 1))
                    {
                        if (clientUpdateEvent != null)
                        {
                            clientUpdateEvent();
                        }
                    }
                    else if (iDict.Contains("data_version"))
                    {
                        AppConfig.Instance.SetDataVersion(jd["data_version"].ToString());
                        if (getCMSVersionFinishedEvent != null)
                        {
                            getCMSVersionFinishedEvent();
                        }
                    }
                    else
                    {
                        ConsoleLog.Log("CMSService >> could NOT find data_version");
                    }
                }
                catch (Exception e)
                {
                    ConsoleLog.LogErrorFormat("Can not parse CMS Version. {0} : data {1}", new object[] { e.Message, backendResultData });
                }

                break;

            case APIRequestClass.BackendResult.Fail:
                if (request.ResponseCode == 400 && getCMSVersionFinishedEvent != null)
                {
                    getCMSVersionFinishedEvent();
                }
                ConsoleLog.Log("CMSService >> OnGetCMSVersionCallBacked >> Fail");
                break;
        }
    }

    private class Nested
    {
        internal static readonly CMSService instance = new CMSService();
    }

    public static CMSService Instance
    {
        get
        {
            return Nested.instance;
        }
    }

    public void Init(string setAPIGetVersionName, string setAPIGetConfigName)
    {
        this.apiGetConfigName = setAPIGetConfigName;
        this.GetAllConfig();
    }

    public void GetVersion(string setAPIGetVersionName)
    {
        string versionNumber = string.Empty;
#if UNITY_EDITOR
        versionNumber = "2";
#else
		versionNumber = AppConfig.Instance.AppSettings.clientVersion;
#endif

        CMSGetAPIVersion saveDeviceId = new CMSGetAPIVersion(setAPIGetVersionName, versionNumber, this.OnGetAPIVersionCallBacked);
        Singleton<NetworkManager>.Instance.Send(saveDeviceId, false);
    }

    private void OnGetAPIVersionCallBacked(APIRequestClass.BackendResult backendResult, string backendResultData, APIRequestClass request)
    {
        switch (backendResult)
        {
            case APIRequestClass.BackendResult.Success:
                try
                {
                    JsonData jsonDataResponse = JsonMapper.ToObject(backendResultData);
                    IDictionary iDict = jsonDataResponse as IDictionary;
                    if (iDict.Contains("api_version"))
                    {
                        AppConfig.Instance.SetCMSVersion(jsonDataResponse["api_version"].ToString());
                        this.GetAllConfig();
                    }
                    else
                    {
                        this.RaiseFailedEvent();
                    }
                }
                catch (Exception e)
                {
                    ConsoleLog.LogErrorFormat("Can not parse API Version. {0} : data {1}", new object[] { e.Message, backendResultData });
                    this.RaiseFailedEvent();
                }

                break;

            case APIRequestClass.BackendResult.Fail:
                this.RaiseFailedEvent();
                break;
        }
    }

    public void GetAllConfig()
    {
        CMSGetAllConfigs saveDeviceId = new CMSGetAllConfigs(this.OnGetAllConfigsCallbacked);
        Singleton<NetworkManager>.Instance.Send(saveDeviceId, false);
    }

    public void OnGetAllConfigsCallbacked(APIRequestClass.BackendResult backendResult, string backendResultData, APIRequestClass request)
    {
        switch (backendResult)
        {
            case APIRequestClass.BackendResult.Success:
                try
                {
                    JsonData jsonDataResponse = JsonMapper.ToObject(backendResultData);
                    backendResultData = jsonDataResponse["data"].ToString();
                    backendResultData = this.Decompressed(backendResultData);
                }
                catch (Exception e)
                {
                    ConsoleLog.LogErrorFormat("Can not parse CMS configs. {0} : data {1}", new object[] { e.Message, backendResultData });
                    this.RaiseFailedEvent();
                    break;
                }
				
                if (this.CMSFinishedEvent != null)
                {
                    this.CMSFinishedEvent(true, backendResultData);
                }

                break;

            case APIRequestClass.BackendResult.Fail:
                this.RaiseFailedEvent();
                break;
        }
    }

    private void RaiseFailedEvent()
    {
        if (this.CMSFinishedEvent != null)
        {
            this.CMSFinishedEvent(false, string.Empty);
        }
    }

    public string Decompressed(string zipString)
    {
        byte[] Decompressed = Convert.FromBase64String(zipString);
        return ZlibStream.UncompressString(Decompressed);
    }
}

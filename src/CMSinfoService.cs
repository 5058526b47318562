/*
 * Loads the game configuration from the backend and hands it to many services. StartLoading sends
 * a CMSGetAllConfigs request. Its callback records any error, or else runs
 * ProcessGetAllConfigsResult through StartCoroutineAsync. That coroutine parses the wrapped
 * payload, decompresses its data field, parses a CMSinfoVO, runs the background init actions and
 * sets loadingDone. The Init overloads instead take JSON or an already parsed object, run both
 * action lists in order and raise the ready event. The coroutine path runs only the background
 * list and raises no event. Callers poll IsLoadingDone and GetLoadingError.
 */
using LitJson;
using CielaSpike;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

public class CMSinfoService : CSharpSingleton<CMSinfoService>, ILoadingOperation {

	public delegate void OnCMSinfoReadyHandler();
	public event OnCMSinfoReadyHandler OnCMSinfoReadyEvent;

	public CMSinfoVO cmsInfo;
	private Exception loadingError;

	private bool loadingDone;

	private void RaiseCMSinfoReadyEvent() {
		if (OnCMSinfoReadyEvent != null) {
			OnCMSinfoReadyEvent ();
		}
	}

	#region ILoadingOperation
	public bool IsLoadingDone()
	{
		return loadingDone;
	}

	public void ResetLoading()
	{
		loadingDone = false;
	}

	public Exception GetLoadingError()
	{
		return loadingError;
	}
	#endregion

	public void StartLoading()
	{
		// A finished load without an error is kept. After a failure, or after ResetLoading, the
		// request is sent again.
		if (IsLoadingDone () && GetLoadingError() == null) { 
			return;
		}
		loadingDone = false;
		loadingError = null;
		CMSGetAllConfigs request = new CMSGetAllConfigs(OnGetAllConfigsCallbacked);
		NetworkManager.Instance.Send(request);
	}

	public void Init(string jsonData)
	{
		cmsInfo = JsonMapper.ToObject<CMSinfoVO> (jsonData);
		Init (cmsInfo);
	}

	public void Init(CMSinfoVO cmsInfo){
		this.cmsInfo = cmsInfo;

		// Both lists run here on the caller's thread, with the background list first.
		List<Action> actions = GetBackgroundInitActions ();
		foreach(Action action in actions){
			action ();
		}

		actions = GetMainThreadInitActions ();
		foreach(Action action in actions){
			action ();
		}

		// A null config still runs every action but raises no ready event.
		if (cmsInfo!=null) {
			RaiseCMSinfoReadyEvent ();
		}
	}

	public List<Action> GetBackgroundInitActions() 
	{
		return new List<Action>{
			BaseGameConfig.ProcessConfigs,
			CSharpSingleton<GameWordService>.Instance.ProcessWord,
			ApiHandleService<LevelService>.Instance.InitLevelsData,
			Singleton<SpecialEventService>.Instance.Init,
			CSharpSingleton<ConversationService>.Instance.Init,
			ApiHandleService<ExchangeCurrencyService>.Instance.ProcessExchangeRate,
			ApiHandleService<TutorialService>.Instance.ProcessTutorial,
			ApiHandleService<AchievementService>.Instance.ProcessAchievements,
			ApiHandleService<TopupMilestoneService>.Instance.Init,
			ApiHandleService<PromotionPackService>.Instance.Init,
			SortUserLevel,
			SetupChatConfigs,
		};
	}

	public List<Action> GetMainThreadInitActions() 
	{
		return new List<Action>{
            ApiHandleService<PromotionPackService>.Instance.StartDownloadImages
		};
	}

	private void SortUserLevel() {
		if(cmsInfo == null) {
			return;
		}
		// Sorts user_level in place, in ascending order of each entry's user_level value.
		cmsInfo.user_level.Sort(delegate(UserLevelVO s1, UserLevelVO s2) {
			return s1.user_level.CompareTo(s2.user_level);
		});
	}

	private void SetupChatConfigs()
	{
		ChatManager.Instance.messageFormat = GameConfig.Instance.ChatMessageFormat;
		ChatManager.Instance.defaultChatRoom = GameConfig.Instance.ChatDefaultRoom;
	}

	private void OnGetAllConfigsCallbacked(APIRequestClass.BackendResult backendResult, string backendResultData, APIRequestClass request) 
	{
		// A request error message takes precedence. Any non-Success result without one gets a
		// generic error.
		if (!string.IsNullOrEmpty (request.ErrorMessage)) {
			loadingError = new Exception (request.ErrorMessage);
		} else if (backendResult != APIRequestClass.BackendResult.Success) {
			loadingError = new Exception ("OnGetAllConfigsCallbacked:Unknown Error");
		} else {
			loadingError = null;
		}

		if (loadingError != null) {
			loadingDone = true;
			return;
		}

		NetworkManager.Instance.StartCoroutineAsync(ProcessGetAllConfigsResult (backendResultData));
	}

	private class GetAllConfigsResultClass {
		public string data;
	}

	private IEnumerator ProcessGetAllConfigsResult(string backendResultData)
	{
		yield return null;

		try
		{
			GetAllConfigsResultClass resultData = JsonMapper.ToObject<GetAllConfigsResultClass>(backendResultData);
			// The response's data field holds a compressed string, which is decompressed into the
			// full config JSON before parsing.
			string allConfigStrData = resultData.data.Decompressed();
			CMSinfoVO cmsInfoData = JsonMapper.ToObject<CMSinfoVO>(allConfigStrData);
			cmsInfo = cmsInfoData;
			List<Action> actions= GetBackgroundInitActions();
			foreach (Action action in actions)
			{
				action();
			}
		}
		catch (Exception ex)
		{
			loadingError = ex;
		}
		// Set even when parsing or an action throws, so pollers stop waiting and can read the
		// stored exception.
		loadingDone = true;
	}
}

/*
 * Runs the Facebook login flow and resets the user. DoFacebookLogin starts the helper's login, and
 * OnFacebookLoginFinish stores the returned Facebook id as the current and initial id, then
 * compares it with the id saved on the user. The result is one of three: nothing more when the
 * saved id is empty, a reset and return to the pre-game loader on a mismatch, or a backend data
 * load on a match. OnLoginCompleted is then raised with a success flag, a localized message and
 * any caught exception. ClearUserAndKick clears the user data, optionally logs out of Facebook,
 * and switches scenes.
 */
using UnityEngine;
using System;

public class FacebookManager : Singleton<FacebookManager>
{
	public delegate void OnLoginCompletedHandler(FacebookManager sender, bool success, string resultMessage, Exception ex);

	public OnLoginCompletedHandler OnLoginCompleted;

	public void ClearUserAndKick(bool forceLogoutFacebook) {
		ConsoleLog.LogFormat ("ClearUserAndKick facebookid = '{0}'", ApiHandleService<FacebookService>.Instance.currentFbIdFromFacebook);
		ClearUserAndFacebookData(forceLogoutFacebook);
		KickToPreGameLoader ();
	}

	public void ClearUserAndFacebookData(bool forceLogoutFacebook) {
		if(forceLogoutFacebook)ApiHandleService<FacebookService>.Instance.FacebookLogout();
		UserService.Instance.ClearUserData();

		// Only a non-empty current id overwrites the stored initial id, so clearing the user keeps
		// the last known Facebook id for the next login.
		if(ApiHandleService<FacebookService>.Instance.currentFbIdFromFacebook.Length > 0)
			ClientSetting.Instance.InitialFacebookID = ApiHandleService<FacebookService>.Instance.currentFbIdFromFacebook;
	}

	public void KickToPreGameLoader() {
		SceneManager.Instance.SwitchScene(AppConfig.Scenes.ScenePreGameLoader, false);
	}



	public void DoFacebookLogin()
	{
		FacebookHelper.Instance.InitialAndGetUserDataProcess(OnFacebookLoginFinish);
	}

	private void OnFacebookLoginFinish(bool resultCallback)
	{
		bool success = false;
		string resultMessage = null;
		Exception err = null;
		
		try 
		{
			if (resultCallback)
			{
				ConsoleLog.LogFormat("FacebookManager >> OnFacebookLoginFinish >> Call  SaveFacebookIdToBackEnd, facebookid = '{0}', uuid : '{1}'",FacebookHelper.Instance.GetFacebookUserData().fbId, ApiHandleService<PlayerService>.Instance.player.user.uuid);
				ApiHandleService<FacebookService>.Instance.currentFbIdFromFacebook = FacebookHelper.Instance.GetFacebookUserData().fbId;

				ClientSetting.Instance.InitialFacebookID = ApiHandleService<FacebookService>.Instance.currentFbIdFromFacebook;
				// With no saved id only a log line is written; success stays false and the message
				// stays null.
				if (string.IsNullOrEmpty(UserService.fbid)) {
						ConsoleLog.Log ("FacebookManager >> call SaveFacebookIdToBackEnd , UserService.fbid is empty");
				} else if (UserService.fbid != (FacebookHelper.Instance.GetFacebookUserData().fbId)) {
					ConsoleLog.LogFormat("FacebookManager >> UserService.fbid is empty");
					Singleton<FacebookManager>.Instance.ClearUserAndKick (false);
				} else {
					ApiHandleService<FacebookService>.Instance.LoadFacebookBackendData(
						() => {
							ConsoleLog.LogFormat("FacebookManager >> Backend Success >> UserService.fbid = {0}", UserService.fbid);
							success = true;
						}, 
						() => {
						success = false;
						resultMessage = Util.GetWord("facebook_load_backend_fail", "Cannot load facebook data");
						ConsoleLog.LogErrorFormat("FacebookManager >> Backend Fail >> UserService.fbid = {0}", UserService.fbid);
						});
				}
			}
			else
			{
				success = false;
				resultMessage = Util.GetWord("facebook_login_fail", "Cannot Login");
				ConsoleLog.LogError("FacebookManager >> Login Fail");
			}
		}
		catch (Exception ex)
		{
			success = false;
			resultMessage = Util.GetWord("facebook_unknown_error", "Something Wrong");
			err = ex;
			ConsoleLog.LogErrorFormat("FacebookManager >> Error >> Err :{0}\n StackTrace :{1}", ex.Message, ex.StackTrace);
		}
		
		if (OnLoginCompleted != null)
			OnLoginCompleted(this, success, resultMessage, err);
	}

	/// <summary>
	/// Confirmation modal with a localized title; yes and no run the given callbacks.
	/// </summary>
	public void OpenWarningDialog(string content, Action yesCallback, Action noCallback) {
		LondonRibbonDialog.OpenConfirmationModal(content, yesCallback, noCallback, Util.GetWord("fd_warning_title", "Are you sure?"));

	}
}

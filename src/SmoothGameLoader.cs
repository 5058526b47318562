/*
 * Runs the startup sequence as one chain of coroutines. After a start delay it asks the backend
 * whether a forced update is needed, then downloads asset bundles unless a local-asset scene is
 * available. It then runs the weighted linear jobs one at a time, initializes the store, and runs
 * the remaining jobs in parallel up to maxSimultaneousJobs, with the progress bar advancing by
 * each finished job's weight. Every job reports failure through the single shared error field, and
 * the loops stop starting new jobs once it is set. MainRoutine then shows the update dialog or an
 * error dialog that restarts the scene; on success the loader unpacks bundles and switches to the
 * tutorial level or the world map.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using CielaSpike;
using LitJson;
using Soomla.Store;

public class SmoothGameLoader : MonoBehaviour
{
    [Header("Reference")]
    public Transform lateInstantiateContainer;

    public FastProgressBar progressBar;

    public GameObject debugText;

    public GameObject stagingText;

    public RemoteAssetBundleLoader bundleLoading;

    public GameObject fadeController;

    public GameObject progressBarContainer;

    public Text loadingCaption;

    [Header("Setting")]
    public float startDelay = 1;

    /// <summary>
    /// Time budget in seconds for one burst of actions in MainThreadJobs; once the actions since
    /// the last pause have taken at least this long, the coroutine pauses before running more.
    /// </summary>
    public float maxOperationsTime = 0.015f;

    /// <summary>
    /// Pause in seconds between jobs and between the steps of InitFacebook; MainThreadJobs also
    /// adds it to the length of its pauses.
    /// </summary>
    public float timeBeforeNextOperation = 0.5f;

    /// <summary>
    /// Cap on how many simultaneousJobs may be running at once; JobsRoutine waits for a slot before
    /// starting the next one.
    /// </summary>
    public int maxSimultaneousJobs = 2;

    /// <summary>
    /// Maps each job factory to its progress weight; JobsRoutine runs these one after another in
    /// enumeration order. A method group used twice would be an equal delegate key, so Add would
    /// throw on the duplicate.
    /// </summary>
    private Dictionary<Func<IEnumerator>, float> linearJobs = new Dictionary<Func<IEnumerator>, float>();

    /// <summary>
    /// Jobs started in parallel after the linear jobs and the store setup; each weight is added to
    /// the progress when that job's coroutine finishes.
    /// </summary>
    private Dictionary<Func<IEnumerator>, float> simultaneousJobs = new Dictionary<Func<IEnumerator>, float>();
    
    /// <summary>
    /// Failure shared by every job; a non-null value stops later jobs from starting and makes
    /// MainRoutine show its message. Some jobs reset it to null themselves.
    /// </summary>
    private Exception error;
    
    /// <summary>
    /// Set from the version check response; when true, loading stops before any download and
    /// MainRoutine shows the update dialog.
    /// </summary>
    private bool needUpdate;
    
    /// <summary>
    /// When the local-asset scene is available, both the bundle download in JobsRoutine and the
    /// unpacking before the scene switch are skipped.
    /// </summary>
    private bool HasLocalAssetBundleLoader
    {
        get { return SceneManager.Instance.IsSceneAvailable (AppConfig.Scenes.SceneLocalAsset); }
    }
    
    private void Start ()
    {
        // The value is discarded; the instance is only read so that it is accessed before any job
        // runs.
        var _ = TransitionController.Instance;
        
        // Must come before MainRoutine, because JobsRoutine sums the weights of these dictionaries
        // once to scale the progress bar.
        SetupJobs ();
        StartCoroutine (MainRoutine ());
    }
    
    private void SetupJobs ()
    {
        linearJobs.Clear ();
        // Linear weights total 37 (1+20+10+3+3); for example, after the first two jobs the bar
        // shows 21/72, about 0.29, since the total also includes the 35 of the simultaneous jobs.
        linearJobs.Add (SingletonInstantiateJobs, 1);
        linearJobs.Add (CMSInfoServiceJob, 20);
        linearJobs.Add (() => OperationRoutine (ApiHandleService<PlayerService>.Instance), 10);
        linearJobs.Add (VerifyAutoLogin, 3);
        linearJobs.Add (TimeDependentJobs, 3);

        // Ten jobs of weight 3 plus InitFacebook at 5 give 35, so the full total is 72.
        simultaneousJobs.Clear ();
        simultaneousJobs.Add (SetUserName, 3);
        simultaneousJobs.Add (GetTutorialProgress, 3);
        simultaneousJobs.Add (GetUserLevelProgress, 3);
        simultaneousJobs.Add (SetLeader, 3);
        simultaneousJobs.Add (() => OperationRoutine (DailyRewardService.Instance), 3);
        simultaneousJobs.Add (() => OperationRoutine (ApiHandleService<PromoService>.Instance), 3);
        simultaneousJobs.Add (InitFacebook, 5);
        simultaneousJobs.Add (GetMyClanInfo, 3);
        simultaneousJobs.Add (GetClaimedAchievements, 3);
        simultaneousJobs.Add (GetNoneExpiredPackage, 3);
        simultaneousJobs.Add (GetMileStone, 3);
    }
    
    private IEnumerator MainRoutine ()
    {
        yield return StartCoroutine (JobsRoutine ());

        // The update check wins over an error, so a failed version request whose data still asks
        // for an update shows only the update dialog.
        if (needUpdate)
        {
            SimpleMessageDialog.DisplayUpdateClientDialog();
        }
        else if (error != null && !NetworkUIManager.Instance.DialogOpening)
        {
            // The dialog's callback restarts through NetworkUIManager, which reruns the whole
            // sequence from the start; a lost connection or server error that NetworkUIManager
            // already shows is not shown twice.
            SimpleMessageDialog.ShowDialog(string.Empty, error.Message, RestartScene);
        }

    }
    
    private IEnumerator JobsRoutine ()
    {
        if (!AppConfig.IsProduction)
        {
            debugText.SetActive (true);
        }
        
        yield return new WaitForSeconds (startDelay);
        
        // The version check runs before any download, so a client that must update downloads
        // nothing.
        NetworkManager.Instance.StandbyForNewRequest ();
        yield return StartCoroutine (CheckLatestVersion ());
        if (needUpdate)
        {
            yield break;
        }
        
        progressBarContainer.SetActive (true);
        // A failure to set the caption is only logged, so loading continues without it.
        try
        {
            loadingCaption.text = Util.GetWord ("download_addition_content", "Downloading Additional Content");
            loadingCaption.gameObject.SetActive (true);
        }
        catch (Exception e)
        {
            ConsoleLog.LogWarning (e.Message);
        }
        
        if (!HasLocalAssetBundleLoader)
        {

            StopWatch.Start();

            // Yielding the started coroutine waits for the whole download; OperationRoutine stores
            // any download failure in error.
            yield return (StartCoroutine (OperationRoutine (bundleLoading)));

            StopWatch.Stop("AssetBundleRoutine");
        }

        if (error != null)
        {
            yield break;
        }
        
        try
        {
            loadingCaption.gameObject.SetActive (false);
        }
        catch (Exception e)
        {
            ConsoleLog.LogWarning (e.Message);
        }
        
        // The totals are computed once, before any job runs, so changing the dictionaries later
        // would not rescale the bar.
        var totalLinearJobWeight = linearJobs.Sum (pair => pair.Value);
        var totalSimultaneousWeight = simultaneousJobs.Sum (pair => pair.Value);
        var totalJobWeight = totalLinearJobWeight + totalSimultaneousWeight;
        
        var doneJobWeight = 0F;

        AnalyticsEventReporter.Instance.LoadingStart();

        foreach (var pair in linearJobs)
        {
            var job = pair.Key;
            var weight = pair.Value;
            
            // Each job is awaited completely, and its weight is counted even if it failed, before
            // the error check stops the loop.
            yield return (StartCoroutine (job ()));
            
            doneJobWeight += weight;
            progressBar.SetProgress (doneJobWeight / totalJobWeight);
            
            if (error != null)
            {
                yield break;
            }
            
            yield return new WaitForSeconds (timeBeforeNextOperation);
        }

        // The store is set up after all linear jobs and before any parallel job starts.
        yield return StartCoroutine(InitIAP());

        // Shared by the completion callbacks below; every start adds one and every finish
        // subtracts one, so it equals the number of jobs still running.
        var currentSimultaneousJobs = 0;
        foreach (var pair in simultaneousJobs)
        {
            if (error != null)
            {
                yield break;
            }
            
            var job = pair.Key;
            var weight = pair.Value;
            ++currentSimultaneousJobs;
            
            // weight is declared inside the loop body, so each callback adds its own job's weight.
            // For example, InitFacebook finishing adds 5/72 to the bar.
            StartCoroutineWithCallback (job, () => 
            {
                --currentSimultaneousJobs;
                doneJobWeight += weight;
                progressBar.SetProgress (doneJobWeight / totalJobWeight);
            });

            // With a cap of 2, the second job starts half a second after the first, and the third
            // waits here until one of them finishes.
            yield return new WaitForSeconds (timeBeforeNextOperation);
            while (currentSimultaneousJobs >= maxSimultaneousJobs)
            {
                yield return null;
            }
        }
        
        // All started jobs must finish before the final error check, because a late failure can
        // still set error.
        while (currentSimultaneousJobs > 0)
        {
            yield return null;
        }

        // Checked again because a parallel job may have failed after the last start-time check.
        if (error != null)
        {
            yield break;
        }

        AnalyticsEventReporter.Instance.LoadingFinish();
        
        TimeManager.Instance.CallProlongSessionAPI ();

        ConsoleLog.Log ("GameLoaderDone");
        yield return StartCoroutine (UnpackAssetBundleAndGoToNextScene ());
    }

    /// <summary>
    /// Waits until the Soomla store reports it is initialized, then marks IAPService ready and
    /// installs the purchase callback; if the store is already initialized, it returns right away.
    /// </summary>
    private IEnumerator InitIAP()
    {
        yield return null;

        var done = false;

        if (!SoomlaStore.Initialized)
        {
            StoreEvents.OnSoomlaStoreInitialized += () => {
                // Unity's overloaded == reports a destroyed component as null, so the handler does
                // nothing once this loader is gone.
                if (this == null)
                {
                    return;
                }
                done = true;
                IAPService.Instance.isReady = true;
                IAPService.Instance.SetCallbackAction(new IAPService.PurchaseFinishedEvent((success) => 
                {
                    // A failed purchase shows its error in red only when IAPService holds a
                    // non-empty message.
                    if (!success && IAPService.Instance.CurrentErrorMessage != string.Empty)
                    {
                        InGameNotificationManager.Instance.ShowMessage(IAPService.Instance.CurrentErrorMessage, InGameNotificationManager.MessageColor.Red);
                    }
                }));
            };
            // The handler is subscribed before Init, so it is already in place whenever the
            // initialized event is raised.
            IAPService.Instance.Init();
        }
        else
        {
            done = true;
        }

        while (!done)
        {
            yield return null;
        }
    }

    /// <summary>
    /// Sends the version request and waits for its callback. Transport or backend failures set
    /// error, and success clears it. Only a successful answer is parsed; should_force_update
    /// of 1 sets needUpdate, 0 clears it, and a parse exception replaces error.
    /// </summary>
    private IEnumerator CheckLatestVersion()
    {
        yield return null;
        var done = false;

        var api = new APICheckLatestVersion(((result, resultData, request) =>
        {
            if (!string.IsNullOrEmpty(request.ErrorMessage))
            {
                error = new Exception(request.ErrorMessage);
            }
            else if (result != APIRequestClass.BackendResult.Success)
            {
                error = new Exception("OnGetAllConfigsCallbacked:Unknown Error");
            }
            else
            {
                error = null;
            }

            if (error == null) try
            {
                var resultObj = JsonMapper.ToObject<APICheckLatestVersion.ResultClass>(resultData);
                needUpdate = resultObj.should_force_update > 0;
            }
            catch (Exception e)
            {
                error = e;
            }
            done = true;
        }));

        NetworkManager.Instance.Send(api, false);

        while (!done)
        {
            yield return null;
        }

    }

    /// <summary>
    /// Runs a list of small setup actions, mostly reads of singleton instances whose values are
    /// discarded, through MainThreadJobs, so a slow burst of them is spread over several frames.
    /// </summary>
    private IEnumerator SingletonInstantiateJobs ()
    {
        var jobs = new List <Action> ();
        jobs.Add (NetworkManager.Instance.StandbyForNewRequest);
        jobs.Add (GoogleAchievementsReporter.Instance.Init);
        jobs.Add (() => SoundManager.Instance.PlaySceneBg(null));
        jobs.Add (() => {var _ = CMSinfoService.Instance;});
        jobs.Add (() => {var _ = SpecialEventService.Instance;});
        jobs.Add (() => Util.GetDataPath (string.Empty));
        jobs.Add(() => { var _ = IAPService.Instance; });
        jobs.Add(() => { var _ = ChatManager.Instance; });
        jobs.Add(() => { var _ = LondonLocalNotificationManager.Instance; });
        jobs.Add(() => { var _ = GachaEventService.Instance; });

        StopWatch.Start();

        yield return (StartMainThreadJobs (jobs));

        StopWatch.Stop("SingletonInstantiateJobs");

    }
    
    /// <summary>
    /// Waits for the CMS load operation to finish and then runs the main-thread actions the service
    /// returns, in that order, because the actions are requested only after loading.
    /// </summary>
    private IEnumerator CMSInfoServiceJob ()
    {
        StopWatch.Start();

        yield return (StartOperationRoutine (CMSinfoService.Instance));
        var initJobs = CMSinfoService.Instance.GetMainThreadInitActions ();
        yield return (StartMainThreadJobs (initJobs));

        StopWatch.Stop("CMSInfoServiceJob");
    }

    private IEnumerator TimeDependentJobs ()
    {
        StopWatch.Start();

        // StartCoroutineAsync from Thread Ninja runs each coroutine off the main thread, and
        // yielding on it waits for completion, so the three run one after another.
        yield return this.StartCoroutineAsync(LondonLocalNotificationManager.Instance.Init());
        yield return this.StartCoroutineAsync(GachaEventService.Instance.ProcessGachaEvents());
        yield return this.StartCoroutineAsync(SpecialEventService.Instance.ProcessSpecialEvents());
        BaseOfferService.Instance.ProcessBaseOffer();

        StopWatch.Stop("TimeDependentJobs");
    }
    
    /// <summary>
    /// If login was automatic but the backend treats the player as new, the stored Facebook ID and
    /// UUID are cleared and loading fails with a message asking the player to log in with Facebook
    /// again.
    /// </summary>
    private IEnumerator VerifyAutoLogin ()
    {
        yield return null;

        var isAutoLogin = FacebookHelper.Instance.isAutoLogin;
        if (isAutoLogin && UserService.NewUser)
        {
            //#1 clear away old FB information        
            ClientSetting.Instance.InitialFacebookID = string.Empty;
            yield return null;
            ClientSetting.Instance.InitialUUID = -1;
            
            var errMsg = Util.GetWord ("fblogin_relogin", "Cannot retrieve data from server. Please login with Facebook again.");
            error = new Exception (errMsg);
        }
    }
    
    /// <summary>
    /// Sends the user name only when one was entered; a failure is only logged, so loading
    /// continues.
    /// </summary>
    private IEnumerator SetUserName ()
    {
        yield return null;
        if (string.IsNullOrEmpty (AssetDownloadSceneManager.Instance.userName))
        {
            yield break;
        }
        
        var done = false;
        ApiHandleService<PlayerSettingService>.Instance.ChangeUserName(AssetDownloadSceneManager.Instance.userName, new Action [] {
                                                                       new Action (() => done = true),
                                                                       new Action (() => 
        {
            ConsoleLog.LogError ("Can not update user name");
            done = true;
        })});

        while (!done)
        {
            yield return null;
        }
    }
    
    /// <summary>
    /// Fetches the finished lessons; failure is fatal because ShouldStartTutorial reads them to
    /// pick the next scene.
    /// </summary>
    private IEnumerator GetTutorialProgress ()
    {
        yield return null;
        
        var done = false;
        ApiHandleService<TutorialService>.Instance.GetFinishedLessons (new Action [] {
            new Action (() => done = true),
            new Action (() =>
            {
                error = new Exception ("CannotGetFinishedLessons");
                done = true;
            })});
        while (!done)
        {
            yield return null;
        }
    }
    
    /// <summary>
    /// Fetches level progress; unlike most parallel jobs, a failure here sets error and stops
    /// loading.
    /// </summary>
    private IEnumerator GetUserLevelProgress ()
    {
        yield return null;
        
        var done = false;
        ApiHandleService<LevelService>.Instance.RunApi ("LoadLevelProgress", new Action [] {
            new Action (() => done = true),
            new Action (() =>
            {
                error = new Exception ("CannotLoadLevelProgress");
                done = true;
            })});
        while (!done)
        {
            yield return null;
        }
    }
    
    /// <summary>
    /// Runs only when a user name was entered, like SetUserName; a failure is only logged.
    /// </summary>
    private IEnumerator SetLeader ()
    {
        yield return null;
        if (string.IsNullOrEmpty (AssetDownloadSceneManager.Instance.userName))
        {
            yield break;
        }
        
        var done = false;
        PlayerHelperService.SetLeader (new Action [] {
            new Action (() => done = true), 
            new Action (() => 
            {
                ConsoleLog.LogError ("Can not set leader");
                done = true;
            })});

        while (!done)
        {
            yield return null;
        }
    }
    
    /// <summary>
    /// Runs the Facebook steps in sequence, each waiting on its callback and then a short pause: ID
    /// sync, backend data, SDK init, user data and friends' levels. A failing step ends the job
    /// without touching the shared error, so Facebook problems never fail loading.
    /// </summary>
    private IEnumerator InitFacebook ()
    {
        yield return null;
        
        // Failures are kept here, not in the shared error, so another job's error is never cleared.
        Exception fbError = null;
        var done = false;
        // If the backend has no ID but the client stored one, the stored ID is saved to the
        // backend; if the backend has one, it is copied into the client setting.
        if (string.IsNullOrEmpty (BaseUserService.fbid))
        {
            if (!string.IsNullOrEmpty (ClientSetting.Instance.InitialFacebookID))
            {
                ApiHandleService<FacebookService>.Instance.SaveFacebookIDToBackend (ClientSetting.Instance.InitialFacebookID,
                                                                                    () => done = true,
                                                                                    () =>
                {
                    ConsoleLog.LogError ("SaveFacebookIDToBackend[Fail]");
                    fbError = new Exception ("SaveFacebookIDToBackend[Fail]");
                    done = true;
                });
            }
            else
            {
                done = true;
            }
        }
        else
        {
            ClientSetting.Instance.InitialFacebookID = BaseUserService.fbid;
            done = true;
        }
        
        while (!done)
        {
            yield return null;
        }
        
        if (fbError != null)
        {
            yield break;
        }
        
        // done is reset before each step, because the previous step left it true.
        done = false;
        yield return new WaitForSeconds (timeBeforeNextOperation);
        ApiHandleService<FacebookService>.Instance.LoadFacebookBackendData (new Action [] {
            new Action (() =>
            {
                done = true;
            }), 
            new Action (() =>
            {   
                ConsoleLog.LogError ("LoadFacebookBackendData[Fail]");
                InGameNotificationManager.Instance.ShowMessage ("LoadFacebookBackendData[Fail]", InGameNotificationManager.MessageColor.Yellow);
                fbError = new Exception ("LoadFacebookBackendData[Fail]");
                done = true;
            })});
        
        while (! done)
        {
            yield return null;
        }
        
        if (fbError != null)
        {
            yield break;
        }
        
        done = false;
        yield return new WaitForSeconds (timeBeforeNextOperation);
        // The SDK is initialized only once; if it is already initialized, this step finishes at
        // once.
        if (!FacebookHelper.Instance.IsInitialized())
        {
            FacebookHelper.Instance.Initial (resultCallback =>
            {
                if (!resultCallback)
                {
                    ConsoleLog.LogError ("SceneBoost >> OnFacebookInitialCallback >> resultCallback = false");
                    InGameNotificationManager.Instance.ShowMessage ("Error while initializing facebook user!", InGameNotificationManager.MessageColor.Yellow);
                    fbError = new Exception ("FacebookHelperInitialize[Fail]");
                }
                
                done = true;
            });
        }
        else
        {
            done = true;
        }
        
        while (!done)
        {
            yield return null;
        }
        
        if (fbError != null)
        {
            yield break;
        }
        
        done = false;
        yield return new WaitForSeconds (timeBeforeNextOperation);
        // User data is requested only for a logged-in player; otherwise this step is skipped.
        if (FacebookHelper.Instance.IsLoggedIn())
        {
            FacebookHelper.Instance.GetUserData (5000, true, false, false, false, false, resultCallback =>
            {
                if (!resultCallback)
                {
                    ConsoleLog.LogError ("Error while getting facebook user!" + ApiHandleService<LevelService>.Instance.currentErrorMessage);
                    InGameNotificationManager.Instance.ShowMessage ("Error while getting facebook user!", InGameNotificationManager.MessageColor.Yellow);
                    fbError = new Exception ("OnFacebookGetUserCallback[fail]");
                }
                
                done = true;
            });
        }
        else
        {
            done = true;
        }
        
        while (!done)
        {
            yield return null;
        }
        
        if (fbError != null)
        {
            yield break;
        }

        done = false;
        yield return new WaitForSeconds (timeBeforeNextOperation);
        var friendList = FacebookHelper.Instance.GetFacebookPlayerFriendData ();
        // With no Facebook friends there is nothing to place on levels, so the call is skipped.
        if (friendList.Count > 0)
        {
            ApiHandleService<LevelService>.Instance.RunApi ("LoadFriendsLevel", new Action [] {
                new Action (() =>
                {
                    done = true;
                }), 
                new Action (() =>
                {
                  
                    ConsoleLog.LogError ("Error when loading friends on levels : " + ApiHandleService<LevelService>.Instance.currentErrorMessage);
                    InGameNotificationManager.Instance.ShowMessage ("Error when loading friends on levels", InGameNotificationManager.MessageColor.Yellow);
                    done = true;
                })});
        }
        else
        {
            done = true;
        }
        
        while (!done)
        {
            yield return null;
        }

        // A failure of the friends step is only logged, like the steps before.
    }


    /// <summary>
    /// Loads clan info only for a player whose ClanID is set; success also resets the clan chat
    /// receiver, and a failure is only shown as a yellow notice.
    /// </summary>
    private IEnumerator GetMyClanInfo ()
    {
        yield return null;
        
        var done = false;
        if (!string.IsNullOrEmpty (BaseUserService.ClanID))
        {
            ApiHandleService<ClanService>.Instance.GetMyClanInfo (BaseUserService.ClanID, new Action [] {
                new Action (() => 
                {
                    ClanChatReceiverManager.Reset();
                    done = true;
                }),
                new Action (() =>
                {
                    ConsoleLog.LogError ("Error when loading clan info : " + ApiHandleService<LevelService>.Instance.currentErrorMessage);
                    InGameNotificationManager.Instance.ShowMessage ("Error when loading clan info", InGameNotificationManager.MessageColor.Yellow);
                    done = true;
                })
            });
        }
        else
        {
            done = true;
        }
        
        while (!done)
        {
            yield return null;
        }
    }
    
    /// <summary>
    /// Loads claimed achievements; a failure shows a yellow notice but does not stop loading.
    /// </summary>
    private IEnumerator GetClaimedAchievements ()
    {
        yield return null;
        
        var done = false;
        ApiHandleService<AchievementService>.Instance.GetClaimedAchievements (new Action [] {
            new Action (() => done = true),
            new Action (() =>
            {
                ConsoleLog.LogError ("Error when loading claimed achievements : " + ApiHandleService<LevelService>.Instance.currentErrorMessage);
                InGameNotificationManager.Instance.ShowMessage ("Error when loading claimed achievements", InGameNotificationManager.MessageColor.Yellow);
                done = true;
            })
        });
        
        while (!done)
        {
            yield return null;
        }
    }
    
   
	/// <summary>
	/// The service offers no callback here, so the job polls its done flag every frame.
	/// </summary>
	private IEnumerator GetNoneExpiredPackage()
	{        
		yield return null;
		ApiHandleService<PromotionPackService>.Instance.GetNoneExpiredPackage();
		while (!ApiHandleService<PromotionPackService>.Instance.getNoneExpiredPackageDone)
		{          
			yield return null;
		}
	}

    /// <summary>
    /// Passes no callbacks and polls the service's done flag instead, like GetNoneExpiredPackage.
    /// </summary>
    private IEnumerator GetMileStone()
    {
        yield return null;
        ApiHandleService<TopupMilestoneService>.Instance.GetMileStone(null, null);
        while (!ApiHandleService<TopupMilestoneService>.Instance.getMileStoneDone)
        {
            yield return null;
        }
    }

    /// <summary>
    /// Fades out, shows a loader modal above other canvases, loads sprite atlases, unpacks
    /// downloaded bundles when no local-asset scene exists, then switches scenes.
    /// </summary>
    private IEnumerator UnpackAssetBundleAndGoToNextScene ()
    {
        yield return null;
        
        // The tutorial path waits for the TransitionController fade to report completion; the
        // other path uses fadeController and a fixed wait.
        if (ShouldStartTutorial())
        {
            var transitionDone = false;
            TransitionController.Instance.PlayFadeIn((sender) =>
            {
                transitionDone = true;
            });

            while (!transitionDone)
            {
                yield return null;
            }
        }
        else
        {
            //start play first time
            fadeController.SetActive (true);
            yield return new WaitForSeconds (0.9f);
        }
        
        var loaderModal = LondonLoaderModal.Init ();
        var loaderCanvas = loaderModal.dialogSet.GetComponent <Canvas> (); 
        // A sorting order of 100 draws the modal above canvases with lower orders.
        loaderCanvas.sortingOrder = 100;
        loaderModal.Show ();

        // Raises Unity's priority for background loading while bundles are unpacked and the next
        // scene loads.
        Application.backgroundLoadingPriority = ThreadPriority.High;

        SpriteManager.Instance.LoadAllAtlas();

        yield return null;
        if (!HasLocalAssetBundleLoader)
        {
            yield return StartCoroutine (bundleLoading.UnpackBundles ());
            // Replaces error with the unpack result; a failure stops before the scene switch.
            error = bundleLoading.GetLoadingError ();
            if (error != null)
            {
                yield break;
            }
        }

        yield return null;
        GoToNextScene ();
        yield break;
    }
    
    private Coroutine StartCoroutineWithCallback (Func <IEnumerator> job, Action callback)
    {
        return StartCoroutine (CoroutineWithCallback (job, callback));
    }
    
    /// <summary>
    /// Runs the job to completion, then calls the callback whether or not the job set error; the
    /// parallel-job counter depends on this.
    /// </summary>
    private IEnumerator CoroutineWithCallback (Func <IEnumerator> job, Action callback)
    {
        yield return StartCoroutine (job ());
        callback ();
    }
    
    private Coroutine StartMainThreadJobs (List <Action> jobs)
    {
        return StartCoroutine (MainThreadJobs (jobs));
    }
    
    /// <summary>
    /// Runs the actions in order, stopping at the first exception, which is stored in error, or at
    /// an error set elsewhere. The clock is reset only after a pause, so time adds up across
    /// actions: if actions reach 0.02 s against a 0.015 budget, the routine waits 0.02 + 0.5 s.
    /// </summary>
    private IEnumerator MainThreadJobs (List <Action> jobs)
    {
        yield return null;

        if (jobs == null || jobs.Count == 0)
        {
            yield break;
        }

        var lastTime = DateTime.Now;
        foreach (var job in jobs)
        {
            if (error != null)
            {
                break;
            }
            
            try
            {
                job ();
            }
            catch (Exception e)
            {
                error = e;
                break;
            }
            var currentTime = DateTime.Now;
            var diff = (float) (currentTime - lastTime).TotalSeconds;

            if (diff >= maxOperationsTime)
            {
                yield return new WaitForSeconds (diff + timeBeforeNextOperation);
                lastTime = DateTime.Now;
            }
        }
    }
    
    private Coroutine StartOperationRoutine (ILoadingOperation operation)
    {
        return StartCoroutine (OperationRoutine (operation));
    }
    
    /// <summary>
    /// Waits one frame, then starts the operation and polls it every frame. A null operation or an
    /// existing error skips it, and an exception from StartLoading becomes error. Polling also
    /// stops if another job sets error. Otherwise the operation's own loading error becomes the
    /// shared error.
    /// </summary>
    private IEnumerator OperationRoutine (ILoadingOperation operation)
    {
        yield return null;

        if (operation == null || error != null)
        {
            yield break;
        }

        try
        {
            operation.StartLoading ();
        }
        catch (Exception e)
        {
            error = e;
            yield break;
        }

        while (!operation.IsLoadingDone () && error == null)
        {
            yield return null;
        }

        if (error != null)
        {
            yield break;
        }      
        
        // Reached only while error is null, so a null result from the operation leaves loading
        // successful.
        error = operation.GetLoadingError ();
    }
    
    private void RestartScene ()
    {
        NetworkUIManager.Instance.Restart ();
    }

    private void GoToNextScene ()
    {
        AchievementsEventReporter.Instance.Init ();

        // The tutorial level ID is read for both branches but used only by the tutorial branch,
        // which sets it as the level to play before switching to the gameplay scene.
        var tutorialId = GameConfig.Instance.PlayerTutorialLevel;
        if (ShouldStartTutorial())
        {
            ConsoleLog.Log ("[GameLoader] Run tutorial level - " + tutorialId);
            ApiHandleService<LevelService>.Instance.playLevelId = tutorialId;
            TransitionController.Instance.FillScreen();
            SceneManager.Instance.SwitchScene (AppConfig.Scenes.SceneGamePlay, false);
        }
        else
        {
            ConsoleLog.Log ("[GameLoader] Run worldMap scene - ");
            TransitionController.Instance.FillScreen();
            SceneManager.Instance.SwitchScene (AppConfig.Scenes.SceneWorldMap, false);
        }
    }

    /// <summary>
    /// Returns true only when none of the three lessons is finished. For example, a player who
    /// finished only the equipment tutorial goes to the world map.
    /// </summary>
    private bool ShouldStartTutorial()
    {
        //// already played welcome tutorial
        if (ApiHandleService<TutorialService>.Instance.IsLessonFinished(GameConfig.Instance.LastTutorialId))
        {
            return false;
        }

        //// already played level 1
        if(ApiHandleService<TutorialService>.Instance.IsLessonFinished(GameConfig.Instance.PlayerTutorialLevel))
        {
            return false;
        }

        //// already played equipment tutorial

        if (ApiHandleService<TutorialService>.Instance.IsLessonFinished(SelectEquipmentTutorial.TutorialKey))
        {
            return false;
        }

        return true;
    }
}

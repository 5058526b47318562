/*
 * Builds the tutorial from CMS lesson entries and decides which lesson part may run, based on a
 * list of finished lesson keys kept in memory and synced with the backend. ProcessTutorial turns
 * each CMS entry into a lesson and groups entries that share a key into one LessonManager, keeping
 * their order as parts. GetFinishedLessons loads the finished list from the server, and the Finish
 * methods add to it locally and send it back. GetCurrentLesson checks a manager's current part
 * against its allow and disallow lists of finished keys. A separate integer progress value is kept
 * in a local file, and the dialog canvas is created on first use.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

/// <summary>
/// Singleton-style service base: T is the concrete subclass, so calls through Instance reach the
/// subclass's single object.
/// </summary>
public class BaseTutorialService<T> : ApiHandleService<T> where T : BaseTutorialService<T> {
    private int tutorialProgress;
    public LessonManager lessonManager;
    public TutorialDialogSet tutorialDialogSet;

    /// <summary>
    /// Lesson key to its manager; stays null until ProcessTutorial runs, and GetLessonManager and
    /// IsLessonExist index it directly, so ProcessTutorial must come first.
    /// </summary>
    public Dictionary<string, LessonManager> tutorial;
    /// <summary>
    /// Finished lesson keys. The Finish methods skip keys already present, but ParseLessons
    /// replaces the whole list with the server's copy as received.
    /// </summary>
    List<string> lessonsFinished = new List<string>();

    Dictionary<string, bool> tutorialsPassed;

    public bool tutorialInProgress;

    public delegate void LessonEventHandler(string analyticKey);

    /// <summary>
    /// Raised with the lesson's analytics key, and only by lessons that ProcessTutorial subscribed,
    /// which are those with an analytics_event field.
    /// </summary>
    public event LessonEventHandler LessonStartEvent, LessonFinishEvent;

    /// <summary>
    /// File and key under which TutorialProgress is saved and read through LocalDataService.
    /// </summary>
    private string fileName = "TutorialData";
    private string keyInFile = "TutorialProgress";


    /// <summary>
    /// Stores the callbacks in the inherited requestCallbacks before sending. The reply handler is
    /// bound to Instance, so the result reaches the singleton even if another object made the call.
    /// </summary>
    public void GetFinishedLessons(params Action[] callbacks) {
        requestCallbacks = callbacks;
        var apiRequest = new APIGetFinishedUserLessons(Instance.OnFinishedLessonsReceived);
        NetworkManager.Instance.Send(apiRequest);
    }

    /// <summary>
    /// ParseLessons runs only on the success path that ProcessBackendResponse chooses; failures log
    /// the given message.
    /// </summary>
    private void OnFinishedLessonsReceived(APIRequestClass.BackendResult result, string resultData, APIRequestClass request) {
        ProcessBackendResponse(result, resultData, () => ParseLessons(resultData), null, "[tutorial] Error on receive finished tutorial lessons");
    }

    /// <summary>
    /// If the reply has no lesson_keys field, the current list is kept. Otherwise the server list
    /// fully replaces it, so keys added locally but missing from the reply are dropped.
    /// </summary>
    private void ParseLessons(string resultData) {
        var receivedData = JsonMapper.ToObject(resultData);
        List<string> finishedLessonsList = null;
        if (receivedData.Keys.Contains("lesson_keys")) {
            ConsoleLog.Log("[tutorial] Finished lesson received - " + receivedData["lesson_keys"].ToJson());
            finishedLessonsList = JsonMapper.ToObject<List<string>>(receivedData["lesson_keys"].ToJson());
            lessonsFinished = finishedLessonsList;
        }
    }

    /// <summary>
    /// Sends the given keys to the backend; the local list is updated by the Finish methods, not
    /// here.
    /// </summary>
    public void SaveFinishedLessons(string[] lessonsId) {
        var apiRequest = new APIFinishedUserLessons(lessonsId, Instance.OnSaveFinishedLessonsReceived);
        NetworkManager.Instance.Send(apiRequest, false);
    }

    /// <summary>
    /// An empty success action: saving needs nothing from the reply, and errors are only logged.
    /// </summary>
    void OnSaveFinishedLessonsReceived(APIRequestClass.BackendResult result, string resultData, APIRequestClass request) {
        ProcessBackendResponse(result, resultData, () => { }, null, "[tutorial] Error on Save finished tutorial lessons");
    }

    /// <summary>
    /// Sets the in-progress flag before notifying listeners, so handlers already see
    /// IsTutorialInProgress as true.
    /// </summary>
    void OnLessonStart(string key) {
        tutorialInProgress = true;
        if (LessonStartEvent != null) {
            LessonStartEvent(key);
        }
    }

    void OnLessonFinish(string key) {
        tutorialInProgress = false;
        if (LessonFinishEvent != null) {
            LessonFinishEvent(key);
        }
    }


    /// <summary>
    /// With the default flag, a finished lesson yields null even if it exists. Passing false
    /// returns the manager regardless, and an unknown key also gives null.
    /// </summary>
    public LessonManager GetLessonManager(string lessonId, bool returnNullIfLessonWasFinished = true) {
        LessonManager manager = null;

        if (returnNullIfLessonWasFinished && IsLessonFinished(lessonId)) {
            return null;
        }

        if (tutorial.ContainsKey(lessonId)) {
            manager = tutorial[lessonId];
        }
        return manager;
    }

    /// <summary>
    /// Goes through GetDialogSet, so blocking or unblocking creates the tutorial canvas if it does
    /// not exist yet.
    /// </summary>
    public void BlockScreen() {
        GetDialogSet().tutorialBlocker.Block();
    }

    public void UnBlockScreen() {
        GetDialogSet().tutorialBlocker.UnBlock();
    }


    /// <summary>
    /// Without a dialog set this reports false, even if the flag was left true.
    /// </summary>
    public bool IsTutorialInProgress() {
        if (tutorialDialogSet == null) {
            return false;
        }
        return tutorialInProgress;
    }

    /// <summary>
    /// Lazy creation: the canvas is made once and reused on later calls.
    /// </summary>
    public TutorialDialogSet GetDialogSet() {
        if (tutorialDialogSet == null) {
            tutorialDialogSet = DialogManager.Instance.CreateCanvasByName<TutorialDialogSet>("DialogCanvasTutorial");
        }
        return tutorialDialogSet;
    }

    /// <summary>
    /// Same creation as GetDialogSet, without returning the set, to build the canvas ahead of use.
    /// </summary>
    public void InitTutorial() {
        if (tutorialDialogSet == null) {
            tutorialDialogSet = DialogManager.Instance.CreateCanvasByName<TutorialDialogSet>("DialogCanvasTutorial");
        }
    }

    #region LESSONS
    /// <summary>
    /// Each read reloads from the local file, and each write saves at once. If the file has no
    /// positive value, the read returns whatever the field last held, 0 at first.
    /// </summary>
    public int TutorialProgress {
        get {
            GetTutorialProgressLocal();
            return tutorialProgress;
        }

        set {
            tutorialProgress = value;
            SaveTutorialProgressLocal();
        }
    }

    /// <summary>
    /// Creates the dictionary on first request, so callers never see null.
    /// </summary>
    Dictionary<string, bool> GetTutorialPassed() {
        if (tutorialsPassed == null) {
            tutorialsPassed = new Dictionary<string, bool>();
        }
        return tutorialsPassed;
    }

	public bool IsLessonFinished(string lessonId) {
        return lessonsFinished.Contains(lessonId);
    }

    public bool IsLessonExist(string tutorialId) {
        return tutorial.ContainsKey(tutorialId);
    }

    /// <summary>
    /// Returns the manager's current part only if every gate passes. A lessonIndex of -1 skips the
    /// part check; with lessonIndex 2 and currentLessonPart 1 the result is null. Finished lessons
    /// give null through GetLessonManager's default. Then all allow keys must be finished and none
    /// of the disallow keys may be.
    /// </summary>
    public BaseLesson GetCurrentLesson(string tutorialId, int lessonIndex = -1) {
        var manager = GetLessonManager(tutorialId);
        BaseLesson lesson = null;

        if (manager == null) {
            return null;
        }

        if (lessonIndex > -1 && manager.currentLessonPart != lessonIndex) {
            return null;
        }

        lesson = manager.GetCurrentLessonPart();

        if (lesson == null) {
            return null;
        }

        // An empty or null allow list means no requirement.
        if (lesson.finishedLessonsAllowToStart != null && lesson.finishedLessonsAllowToStart.Length > 0 && !IsAllLessonsFinished(lesson.finishedLessonsAllowToStart)) {
            return null;
        }

        // An empty or null disallow list never blocks.
        if (lesson.finishedLessonsDisallowToStart != null && lesson.finishedLessonsDisallowToStart.Length > 0 && IsSomeLessonsFinished(lesson.finishedLessonsDisallowToStart)) {
            return null;
        }
        return lesson;
    }

    /// <summary>
    /// Sends the key to the backend before adding it locally, and the local add skips a key already
    /// in the list.
    /// </summary>
    public void FinishLesson(string lessonId) {
        SaveFinishedLessons(new[] { lessonId });
        if (!IsLessonFinished(lessonId)) {
	        lessonsFinished.Add(lessonId);
        }
    }

	/// <summary>
	/// Null or empty input returns before any network call. Otherwise every given key is sent,
	/// including ones that were already finished locally.
	/// </summary>
	public void FinishLessons(string[] lessonsId) {
        if (lessonsId == null || lessonsId.Length == 0) {
            return;
        }

		foreach (var lesson in lessonsId) {
            if (!IsLessonFinished(lesson)) {
                lessonsFinished.Add(lesson);
			}
        }

        SaveFinishedLessons(lessonsId);
    }

    /// <summary>
    /// Finishes the keys a lesson part lists in its finish_lessons field. For example, the value
    /// "finish_tutorial,set_teammate" finishes both keys once the lesson setter splits it.
    /// </summary>
    public void FinishLessons(BaseLesson lesson) {
        if (lesson.finishLessons != null && lesson.finishLessons.Length > 0) {
            FinishLessons(lesson.finishLessons);
        }
    }

	/// <summary>
	/// Returns true for null or empty input, and stops at the first unfinished key.
	/// </summary>
	public bool IsAllLessonsFinished(string[] lessonsId) {
        var isFinished = true;
        if (lessonsId != null) {
            foreach (var lesson in lessonsId) {
                if (!IsLessonFinished(lesson)) {
                    isFinished = false;
                    break;
                }
            }
        }
        return isFinished;
    }

	/// <summary>
	/// Returns false for null or empty input, and stops at the first finished key.
	/// </summary>
	public bool IsSomeLessonsFinished(string[] lessonsId) {
        var someLessonsIsFinished = false;

        if (lessonsId != null) {
            foreach (var lesson in lessonsId) {
                if (IsLessonFinished(lesson)) {
                    someLessonsIsFinished = true;
                    break;
                }
            }
        }

        return someLessonsIsFinished;
    }

    /// <summary>
    /// Concatenating with string.Empty turns the int into text, so 5 is stored as "5". Update mode
    /// writes it under keyInFile in fileName.
    /// </summary>
    public void SaveTutorialProgressLocal() {
        var tutorialValue = tutorialProgress + string.Empty;
        LocalDataService.Instance.SetValueToFile(keyInFile, tutorialValue, fileName, LocalFileMode.Update);
    }

    /// <summary>
    /// Only a stored value above 0 changes tutorialProgress, so a missing, zero or negative entry
    /// leaves the field unchanged.
    /// </summary>
    public void GetTutorialProgressLocal() {
        int? tutorialValue = LocalDataService.Instance.GetIntFromFile(keyInFile, fileName);

        if (tutorialValue.HasValue && tutorialValue > 0) {
            tutorialProgress = tutorialValue.Value;
        } else {
            tutorialValue = 0;
            ConsoleLog.Log("User did not ");
        }
    }

    /// <summary>
    /// Factory hook: every CMS entry in ProcessTutorial is built through this, so a subclass can
    /// override it to return its own lesson type.
    /// </summary>
    protected virtual BaseLesson CreateLesson(string name, string title, string description, string okButtonTitle = "") {
        return new BaseLesson(name, title, description, okButtonTitle);
    }

    /// <summary>
    /// Rebuilds the tutorial dictionary from scratch on each call. Localized fields use the game
    /// locale as a suffix; with locale "en" the keys read are content_en, button_en and title_en,
    /// and a missing field stays an empty string.
    /// </summary>
    public void ProcessTutorial() {
        tutorial = new Dictionary<string, LessonManager>();
        var cmsTutorial = CSharpSingleton<CMSinfoService>.Instance.cmsInfo.tutorial;
        var oKbutton = "button_" + ClientSetting.Instance.GetGameLocale();
        var getContent = "content_" + ClientSetting.Instance.GetGameLocale();
        var getTitle = "title_" + ClientSetting.Instance.GetGameLocale();
        var analyticEvent = "analytics_event";
        var startIfFinished = "start_if_the_lesson_finished";
        var doNotStartIfFinished = "do_not_start_if_the_lesson_finished";
        var finishLesson = "finish_lesson";
        var dialogPosition = "dialog_position";
        var arrowPosition = "arrow_position";
        var dialogSize = "dialog_size";
        var startDelay = "start_delay";


        for (var i = 0; i < cmsTutorial.Count; i++) {
            var content = string.Empty;
            var okBtn = string.Empty;
            var title = string.Empty;


            if (cmsTutorial[i].Keys.Contains(getContent)) {
                content = cmsTutorial[i][getContent].ToString();
            }

            if (cmsTutorial[i].Keys.Contains(oKbutton)) {
                okBtn = cmsTutorial[i][oKbutton].ToString();
            }

            if (cmsTutorial[i].Keys.Contains(getTitle)) {
                title = cmsTutorial[i][getTitle].ToString();
            }

            // Every entry is read for "key" without a Contains check. The key becomes the lesson
            // name and the grouping key below.
            var lesson = CreateLesson(cmsTutorial[i]["key"].ToString(), title, content, okBtn);

            // Lessons are subscribed to the start and finish handlers only here. Entries without
            // an analytics event never change tutorialInProgress or raise the service's events.
            if (cmsTutorial[i].Keys.Contains(analyticEvent)) {
                lesson.SetAnalyticEventName(cmsTutorial[i][analyticEvent].ToString());
                lesson.LessonFinishEvent += OnLessonFinish;
                lesson.LessonStartEvent += OnLessonStart;
            }

            if (cmsTutorial[i].Keys.Contains(startIfFinished)) {
                lesson.SetFinishedLessonsAllowToStart(cmsTutorial[i][startIfFinished].ToString());
            }

            if (cmsTutorial[i].Keys.Contains(doNotStartIfFinished)) {
                lesson.SetFinishedLessonsDisallowToStart(cmsTutorial[i][doNotStartIfFinished].ToString());
            }

            if (cmsTutorial[i].Keys.Contains(finishLesson)) {
                lesson.SetFinishLessons(cmsTutorial[i][finishLesson].ToString());
            }

            if (cmsTutorial[i].Keys.Contains(dialogPosition)) {
                lesson.SetDialogPosition(cmsTutorial[i][dialogPosition].ToString());
            }

            if (cmsTutorial[i].Keys.Contains(arrowPosition)) {
                lesson.SetArrowPosition(cmsTutorial[i][arrowPosition].ToString());
            }

            if (cmsTutorial[i].Keys.Contains(dialogSize)) {
                lesson.SetDialogSize(cmsTutorial[i][dialogSize].ToString());
            }

            if (cmsTutorial[i].Keys.Contains(startDelay)) {
                // float.Parse uses the current culture's number format for the stored text.
                lesson.startDelay = float.Parse(cmsTutorial[i][startDelay].ToString());
            }

            // A lesson with no localized button text is driven by UI interaction; any non-empty
            // button text makes it a tutorial-button lesson.
            if (string.IsNullOrEmpty(okBtn)) {
                lesson.lessonType = BaseLesson.LessonType.uiInteraction;
            } else {
                lesson.lessonType = BaseLesson.LessonType.TutorialButton;
            }

            // Entries sharing a key become consecutive parts of one manager in CMS order. Three
            // play_game entries give one manager with three parts.
            if (!tutorial.ContainsKey(lesson.name)) {
                tutorial[lesson.name] = new LessonManager();
            }
            tutorial[lesson.name].lessonParts.Add(lesson);
        }
    }

    /// <summary>
    /// Unblocks input first, then finishes the last tutorial id so later checks treat it as done,
    /// then destroys the canvas GameObject. GetDialogSet creates a canvas here if none existed.
    /// </summary>
    public void SkipWholeTutorial() {
        UnBlockScreen();
        FinishLesson(GameConfig.Instance.LastTutorialId);
        GameObject.Destroy(GetDialogSet().gameObject);
    }

    /// <summary>
    /// Fills the separate lessonManager field with one LondonLesson part keyed fight_1. The
    /// tutorial dictionary is not touched.
    /// </summary>
    public void FillFakeLessonForGameplay() {
        lessonManager = new LessonManager();
        lessonManager.lessonParts.Add(new LondonLesson("fight_1", "Fight tutorial", "You can click fight button now", string.Empty));
    }

    /// <summary>
    /// Returns a JSON array of lesson entries in the same shape ProcessTutorial reads. Entries
    /// sharing a key form multi-part lessons, and some entries carry only a key.
    /// </summary>
    string GetTutorialDummyData() {
        return "\n\t\t[\n\n\t  {\"key\":\"=================UPGRADE CHARACTER==============\"},\n\n      {\n        \"key\": \"character_upgrade\",\n        \"do_not_start_if_the_lesson_finished\": \"finish_tutorial\",\n        \"start_if_the_lesson_finished\": \"play_game\",\n        \"des\": \"Click on MENU hero button\"\n      },{\n        \"key\": \"character_upgrade\",\n        \"start_if_the_lesson_finished\": \"play_game\",\n        \"des\": \"Click on hero button in list\"\n      },{\n        \"key\": \"character_upgrade\",\n        \"start_if_the_lesson_finished\": \"play_game\",\n        \"des\": \"Click on info menu\"\n      },{\n        \"key\": \"character_upgrade_upgrade\",\n        \"do_not_start_if_the_lesson_finished\": \"finish_tutorial\",\n        \"start_if_the_lesson_finished\": \"play_game\",\n        \"des\": \"Click on upgrade button\"\n      },{\n        \"key\": \"character_upgrade_upgrade\",\n        \"do_not_start_if_the_lesson_finished\": \"finish_tutorial\",\n        \"start_if_the_lesson_finished\": \"play_game\",\n        \"des\": \"Click on mob upgrade button\"\n      },{\n        \"key\": \"character_upgrade_upgrade\",\n        \"do_not_start_if_the_lesson_finished\": \"finish_tutorial\",\n        \"start_if_the_lesson_finished\": \"play_game\",\n        \"des\": \"Click on Upgrade button\",\n\t\t\"finish_lesson\": \"character_upgrade_upgrade\"\n      },{\n        \"key\": \"character_evolve\",\n        \"do_not_start_if_the_lesson_finished\": \"finish_tutorial\",\n \t\t\"start_if_the_lesson_finished\": \"play_game,character_upgrade_upgrade\",\n        \"des\": \"Click on Evolve button in \"\n      },\n\t {\n        \"key\": \"character_evolve\",\n        \"do_not_start_if_the_lesson_finished\": \"finish_tutorial\",\n \t\t\"start_if_the_lesson_finished\": \"play_game,character_upgrade_upgrade\",\n\t\t\"finish_lesson\": \"character_evolve,character_upgrade\",\n        \"des\": \"Click on Evolve button in \"\n      },{\n        \"key\": \"character_upgrade_exit\",\n        \"do_not_start_if_the_lesson_finished\": \"finish_tutorial\",\n \t\t\"start_if_the_lesson_finished\": \"play_game,character_evolve\",\n\t\t\"finish_lesson\": \"character_upgrade_exit\",\n        \"des\": \"Click on Evolve button in \"\n      },\n\n  \t   {\"key\":\"================SELECT EQUIPMENTS==============\"},\n\n\t  {\n        \"key\": \"select_equipment\",\n        \"start_delay\": 1,\n        \"do_not_start_if_the_lesson_finished\": \"\",\n        \"analytics_event\": \"Point at chars icon\"\n      },\n\t  {\n        \"key\": \"select_equipment\",\n        \"start_delay\": 1,\n        \"do_not_start_if_the_lesson_finished\": \"\",\n        \"analytics_event\": \"Point at chars\"\n      },\n\t  {\n        \"key\": \"select_equipment\",\n        \"start_delay\": 1,\n        \"do_not_start_if_the_lesson_finished\": \"\",\n        \"analytics_event\": \"Point at context menu\"\n      },\n\t  {\n        \"key\": \"select_equipment\",\n        \"start_delay\": 1,\n        \"do_not_start_if_the_lesson_finished\": \"select_equipment_button\",\n        \"analytics_event\": \"Point at equip slot\"\n      },\n\n\t  {\n        \"key\": \"select_equipment\",\n        \"start_delay\": 1,\n        \"do_not_start_if_the_lesson_finished\": \"\",\n        \"analytics_event\": \"Point at equip button\",\n        \"finish_lesson\": \"select_equipment\"\n      },\n  \t  {\n        \"key\": \"select_equipment_button\",\n        \"start_delay\": 1,\n        \"do_not_start_if_the_lesson_finished\": \"\",\n \t\t\"start_if_the_lesson_finished\": \"select_equipment\",\n        \"analytics_event\": \"Point at equip button Select\",\n        \"finish_lesson\": \"select_equipment_button\"\n      },\n\t  {\n        \"key\": \"select_equipment_close_dialog\",\n        \"start_delay\": 1,\n\t\t\"arrow_position\":\"bottom\",\n        \"start_if_the_lesson_finished\": \"select_equipment_button\",\n        \"finish_lesson\": \"select_equipment_close_dialog\",\n        \"do_not_start_if_the_lesson_finished\": \"\",\n        \"analytics_event\": \"Close char dialog\"\n      },\n\n\t  {\"key\":\"================SELECT HELPER AND LEVEL==============\"},\n\n\n      {\n        \"key\": \"play_game\",\n        \"start_delay\": 1,\n        \"start_if_the_lesson_finished\": \"select_equipment_button\",\n        \"do_not_start_if_the_lesson_finished\": \"finish_tutorial\",\n        \"analytics_event\": \"Point At Map Level 1\"\n      },\n      {\n        \"key\": \"play_game\",\n        \"start_if_the_lesson_finished\": \"select_equipment_button\",\n        \"do_not_start_if_the_lesson_finished\": \"finish_tutorial\",\n        \"analytics_event\": \"Point At Helper\"\n      },\n      {\n        \"key\": \"play_game\",\n        \"start_if_the_lesson_finished\": \"select_equipment_button\",\n        \"do_not_start_if_the_lesson_finished\": \"finish_tutorial\",\n        \"finish_lesson\": \"play_game\",\n        \"analytics_event\": \"Point At Play Button\"\n      },\n\n\n     {\"key\":\"================SET TEAMMATE==============\"},\n\n      {\n        \"key\": \"set_teammate\",\n        \"start_if_the_lesson_finished\": \"character_upgrade\",\n        \"do_not_start_if_the_lesson_finished\": \"finish_tutorial\"\n      },\n      {\n        \"key\": \"set_teammate\",\n        \"start_if_the_lesson_finished\": \"character_upgrade\",\n        \"do_not_start_if_the_lesson_finished\": \"finish_tutorial\"\n      },\n      {\n        \"key\": \"set_teammate\",\n        \"start_if_the_lesson_finished\": \"character_upgrade\",\n        \"do_not_start_if_the_lesson_finished\": \"finish_tutorial\",\n        \"finish_lesson\": \"finish_tutorial,set_teammate\"\n      }\n]";
    }

    #endregion LESSONS
}

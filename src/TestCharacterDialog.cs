/*
 * Test screen that starts the network and CMS services, loads dummy player data, and opens game
 * dialogs from buttons. Start requests the config versions. OnCMSFinished turns indicator1 green,
 * passes the returned JSON to CMSinfoService and, at the end of the frame, parses the dummy user
 * into PlayerService and turns indicator2 green. OpenCharacterDialog reads the player set by
 * GetUserData, so it depends on that step having run.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TestCharacterDialog : MonoBehaviour {

    public Image indicator1;
    public Image indicator2;
    private void Start()
    {
        GetCmsVersion();
    }
    void GetCmsVersion()
    {
        NetworkUIManager.Instance.Init();
        NetworkManager.Instance.StandbyForNewRequest();
        CMSService.Instance.CMSFinishedEvent += OnCMSFinished;
        CMSService.Instance.Init("londonGetAPIVersion", "londonGetAllConfigs");
    }

    void OnCMSFinished(bool success, string jsonString)
    {
        // Unsubscribes first so this handler runs once per Init call, even if the event fires
        // again.
        CMSService.Instance.CMSFinishedEvent -= OnCMSFinished;
        if (success)
        {
            indicator1.color = Color.green;
            CMSinfoService.Instance.Init(jsonString);
            // Defers GetUserData to the end of the current frame through RunUIThread.
            StartCoroutine(RunUIThread(() => {GetUserData();}));
        }
        else
        {
            Debug.LogError("cannot get cms!");
        }
    }
    /// <summary>
    /// Waits for the end of the frame, then invokes callback; a null callback would throw.
    /// </summary>
    IEnumerator RunUIThread(System.Action callback)
    {
        yield return new WaitForEndOfFrame();
        callback.Invoke();
    }
    void GetUserData()
    {

        PlayerService.Instance.player = PlayerRO.Parse(PlayerService.Instance.GetDummyUserData());
        indicator2.color = Color.green;
    }
    public void OpenItemsDialog()
    {
        LondonEquipmentInventoryDialog dialog = LondonEquipmentInventoryDialog.Init(Utilities.GetDS());
        dialog.Show();
    }
    public void OpenCharacterDialog()
    {
        // Uses the first character of the loaded player; an empty characters list would throw
        // here.
        LondonCharacterDialog dialog = LondonCharacterDialog.Init(Utilities.GetDS(), PlayerService.Instance.player.characters[0], false);
        dialog.Show();
    }
    public void OpenSelectAMountDialog()
    {
        LondonSelectAmountDialog dialog = LondonSelectAmountDialog.Init(0,15);
        // The chosen amount is only logged.
        dialog.OnAmountSelectedEvent += (int amount) => {ConsoleLog.LogError("amount: "+amount);};
    }
    public void OpenFacebook()
    {
        LondonFacebookFriendsTabDialog dialog = LondonFacebookFriendsTabDialog.Init();
        dialog.Show();
        dialog.SetInitialTab(0);
    }
}

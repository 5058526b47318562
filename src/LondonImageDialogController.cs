/*
 * Drives the image dialog. Init supplies the sprite name, and the OK button is enabled only after
 * delay seconds have passed since Start; each change raises a property-changed notification for
 * the view. Confirm results after the first are ignored.
 */
using System.Collections;
using UnityEngine;

public class LondonImageDialogController : LondonBaseConfirmDialogController
{
    public float delay = 3f;

    private bool isBusy;
    private string spriteName;
    private bool okButtonEnabled;

    public string SpriteName
    {
        get { return this.spriteName; }
    }

    public bool OKButtonEnabled
    {
        get { return this.okButtonEnabled; }
    }

    protected override void OnConfirmResult(LondonBaseConfirmDialog sender, bool confirmed)
    {
        // isBusy is never cleared, so only the first confirm or cancel reaches the base handler.
        if (this.isBusy)
        {
            return;
        }

        this.isBusy = true;
        base.OnConfirmResult(this.dialog, confirmed);
    }

    public void Init(string spriteName)
    {
        this.spriteName = spriteName;
        this.RaisePropertyChanged();
    }

    void Start()
    {
        StartCoroutine(ShowOKButtonRoutineBody());
    }

    IEnumerator ShowOKButtonRoutineBody()
    {
        // WaitForSeconds runs on scaled time, so while the time scale is zero the button stays
        // disabled.
        yield return new WaitForSeconds(delay);
        this.okButtonEnabled = true;
        this.RaisePropertyChanged();
    }
}

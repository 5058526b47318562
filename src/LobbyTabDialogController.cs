/*
 * Keeps the first LobbyTabDialog it is given; later SetDialog calls are ignored.
 */
using UnityEngine;

public class LobbyTabDialogController : MonoBehaviour {
    protected LobbyTabDialog dialog;

    public void SetDialog(LobbyTabDialog dialog) {
        if(this.dialog == null) {
            this.dialog = dialog;
        }
    }
}

/*
 * Common friend record for any social network, with an avatar loaded on demand from cache or the
 * web.
 */
using UnityEngine;

public class SocialPlayerRO {
    public string id;
    public string first_name;
    public string last_name;
    public string gender;

    public string name;
    public string avatarUrl;
    public Sprite avatar;

    public bool selected;
    public bool invited;

    /// <summary>
    /// Checks the SpriteManager cache by id; on a miss it starts a download and returns null. The
    /// download result arrives through OnImageDownloadFinishedEvent and is not stored in avatar
    /// here, so each read while avatar is still null checks again and may start another download.
    /// </summary>
    public Sprite Avatar {
        get {
            if(avatar == null) {
                avatar = SpriteManager.Instance.GetImage(id, false);
                if(avatar == null) {
                    NetworkManager.Instance.DownloadImageFromWeb(id, avatarUrl, RaiseOnImageDownloadFinishedEvent, true);
                }
            }
            return avatar;
        }
    }

    /// <summary>
    /// Public so it can be passed as the download callback; with no subscribers the sprite is
    /// dropped.
    /// </summary>
    public void RaiseOnImageDownloadFinishedEvent(Sprite avatar) {
        if (OnImageDownloadFinishedEvent != null) {
            OnImageDownloadFinishedEvent(avatar);
        }
    }

    public event OnImageDownloadFinishedHandler OnImageDownloadFinishedEvent;
    public delegate void OnImageDownloadFinishedHandler(UnityEngine.Sprite avatar);
}

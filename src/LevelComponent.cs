using UnityEngine;

/// <summary>
/// World map settings of the level nodes' friend icons; it hands itself to LevelService when the
/// map loads.
/// </summary>
public class LevelComponent : MonoBehaviour
{
    public Sprite friendSprite;
    public float facebookPhotoScale = 1f;
    public float facebookFrameScale = 1f;
    public Vector3 friendIconOffset;
    public int maximumFriendDisplay = 3;
    public float friendStackOffset = 0.2f;
    public float friendExpandStackOffset = 0.6f;

    void Awake()
    {
        ApiHandleService<LevelService>.Instance.levelComponent = this;
    }

    void OnDestroy()
    {
        if (ApiHandleService<LevelService>.Instance.levelComponent == this)
        {
            ApiHandleService<LevelService>.Instance.levelComponent = null;
        }
    }
}

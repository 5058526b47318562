using UnityEngine;

/// <summary>
/// A friend's avatar in a frame beside a level node on the world map; a tap spreads or narrows the
/// node's stack of friends.
/// </summary>
public class FriendItemComponent : MonoBehaviour
{
    public SpriteRenderer photo;
    public SpriteRenderer frame;

    WorldMapFriendManager friendManager;

    public void Init(WorldMapFriendManager friendManager)
    {
        this.friendManager = friendManager;
    }

    /// <summary>
    /// The frame draws one step above the photo; a higher sorting draws over lower ones.
    /// </summary>
    public void SetSprite(Sprite avatar, float photoScale, float frameScale, int sorting)
    {
        SetSprite(avatar, photoScale, frameScale);
        photo.sortingOrder = sorting;
        frame.sortingOrder = sorting + 1;
    }

    public void SetSprite(Sprite avatar, float photoScale, float frameScale)
    {
        photo.sprite = avatar;
        photo.transform.localScale = Vector3.one * photoScale;
        frame.transform.localScale = Vector3.one * frameScale;
    }

    public void OnClick()
    {
        if (friendManager != null)
        {
            friendManager.ShowFriendStack();
        }
    }

    void OnMouseUpAsButton()
    {
        OnClick();
    }
}

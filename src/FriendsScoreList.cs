/*
 * Builds a ranked score list for the level being played. It takes the level's friend scores and
 * adds the local player's best score if the player isn't already there. It then pads the list with
 * the level's fake friends up to a configured count and sorts it by score, highest first. One item
 * is created per entry up to a display limit, each with a sprite and name chosen by the kind of
 * entry.
 */
using UnityEngine;
using System.Collections.Generic;

public class FriendsScoreList : MonoBehaviour 
{
    public Transform itemList;
    
    public void CreateItemList( )
    {
        LevelVO currLevel = ApiHandleService<LevelService>.Instance.GetLevel( ApiHandleService<LevelService>.Instance.playLevelId );

        int totalNumberOfFakeFriendsToDisplay = GameConfig.Instance.totalNumberOfFakeFriendsToDisplay;
        int totalNumberOfFriendsToDisplay = GameConfig.Instance.totalNumberOfFriendsToDisplay;

        List<FriendScoreVO> listFriendScore = currLevel.friendScore;

        // score by user is greater than 0 and user not in listFriendScore
        if(currLevel.max_score > 0 )
        {
            if(listFriendScore.FindIndex( s1 => s1.fbid.Equals( Singleton<FacebookHelper>.Instance.GetFacebookUserData().fbId ) ) == -1 )
            {
                FriendScoreVO itemListFriendScore = new FriendScoreVO() ;
                itemListFriendScore.fbid = Singleton<FacebookHelper>.Instance.GetFacebookUserData().fbId;
                itemListFriendScore.score = currLevel.max_score;

                listFriendScore.Add( itemListFriendScore );
            }
        }

        // fill all itemLists with fake friends
        int friendsScoreCount = listFriendScore.Count;
        if(listFriendScore.Count < totalNumberOfFakeFriendsToDisplay )
        {
            // The count is captured before the loop because Add grows the list; e.g. with 2 real
            // entries and a fake total of 5, fakeFriends[0], [1] and [2] are appended.
            for(int i=0;i<totalNumberOfFakeFriendsToDisplay - friendsScoreCount ; i++)
            {
                listFriendScore.Add( currLevel.fakeFriends[i] );
            }
        }

        // Negating CompareTo puts the highest score first; List.Sort is not stable, so equal
        // scores may come out in any order.
        listFriendScore.Sort( delegate(FriendScoreVO s1, FriendScoreVO s2) { return (-1)*s1.score.CompareTo(s2.score) ;} );

        int position = 0 ;
        foreach (FriendScoreVO item in listFriendScore)
        {
            // position becomes the 1-based rank shown on each item, and the loop stops once
            // totalNumberOfFriendsToDisplay items are created, e.g. a limit of 3 yields ranks 1 to
            // 3.
            if( position >= totalNumberOfFriendsToDisplay)
            {
                break;
            }
            position ++ ;

            Sprite sprite ;
            if(item.fake)
            {
                sprite = SpriteManager.Instance.GetImage( item.fbid, true );
            }
            else
            {
                sprite = SpriteManager.Instance.GetFriendSprite( item.fbid );
            }

            // A missing fake image or friend picture falls back to the level's shared friend
            // sprite.
            if(sprite == null )
            {
                sprite = ApiHandleService<LevelService>.Instance.levelComponent.friendSprite ;
            }
            
            string name = Util.GetWord( "noname", "No Name" );
            // in case of fake user fbid that is localized text/ingame text , we need to translate know it's word
            if(item.fake)
            {
                name = Util.GetWord( item.fbid, "No Name" );
            }
            else if(Singleton<FacebookHelper>.Instance.GetFacebookUserData().fbId == item.fbid)
            {
                // The local player's entry shows the in-game username rather than Facebook friend
                // data.
                name = ApiHandleService<PlayerService>.Instance.player.user.username;
            }
            else
            {
                FacebookPlayerFriendVO fbData = ApiHandleService<FacebookService>.Instance.GetFacebookPlayerFriendData(item.fbid);
                // A real friend with no Facebook data keeps the localized "No Name" default.
                if(fbData !=null )
                {
                    name = fbData.username;
                }
            }
            CreateItem( sprite, item.score, position, name);
        }
    }
    
    private void CreateItem(Sprite sprite, int score, int position, string name )
    {
        // Each item is a new prefab instance parented under itemList.
        FriendsScoreItem item = Util.CreatePrefab<FriendsScoreItem>( "FriendsScoreItem", itemList );
        item.Setup( sprite, score, position, name );
    }
}

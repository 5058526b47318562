/*
 * Builds the friends-score panel under this object by instantiating one of two prefabs. With a
 * Facebook login, the friends list prefab builds its own items. Without one, the default prefab is
 * filled for the given level name. Both paths use CreateList to parent, scale and size the new
 * object.
 */
using UnityEngine;

public class FriendsScoreContainer : MonoBehaviour {

    public GameObject friendsScoreListDefault;
    public GameObject friendsScoreList;



    public void ShowFriendsScoreList( string currentDialogLevel )
    {
        GameObject newGo ;

        if ( Singleton<FacebookHelper>.Instance.IsLoggedIn())
        {
            newGo = CreateList( friendsScoreList );
            
            FriendsScoreList fsList = newGo.GetComponent<FriendsScoreList>();

            fsList.CreateItemList();
        }
        else
        {
            newGo = CreateList(friendsScoreListDefault);
            
            FriendsScoreListNotLogIn fsList = newGo.GetComponent<FriendsScoreListNotLogIn>();
            fsList.FillContainer( currentDialogLevel ) ;

        }
    }

    private GameObject CreateList( GameObject prefab )
    {
        GameObject newGo = GameObject.Instantiate( prefab );
        newGo.transform.SetParent( transform );
        // Forces unit scale after parenting, then stretches the RectTransform to fill this
        // container.
        newGo.transform.localScale = new Vector3(1, 1, 1);
        Util.FitRectTransformToParent(newGo.GetComponent<RectTransform>());

        return newGo ;
    }
}

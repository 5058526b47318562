/*
 * Uses the "DarkFacebookLoggedinItem" prefab and inherits all behaviour from FacebookLoginItem.
 */
using UnityEngine;

public class FacebookLoggedinItem : FacebookLoginItem {

    public static FacebookLoggedinItem CreateItem(GameObject parent)
    {
        return Util.CreatePrefab<FacebookLoggedinItem>("DarkFacebookLoggedinItem", parent.transform);
    }
}

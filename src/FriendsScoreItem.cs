/*
 * Fills one leaderboard row in a single Setup call, writing the friend's picture, score, rank and
 * name into the row's image and labels.
 */
using UnityEngine;
using UnityEngine.UI;

public class FriendsScoreItem : MonoBehaviour
{
    public Image image;

    public Text score;
    public Text position;
    public Text userName;
    
    public void Setup(Sprite sprite, int setScore, int position, string name)
    {
        image.GetComponent<Image>().sprite = sprite;
        this.score.text = setScore.ToString();
        this.position.text = position.ToString();
        this.userName.text = name;
    }
}

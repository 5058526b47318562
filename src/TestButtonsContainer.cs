/*
 * Destroys its own game object on Awake, so the test buttons are removed at once.
 */
using UnityEngine;

public class TestButtonsContainer : MonoBehaviour
{
    void Awake()
    {
        Destroy(this.gameObject);
    }
}

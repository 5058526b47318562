/*
 * A MonoBehaviour whose Start and Update are empty, so attaching it changes nothing.
 */
using UnityEngine;

public class APIUnlockAbilitySlot : MonoBehaviour
{
    void Start()
    {

    }

    void Update()
    {

    }
}

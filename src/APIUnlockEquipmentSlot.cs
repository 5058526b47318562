/*
 * A MonoBehaviour whose Start and Update are empty, so attaching it changes nothing.
 */
using UnityEngine;

public class APIUnlockEquipmentSlot : MonoBehaviour
{
    void Start()
    {

    }

    void Update()
    {

    }
}

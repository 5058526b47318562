/*
 * Spawns one of three effect prefabs at a spawn point. Start defaults to effects[0], and
 * SetElement maps FIRE, WATER and WOOD to indices 0, 1 and 2. Any other string logs and keeps the
 * current choice, and each SpawnParticle call creates a new copy.
 */
using UnityEngine;

public class SpawnGachaEffect : MonoBehaviour
{
    public GameObject spawnPoint;
    public GameObject[] effects;

    GameObject currentEffect; 

    void Start()
    {
        currentEffect = effects[0];
    }

    public void SpawnParticle()
    {
        Instantiate(currentEffect, spawnPoint.transform.position, spawnPoint.transform.rotation);
    }

    public void SetElement(string element)
    {
        switch (element)
        {
            case "FIRE":
                currentEffect = effects[0];
                break;
            case "WATER":
                currentEffect = effects[1];
                break;
            case "WOOD":
                currentEffect = effects[2];
                break;
            default:
                ConsoleLog.Log("Element does NOT exist");
                break;
        }
    }
}

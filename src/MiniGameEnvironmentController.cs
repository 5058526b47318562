/*
 * Gives an endless-run effect with recycled scenery blocks. On start it clears the environment
 * container, shuffles the prefabs and lays one instance of each end to end along z. Every frame it
 * moves the container back by runSpeed and moves the oldest block to the front once the container
 * passes a threshold.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Random = UnityEngine.Random;


public class MiniGameEnvironmentController : MonoBehaviour
{

    public GameObject environment;

    public MiniGameTeamController teamController;
    
    [Header("Runner Setting")]

    public List<GameObject> environmentPrefabs = new List<GameObject>();

    public float runSpeed = 5F;

    /// <summary>
    /// Spacing between block origins along z; each new or recycled block goes this far beyond the
    /// previous one.
    /// </summary>
    private float blockLenght = 20F;
    
    private Vector3 nextPosition = Vector3.zero;
    
    private List<GameObject> blocks = new List<GameObject>();
    
    private int blockIndex;
    
    private void Start ()
    {
        Util.EraseList (environment.transform);
        ShuffleEnvironmentPrefabs ();
        GenerateWorld ();
    }
    
    
    private void Update ()
    {
        environment.transform.Translate (runSpeed * Time.deltaTime * Vector3.back);
        
        // With three blocks, nextPosition.z is 60 after generation, so the first recycle happens
        // once the container passes z = -40; that moves block 0 to 60, and the next threshold is
        // -60.
        if ((environment.transform.position.z) < (-nextPosition.z + blockLenght))
        {
            MoveBlock ();
        }
    }
    
    private void ShuffleEnvironmentPrefabs ()
    {
        for (var i = 0 ; i < environmentPrefabs.Count ; ++i)
        {
            var temp = environmentPrefabs [i];
            // Fisher-Yates shuffle; the integer Random.Range excludes its maximum, so swapIndex
            // lies between i and Count - 1.
            var swapIndex = Random.Range (i, environmentPrefabs.Count);
            environmentPrefabs [i] = environmentPrefabs [swapIndex];
            environmentPrefabs [swapIndex] = temp;
        }
    }
    
    private void GenerateWorld ()
    {
        foreach (var prefab in environmentPrefabs)
        {
            var go = (GameObject) Instantiate (prefab);
            go.transform.parent = environment.transform;
            go.transform.localPosition = nextPosition;
            blocks.Add (go);
            
            nextPosition += new Vector3 (0, 0, blockLenght);
        }
    }
    
    /// <summary>
    /// Recycles blocks in round-robin order, always picking the one furthest behind, because blocks
    /// were laid out in list order.
    /// </summary>
    private void MoveBlock ()
    {
        blocks [blockIndex].transform.localPosition = nextPosition;
        blockIndex++;
        if (blockIndex >= blocks.Count)
        {
            blockIndex = 0;
        }
        
        nextPosition += new Vector3 (0, 0, blockLenght);
    }
}

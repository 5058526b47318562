/*
 * Builds the scenery blocks for a level theme. GenerateBlockPattern maps the theme to five block
 * prefab names, instantiates each prefab it gets under environmentContainer at the container
 * origin, and appends them to the pattern list. It then raises OnBlockGenerated, where
 * EnvironmentMover lays the blocks out along z. ClearBlocks destroys the container's children and
 * empties the list; generating only ever appends.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;

public class EnvironmentController : MonoBehaviour {

	public GameObject environmentContainer;
	public float blockLength = 20f;
	public int blockToGenerate = 6;

	List<GameObject> blockPattern = new List<GameObject>();

	public void ClearBlocks() {
		if (Application.isPlaying) {
			// In play mode Destroy takes effect at the end of the frame, so the loop can walk the
			// live child list.
			foreach (Transform child in environmentContainer.transform) {
				GameObject.Destroy (child.gameObject);
			}
		} else {
			// In the editor DestroyImmediate removes each child during the loop, so the children
			// are copied to an array first.
			Transform[] childs = environmentContainer.transform.Cast<Transform> ().ToArray ();
			foreach (var child in childs) {
				GameObject.DestroyImmediate (child.gameObject);
			}
		}
		blockPattern.Clear ();
	}

	public void GenerateBlockPattern(string theme) {
		List<GameObject> prefabs = new List<GameObject>();
		string prefabNames = string.Empty;
		switch (theme)
		{
		// Both spellings select the hill block set.
		case "hill":
		case "hills":
			prefabNames = "Hill_1,Hill_2,Hill_3,Hill_4,Hill_5";
			break;
		case "volcano":
			prefabNames = "Volcano_01,Volcano_02,Volcano_03,Volcano_04,Volcano_05";
			break;
		case "town":
			prefabNames = "Town_1,Town_2,Town_3,Town_4,Town_5";
			break;
		case "castle":
			prefabNames = "Castle_1,Castle_2,Castle_3,Castle_4,Castle_5";
			break;
		default:
			ConsoleLog.LogWarning("Theme does NOT exist");
			break;
		}

		List<string> prefabsToLoad = prefabNames.Split (',').ToList ();
		for (int i = 0; i < prefabsToLoad.Count; i++) {
			prefabs.Add(Singleton<PrefabManager>.Instance.GetPrefabReferenceByName(prefabsToLoad[i]));
		}

		for (int i = 0; i < prefabs.Count; i++) {
			// Null prefab references are skipped, so fewer than five blocks can be created.
			if(prefabs[i] == null) continue;
			
			GameObject block = Instantiate (prefabs[i]);
			block.transform.parent = environmentContainer.transform;
			block.transform.localPosition = Vector3.zero;
			
			blockPattern.Add(block);
		}

		if (OnBlockGenerated != null)
			OnBlockGenerated (this);
	}

	public List<GameObject> GetBlocks() {
		return blockPattern;
	}

	public event BlockGeneratedHandler OnBlockGenerated;
  	public delegate void BlockGeneratedHandler(EnvironmentController sender);
}

[Serializable]
public class ThemePatternPrefabs {
	public string theme;
	public List<GameObject> prefabs;
}

/*
 * Shows character models through camera rigs loaded from Resources. Each rig is created once and
 * cached on the singleton. Every request clears the rig's previous children before CreateModel
 * instantiates the named prefab in front of it. A UI item prefab is also placed under the caller's
 * container at unit scale and the local origin. The normal and evolve views use separate rigs, so
 * clearing one leaves the other's model in place.
 */
using UnityEngine;
using UnityEngine.UI;

public class ModelManager : Singleton<ModelManager>
{
	private GameObject modelCamera;
    private GameObject evolveModelCamera;

    public ModelManager()
	{
	}

    public GameObject Get3DModel(GameObject container, string src)
    {
        if (Singleton<ModelManager>.Instance.modelCamera == null)
        {
            Singleton<ModelManager>.Instance.modelCamera = Instantiate(Resources.Load("modelCamera")) as GameObject;
        }

        //remove all previous models
        foreach (Transform child in modelCamera.transform)
        {
            // Destroy is deferred to the end of the frame, so old children still exist while the
            // new model is added.
            Destroy(child.gameObject);
        }

        GameObject model = CreateModel(modelCamera, src);
        GameObject cModelItem = Instantiate(Resources.Load("3DModelItem")) as GameObject;
        cModelItem.transform.parent = container.transform;
        cModelItem.GetComponent<AspectRatioFitter>().enabled = true;

        //reset transform
        cModelItem.transform.localScale = Vector3.one;
        cModelItem.transform.localPosition = Vector3.zero;

        // Returns the 3D model rather than the UI item, and null when the prefab lookup fails.
        return model;
    }

    public GameObject GetEvolved3DModel(GameObject container, string charID)
    {
        if (Singleton<ModelManager>.Instance.evolveModelCamera == null)
        {
            Singleton<ModelManager>.Instance.evolveModelCamera = Instantiate(Resources.Load("EvolveModelCamera")) as GameObject;
        }

        //remove all previous models
        foreach (Transform child in evolveModelCamera.transform)
        {
            Destroy(child.gameObject);
        }

        GameObject model = CreateModel(evolveModelCamera, charID);
        GameObject cModelItem = Instantiate(Resources.Load("3DEvolveModelItem")) as GameObject;
        cModelItem.transform.parent = container.transform;
        cModelItem.GetComponent<AspectRatioFitter>().enabled = true;

        //reset transform
        cModelItem.transform.localScale = Vector3.one;
        cModelItem.transform.localPosition = Vector3.zero;

        return model;
    }

    public GameObject CreateModel(GameObject camera, string src)
    {
        GameObject cModelInstance = null;
        GameObject cModelPrefab = Singleton<PrefabManager>.Instance.GetPrefabReferenceByName(src);
        if (cModelPrefab != null)
        {
            cModelInstance = Instantiate(cModelPrefab);
            cModelInstance.name = src;
            if (camera != null)
            {
                cModelInstance.transform.parent = camera.transform;
                // Places the model 1.5 units below the camera and 7 units along z, so a camera at
                // (0, 2, 0) puts it at (0, 0.5, 7). Without a camera the model keeps the prefab's
                // own position and stays unparented.
                cModelInstance.transform.position = new Vector3(camera.transform.position.x, camera.transform.position.y - 1.5f, camera.transform.position.z + 7f);
            }
        }
        else
        {
            ConsoleLog.LogWarning("Model does not exist: " + src);
            return cModelInstance;
        }
        return cModelInstance;
    }

}

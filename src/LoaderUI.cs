using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

//Class describes the rotating image in loader
public class LoaderUI : MonoBehaviour
{
   // this prefab
   public static LoaderUI Init(Transform parent)
   {
      // Creates a copy from the stored template named "LoaderUI" under parent.
      return Util.CreatePrefab<LoaderUI>("LoaderUI", parent);
   }
   
   //loading image
   public Image loaderImage;
   //set rotation speed
   public float speedRotation;

   //Rotate loaderImage
   private void Update()
   {
      // Scaling by deltaTime makes speedRotation degrees per second, independent of frame rate.
      loaderImage.rectTransform.Rotate(new Vector3(0, 0, speedRotation * Time.deltaTime));
   }
}

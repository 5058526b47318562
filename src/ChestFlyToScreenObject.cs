/*
 * Flies a chest object from the world to a UI target once its reward is collected, then destroys
 * both itself and the chest. The chest unit must be assigned before Awake subscribes to its event,
 * and Init must supply the moving object and target before the event fires. On collection the
 * target becomes a point in camera-local space, and a coroutine eases the object there while
 * shrinking it.
 */
using DG.Tweening;
using UnityEngine;
using System.Collections;

public class ChestFlyToScreenObject : MonoBehaviour
{
    public ChestUnit chestUnit;

    private Camera mainCamera;

    private Vector3 targetLocalPosition;

    private GameObject movingObject;
    private GameObject flyTarget;
    
    private float scaleDuration = 0.3f;
    private float durationX = 0.3f;
    private float durationY = 0.1f;
    private float durationZ = 0.3f;
    private Vector3 targetScale = new Vector3(0.2f, 0.2f, 0.2f); 

    private void Awake()
    {
        this.chestUnit.OnRewardCollected += this.OnRewardCollected;
        this.mainCamera = Camera.main;
    }

    public void Init(GameObject staticChest, GameObject flyTarget)
    {
        this.movingObject = staticChest;
        this.flyTarget = flyTarget;
    }

    private void OnDestroy()
    {
        this.chestUnit.OnRewardCollected -= this.OnRewardCollected;
    }

    public void OnRewardCollected(ChestUnit sender)
    {
        Destroy(chestUnit.effectNode);
        this.targetLocalPosition = this.getTargetPositionInCameraLocal();
        // Parenting to the camera while keeping the world position lets the flight run in
        // camera-local space, so it stays on target even if the camera moves.
        this.movingObject.transform.SetParent(this.mainCamera.transform, true);
        StartCoroutine(FlyingRoutine());
    }

    private Vector3 getTargetPositionInCameraLocal()
    {
        // The UI target's position is read as a screen point and projected to the chest's current
        // depth.
        Vector3 targetWorldPosition = this.GetWorldPositionFromUI(this.flyTarget.transform.position, this.movingObject.transform.position.z);;
        Vector3 targetLocalPosition = this.mainCamera.transform.InverseTransformPoint(targetWorldPosition);
        return targetLocalPosition;
    }

    private Vector3 GetWorldPositionFromUI(Vector3 uiPosition, float worldZ)
    {
       Ray ray = Camera.main.ScreenPointToRay(uiPosition);
       return ray.GetPoint(worldZ - ray.origin.z);
    }

    private IEnumerator FlyingRoutine()
    {
        Vector3 diff = movingObject.transform.localPosition - targetLocalPosition;
        // Unscaled time keeps the flight going while the game's time scale is zero. The flight
        // stops once the squared distance is at most 0.00001, which is about 0.003 units.
        while (diff.sqrMagnitude > 0.00001f)
        {
            Vector3 currentPosition = movingObject.transform.localPosition;
            
            // Each frame covers a fixed share of the remaining gap, so the motion slows near the
            // end. At 60 fps, X moves about 0.0167/0.3 ≈ 5.6% of the way each frame and Y about
            // 17%, so Y settles first.
            float newX = Mathf.Lerp(currentPosition.x, targetLocalPosition.x, Time.unscaledDeltaTime / durationX);
            float newY = Mathf.Lerp(currentPosition.y, targetLocalPosition.y, Time.unscaledDeltaTime / durationY);
            float newZ = Mathf.Lerp(currentPosition.z, targetLocalPosition.z, Time.unscaledDeltaTime / durationZ);
            
            Vector3 newPosition = new Vector3(newX, newY, newZ);

            movingObject.transform.localPosition = newPosition;
            diff = newPosition - targetLocalPosition;

            Vector3 newScale = Vector3.Lerp(movingObject.transform.localScale, targetScale, Time.unscaledDeltaTime / scaleDuration); 
            movingObject.transform.localScale = newScale;
            
            yield return null;
        }

        Destroy(this.gameObject);
        Destroy(movingObject);
    }
}

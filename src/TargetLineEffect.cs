/*
 * Stretches and tilts a line texture toward a target point by scaling its z with the distance and
 * rotating it away from the rotation saved in Awake.
 */
using UnityEngine;

public class TargetLineEffect : MonoBehaviour {

    private Quaternion initialRotation;
    public float lineLength = 8.13f; // 라인 텍스쳐 길이 (스케일 1,1,1일때 액션 포인트 노란부분 부터 red 빨간라인 끝까지 길이)
    private float yRotationRange = 20f;

    void Awake() {
        this.initialRotation = this.transform.localRotation;
    }

    // 설정한 위치로 가리킴
    public void PointAtPosition(Vector3 target, float curve) {

        // 텍스처 크기 조정
        var diff = target.z - this.transform.position.z;
        var scale = this.transform.localScale;
        scale.z = diff / this.lineLength;
        this.transform.localScale = scale;

        //라인 방향 조정
        this.transform.localRotation = this.initialRotation;
        // A curve of 0 gives +20 degrees, 0.5 gives 0 and 1 gives -20; resetting to the saved
        // rotation first keeps the tilts from adding up.
        float rotatedAngle = Mathf.Lerp(this.yRotationRange, -this.yRotationRange, curve);
        this.transform.Rotate(Vector3.forward, rotatedAngle);
    }
}

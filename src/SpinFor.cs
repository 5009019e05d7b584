/*
 * Spins the object's local rotation each frame by SpinSpeed degrees per second while enabled,
 * ramping speed up from zero, for Duration seconds or without end when loop is set, and then
 * disables itself. Each enable records the current rotation and restarts the timer, and
 * ResetToBeginning returns to that recorded rotation.
 */
using UnityEngine;
using System.Collections;

public class SpinFor : MonoBehaviour {

    public float Duration = 1f;
    public bool loop;
    public float AccelDuration;
    public Vector3 SpinSpeed;
    private float _lerpStartTime;
    private Quaternion StartRot;
    private void OnEnable() {
        StartRot = transform.localRotation;
        _lerpStartTime = Time.time;
        StartCoroutine(Spin());
    }
    public void ResetToBeginning() {
        transform.localRotation = StartRot;
    }
    IEnumerator Spin() {
        float Perc = 0f;
        float accel = 0f;
        float accelPerc = 0f;
        while (Perc < Duration || loop) {
            float timeSinceStarted = Time.time - _lerpStartTime;
            Perc = timeSinceStarted/Duration;
            accelPerc = timeSinceStarted/AccelDuration;
            // The step size itself grows with time. With AccelDuration 2, the step is 0.25 at 0.5
            // s, so accel reaches 1 within a few frames once enough time has passed.
            accel = Mathf.MoveTowards(accel,1,accelPerc);
            transform.localEulerAngles += new Vector3(SpinSpeed.x * accel, SpinSpeed.y * accel, SpinSpeed.z * accel) * Time.deltaTime;
            yield return null;
        }
        // Disabling ends the run. Enabling again goes back through OnEnable, which starts from
        // whatever rotation the object has by then.
        enabled = false;
    }
}

using UniRx;
using UnityEngine;

/// <summary>
/// Keeps the camera on its target, offset, with the ground art under it, and zooms out with the
/// target's share of its top speed, for a while after a missile is shot and with the height of a
/// jump. Stop holds the camera where it is.
/// </summary>
[RequireComponent(typeof(Camera))]
public class CameraManager : MonoBehaviour
{
    /// <summary>How far the hole camera sits above this one; holes are drawn that much higher.</summary>
    public float holeCamOffsetPositiony;

    [SerializeField]
    private Vector2 offset = new Vector2(5f, 0f);
    [SerializeField]
    private float orthographicSize = 10f;
    [SerializeField]
    private float speedZoomOutSize = 2f;
    [SerializeField]
    private float missileZoomOutSize = 3f;
    [SerializeField]
    private float missileZoomOutDuration = 2f;
    [SerializeField]
    private float jumpZoomOutSize = 3f;

    private Camera myCamera;
    private Transform target;
    private Transform ground;
    private ReactiveProperty<float> currentSpeed;
    private ReactiveProperty<float> maxSpeed;
    private float missileZoomOutEndTime = float.NegativeInfinity;
    private float jumpRatio;
    private bool isStopped;

    private void Awake()
    {
        myCamera = GetComponent<Camera>();
    }

    public void SetTarget(Transform target, Transform ground, ReactiveProperty<float> currentSpeed, ReactiveProperty<float> maxSpeed)
    {
        this.target = target;
        this.ground = ground;
        this.currentSpeed = currentSpeed;
        this.maxSpeed = maxSpeed;
    }

    /// <summary>
    /// Zooms out for missileZoomOutDuration from now.
    /// </summary>
    public void MissileZoomOut()
    {
        missileZoomOutEndTime = Time.time + missileZoomOutDuration;
    }

    /// <param name="ratio">the jump's height, 0 on the ground to 1</param>
    public void JumpZoomOut(float ratio)
    {
        jumpRatio = ratio;
    }

    public void Stop()
    {
        isStopped = true;
    }

    private void LateUpdate()
    {
        if (target == null || isStopped)
        {
            return;
        }
        transform.position = new Vector3(target.position.x + offset.x, target.position.y + offset.y, transform.position.z);
        ground.SetXPos(transform.position.x);

        var speedRatio = maxSpeed.Value > 0f ? Mathf.Clamp01(currentSpeed.Value / maxSpeed.Value) : 0f;
        myCamera.orthographicSize = orthographicSize + speedZoomOutSize * speedRatio + jumpZoomOutSize * jumpRatio
            + (Time.time < missileZoomOutEndTime ? missileZoomOutSize : 0f);
    }
}

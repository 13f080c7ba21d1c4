using UnityEngine;

/// <summary>
/// Orbits the camera around the target about the world up axis, speed in degrees per second.
/// </summary>
public class RotateAround : MonoBehaviour
{
    public Transform target;
    public float speed = 5.0f;

    void Update()
    {
        if (target == null)
            return;
        // Position and view turn together, so SetDistance and LookAtTarget keep the new angle.
        Quaternion turn = Quaternion.AngleAxis(speed * Time.deltaTime, Vector3.up);
        transform.position = target.position + turn * (transform.position - target.position);
        transform.rotation = turn * transform.rotation;
    }
}

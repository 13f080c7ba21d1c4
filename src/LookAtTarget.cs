using UnityEngine;

/// <summary>
/// Aims the camera at the target every frame, after it has moved.
/// </summary>
public class LookAtTarget : MonoBehaviour
{
    public Transform target;

    void LateUpdate()
    {
        if (target == null)
            return;
        transform.LookAt(target.position, Vector3.up);
    }
}

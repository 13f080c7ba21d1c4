using UnityEngine;

/// <summary>
/// Keeps the camera Distance units from the target, along the direction it is looking.
/// </summary>
public class SetDistance : MonoBehaviour
{
    public Transform target;
    public float Distance = 25.0f;

    void LateUpdate()
    {
        if (target == null)
            return;
        transform.position = target.position - transform.forward * Distance;
    }
}

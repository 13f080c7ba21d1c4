using System;
using UnityEngine;

/// <summary>
/// Moves the menu camera to one of its poses (0 = map view, 1 = character view) and calls
/// transitionDone when the move ends.
/// </summary>
public class CameraTransition : MonoBehaviour
{
    public Transform[] poses;
    public float duration = 1.0f;
    public Action transitionDone;

    private Transform _pose;
    private Vector3 _fromPosition;
    private Quaternion _fromRotation;
    private float _time;

    /// <summary>
    /// Starts the move; transitionDone is called from Update when it ends, even if the camera is
    /// already at the pose.
    /// </summary>
    public void SetTarget(int index)
    {
        _pose = poses[index];
        _fromPosition = transform.position;
        _fromRotation = transform.rotation;
        _time = 0.0f;
    }

    void Update()
    {
        if (_pose == null)
            return;
        _time += Time.deltaTime;
        float t = Mathf.Clamp01(_time / duration);
        transform.position = Vector3.Lerp(_fromPosition, _pose.position, t);
        transform.rotation = Quaternion.Slerp(_fromRotation, _pose.rotation, t);
        if (t >= 1.0f)
        {
            _pose = null;
            if (transitionDone != null)
                transitionDone();
        }
    }
}

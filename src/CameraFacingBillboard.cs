/*
 * Each frame rotates the object to share the main camera's orientation, so it always faces the
 * view.
 */
using UnityEngine;

public class CameraFacingBillboard : MonoBehaviour
{

    private Camera m_Camera;

    void Start()
    {
        m_Camera = Camera.main;
    }

    void Update()
    {
        transform.LookAt(transform.position + m_Camera.transform.rotation * Vector3.forward,
            m_Camera.transform.rotation * Vector3.up);
    }
}

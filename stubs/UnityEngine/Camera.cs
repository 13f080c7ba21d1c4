// Plain stand-in for the Unity engine: the camera (a perspective projection, no rendering) and the screen.
using System;

namespace UnityEngine
{
    /// <summary>
    /// A camera looking along its transform's forward, with a vertical field of view in degrees over
    /// a Screen-sized view. Viewport points run 0..1 from the bottom left; z is the distance along forward.
    /// </summary>
    public class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;

        /// <summary>The first enabled camera on an active object tagged "MainCamera", or null.</summary>
        public static Camera main
        {
            get
            {
                foreach (Camera camera in FindObjectsOfType<Camera>())
                {
                    if (camera.enabled && camera.gameObject.tag == "MainCamera")
                    {
                        return camera;
                    }
                }
                return null;
            }
        }

        /// <summary>The ray from the camera through a screen point (pixels, from the bottom left).</summary>
        public Ray ScreenPointToRay(Vector3 pos)
        {
            Vector3 local = ViewportToLocal(pos.x / Screen.width, pos.y / Screen.height, 1f);
            return new Ray(transform.position, transform.rotation * local);
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            if (Math.Abs(local.z) < 1e-6f)
            {
                return new Vector3(0.5f, 0.5f, local.z);
            }
            Vector3 unit = ViewportToLocal(1f, 1f, local.z) - ViewportToLocal(0f, 0f, local.z);
            return new Vector3(0.5f + local.x / unit.x, 0.5f + local.y / unit.y, local.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            return transform.position + transform.rotation * ViewportToLocal(position.x, position.y, position.z);
        }

        /// <summary>The camera-space point at viewport (x, y) and distance z.</summary>
        Vector3 ViewportToLocal(float x, float y, float z)
        {
            float halfHeight = z * (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            float halfWidth = halfHeight * Screen.width / Screen.height;
            return new Vector3((x - 0.5f) * 2f * halfWidth, (y - 0.5f) * 2f * halfHeight, z);
        }
    }

    /// <summary>The screen: 1280 by 720 pixels.</summary>
    public static class Screen
    {
        public static int width { get { return 1280; } }

        public static int height { get { return 720; } }
    }
}

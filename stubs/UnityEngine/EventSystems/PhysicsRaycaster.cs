// Plain stand-in for the Unity engine: the event system's raycaster against colliders.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    /// <summary>Finds the colliders under a screen position, through Camera.main.</summary>
    public class PhysicsRaycaster : UIBehaviour
    {
        /// <summary>Appends every collider hit along the camera ray through eventData.position, nearest first.</summary>
        public void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            Camera camera = Camera.main;
            if (camera == null)
            {
                return;
            }
            Ray ray = camera.ScreenPointToRay(new Vector3(eventData.position.x, eventData.position.y, 0f));
            foreach (RaycastHit hit in Physics.RaycastAll(ray, float.PositiveInfinity, ~0))
            {
                resultAppendList.Add(new RaycastResult { gameObject = hit.collider.gameObject, worldPosition = hit.point });
            }
        }
    }
}

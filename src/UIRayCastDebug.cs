/*
 * Shows which UI element and which 3D object lie under the mouse, as two labels at the screen's
 * bottom-left. Update re-collects every GraphicRaycaster and PhysicsRaycaster. The two helpers
 * then raycast from the mouse with those arrays and return the text that OnGUI draws.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIRayCastDebug : MonoBehaviour {

    /// <summary>
    /// Casters for UI Texts
    /// </summary>
    private GraphicRaycaster[] casters;

    /// <summary>
    /// Casters for 3D GameObjects
    /// </summary>
    private PhysicsRaycaster[] castersP;

    /// <summary>
    /// The label rectangle.
    /// </summary>
    private Rect labelRect;

    /// <summary>
    /// The screen Position.
    /// </summary>
    public Vector2 Position;

    /// <summary>
    /// The size of the label.
    /// </summary>
    private Vector2 Size;

    /// <summary>
    /// These stay empty until the first Update, so OnGUI draws blank labels before then.
    /// </summary>
    private string overUI = string.Empty;
    private string overGO = string.Empty;

    private float t = 2.0f;

    // Use this for initialization
    public void Start () {
        // Each label is 400 by 20 pixels; the 20 matches the step OnGUI uses to stack the two
        // labels.
        Size.x = 400;
        Size.y = 20;
    }

    private void OnGUI()
    {
        // GUI coordinates start at the top, so height minus 20 puts the UI label on the bottom
        // row; on a 1080-pixel screen it sits at y 1060.
        Position.y = Screen.height - 20;
        Position.x = 0;
        labelRect = new Rect(Position, Size);
        GUI.Label(labelRect, overUI);

        // Moves up one label height, so the object label sits just above it, at y 1040 in that
        // example.
        Position.y -= 20;
        labelRect = new Rect(Position, Size);
        GUI.Label(labelRect, overGO);
    }

    // Update is called once per frame
    public void Update () {
        // Searched again every frame, so raycasters added or removed at runtime are picked up.
        casters = Object.FindObjectsOfType<GraphicRaycaster>();
        castersP = Object.FindObjectsOfType<PhysicsRaycaster>();

        overUI = IsPointerOverUIObject(Input.mousePosition);
        overGO = IsPointerOverGameObject(Input.mousePosition);
    }

    private string IsPointerOverUIObject(Vector2 screenPosition)
    {
        PointerEventData eventDataCurrentPosition = new PointerEventData(EventSystem.current);
        eventDataCurrentPosition.position = screenPosition;

        for (int i = 0; i < casters.Length; i++)
        {
            GraphicRaycaster gRaycast = casters[i];
            List<RaycastResult> results = new List<RaycastResult>();
            gRaycast.Raycast(eventDataCurrentPosition, results);

            if (results.Count > 0)
            {
                for (int j = 0; j < results.Count; j ++)
                {
                    // Returns on the first result, so the text names the top hit of the earliest
                    // caster that has any hits.
                    return "GameOject: [" + results[j].gameObject.name + "]";
                }
            }
        }
        // Reached when no caster reports a hit, including when no casters exist.
        return "None";        
    }

    private string IsPointerOverGameObject(Vector2 screenPosition)
    {
        PointerEventData eventDataCurrentPosition = new PointerEventData(EventSystem.current);
        eventDataCurrentPosition.position = screenPosition;

        for (int i = 0; i < castersP.Length; i++)
        {
            PhysicsRaycaster gRaycast = castersP[i];
            List<RaycastResult> results = new List<RaycastResult>();
            gRaycast.Raycast(eventDataCurrentPosition, results);

            if (results.Count > 0)
            {
                for (int j = 0; j < results.Count; j++)
                {
                    // Same first-hit rule as the UI helper, applied to the physics raycasters.
                    return "GameOject: [" + results[j].gameObject.name + "]";
                }
            }
        }
        return "None";
    }
}

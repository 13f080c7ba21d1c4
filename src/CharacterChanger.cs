using UnityEngine;
using UnityEngine.EventSystems;
using BranoRix.Utilities;

/// <summary>
/// Takes care of finding the character and accessories in teh original menu. 
/// </summary>
public class CharacterChanger : MonoBehaviour, IDragHandler
{
    //private variables
    private GameObject currentModel;
    private string currentCharacter = string.Empty;

    public void Start()
    {
        SetCharacter("Blobsy");
    }

    /// <summary>
    ///  Gets the Character and slapsittogether
    /// </summary>
    /// <param name="characterID"></param> The characterID that you want to spawn
    public void SetCharacter(string characterID)
    {
        // Asking for the current ID again does nothing, so the model is not rebuilt and the
        // colours are not reapplied.
        if (characterID != currentCharacter)
        {
            if(currentModel != null) { Destroy(currentModel); }

            currentCharacter = characterID;

            //load prefab based on property map
            RalraRix.Data.PropertyMap characterMap = SlimeTools.DataTool["Characters", characterID];
            string name = characterMap.GetProperty<string>("EditorID");
            GameObject model = (GameObject) Resources.Load("Characters/" + name);

            // With no prefab, no accessories or colours are applied.
            if (model == null) { Logger.Log(Logger.Channel.Pasi, "Prefab could not be loaded"); return; }

            currentModel = Instantiate(model, this.transform.position, Quaternion.identity);
            // Parenting to this object lets OnDrag turn the model by rotating this transform. The
            // world position from Instantiate is kept.
            currentModel.transform.SetParent(this.transform);

            //Putting accessories on there
            string hat = characterMap.GetProperty<string>("Hat");
            if(hat != null && hat != string.Empty)
            {
                SetAccessory("Blobsy Gizmo Hat", "Hats", hat);
            }
            string mouth = characterMap.GetProperty<string>("Mouth");
            if (mouth != null && mouth != string.Empty)
            {
                SetAccessory("Blobsy Dummy Mouth Accessory", "Mouth", mouth);
            }
            string glasses = characterMap.GetProperty<string>("Glasses");
            if (glasses != null && glasses != string.Empty)
            {
                SetAccessory("Bloby Dummy Glasses", "Glasses", glasses);
            }

            //coloring
            string rawColor = characterMap.GetProperty<string>("ColorHex");
            string rawTint = characterMap.GetProperty<string>("TintHex");

            Color color;
            Color tint = Color.white;

            if(rawColor != null && rawColor != string.Empty)
            {
                color = ColorUtilities.HexToColor(rawColor);
            }
            else
            {
                // This colour is used when the table gives no ColorHex. The tint stays white when
                // there is no TintHex.
                color = ColorUtilities.HexToColor("00CAFFFF");
            }

            if(rawTint != null && rawTint != string.Empty)
            {
                tint = ColorUtilities.HexToColor(rawTint);
            }

            SetColors(color, tint);
        }
    }

    /// <summary>
    /// Sets the colors for the main title body 
    /// </summary>
    /// <param name="color"> The main color, written to the "_Tint" property </param>
    /// <param name="rim"> The rim or tint color, written to the "_Color" property </param>
    public void SetColors(Color color, Color rim)
    {
        // The model must already be spawned. Renderer.material gives this renderer its own
        // material copy, so other users of the shared material keep their colours.
        SkinnedMeshRenderer rend = FindUtilities.SearchHierarchyForComponent<SkinnedMeshRenderer>(currentModel.transform, "blobsy");
        if (rend)
        {
            rend.material.SetColor("_Tint", color);
            rend.material.SetColor("_Color", rim);
        }
        else
        {
            Logger.LogWarning(Logger.Channel.Pasi, "No skinnedmeshrenderer in blobsy model found");
        }
    }

    /// <summary>
    /// Helper component to spawn in hats, mouths and glasses
    /// </summary>
    /// <param name="Bone"> The bone or anchor point</param>
    /// <param name="folder"> Which folder under Resources/Accessories </param> "Hat" for example 
    /// <param name="EditorID"> The actual name of the prefab </param> "GenericHat1"
    public void SetAccessory(string Bone, string folder, string EditorID)
    {
        Transform trans = FindUtilities.SearchHierarchyForTransform(currentModel.transform, Bone);

        string pathName = "Accessories/" + folder + "/" + EditorID;
        GameObject prefab = (GameObject)Resources.Load(pathName);

        // A missing prefab or bone only skips this accessory, and the rest of the character still
        // loads.
        if (!prefab) { Logger.Log(Logger.Channel.Pasi, "Prefab is null: " + pathName); return;}
        if(trans == null) { Logger.Log(Logger.Channel.Pasi, "transform not found"); return; }

        GameObject inst = Instantiate(prefab, trans.position, Quaternion.identity);
        inst.transform.SetParent(trans);
        // Zero local position and rotation put the accessory exactly on the bone, so it follows
        // the bone's movement.
        inst.transform.localPosition = Vector3.zero;
        inst.transform.localRotation = Quaternion.identity;
        Logger.Log(Logger.Channel.Pasi, "Spawned the " + pathName);
    }

    /// <summary>
    /// Where drag input is recieved for rotating the model
    /// </summary>
    /// <param name="eventData"></param>
    public void OnDrag(PointerEventData eventData)
    {
        // Horizontal drag in pixels maps to degrees around world Y. A 30-pixel drag to the right
        // applies -30 degrees.
        transform.Rotate(0, -eventData.delta.x, 0, Space.World);
    }
}

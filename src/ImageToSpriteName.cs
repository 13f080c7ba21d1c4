/*
 * Serializable pairing of a UI Image with a sprite name and atlas string.
 */
using UnityEngine.UI;

[System.Serializable]
public struct ImageToSpriteName
{
    public Image image;
    public string name;
    public string atlas;
}

using System.IO;
using RalraRix.Data;
using UnityEngine;

/// <summary>
/// The player's save: one PropertyMap, loaded at creation from persistentDataPath/PlayerData.txt
/// and written back as JSON text by Save. The game manager keeps its state in the same map.
/// </summary>
public class PlayerData
{
    private PropertyMap _properties = new PropertyMap();
    public PropertyMap Properties
    {
        get { return _properties; }
    }

    public PlayerData()
    {
        MiniJSON.JSON js;
        // A missing or empty file leaves the map empty, so the menu asks for a nickname.
        if (new DAO().LoadJSONObject(FilePath, out js))
        {
            _properties = (PropertyMap)js;
        }
    }

    public void Save()
    {
        MiniJSON.JSON js = (MiniJSON.JSON)_properties;
        new DAO().SaveJSONString(FilePath, js.serialized);
    }

    private static string FilePath
    {
        get { return Path.Combine(Application.persistentDataPath, "PlayerData.txt"); }
    }
}

using UnityEngine;

/// <summary>
/// The game's services, each made on first use: the data tables, the player data, the game
/// manager on top of it, the instance and atlas managers, and the UI manager that keeps the
/// generic windows across scenes.
/// </summary>
public static class SlimeTools
{
    private static DataTool _dataTool;
    private static PlayerData _playerData;
    private static GameManager _gm;
    private static InstanceManager _im;
    private static AtlasManager _atlas;
    private static UIManager _ui;

    public static DataTool DataTool
    {
        get
        {
            if (_dataTool == null)
                _dataTool = new DataTool();
            return _dataTool;
        }
    }

    public static PlayerData PlayerData
    {
        get
        {
            if (_playerData == null)
                _playerData = new PlayerData();
            return _playerData;
        }
    }

    public static GameManager GM
    {
        get
        {
            if (_gm == null)
            {
                _gm = new GameManager(PlayerData);
                // SettingsWindow applies the saved sound volume only once its Start runs, so it
                // is applied here too, on the same curve.
                AudioListener.volume = Mathf.Pow(Mathf.Clamp01(_gm.SoundVolume), 1.0f / Mathf.Log(10f, 4f));
            }
            return _gm;
        }
    }

    public static InstanceManager IM
    {
        get
        {
            if (_im == null)
                _im = new InstanceManager();
            return _im;
        }
    }

    public static AtlasManager Atlas
    {
        get
        {
            if (_atlas == null)
                _atlas = new AtlasManager();
            return _atlas;
        }
    }

    /// <summary>
    /// Built again if it has been destroyed. The windows go under its first child, a Canvas.
    /// </summary>
    public static UIManager UI
    {
        get
        {
            if (_ui == null)
            {
                GameObject go = new GameObject("UIManager");
                GameObject canvas = new GameObject("Canvas");
                canvas.AddComponent<Canvas>();
                canvas.transform.SetParent(go.transform, false);
                Object.DontDestroyOnLoad(go);
                _ui = go.AddComponent<UIManager>();
                _ui.AddGenericWindows();
            }
            return _ui;
        }
    }
}

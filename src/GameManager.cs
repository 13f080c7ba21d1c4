using System;
using RalraRix.Data;

/// <summary>
/// Blobsies, endless high score, selected character, unlocks, tutorial flags and volumes. All are
/// kept in the player data's properties, so PlayerData.Save writes them; only the volumes save
/// themselves. Attached observers get BLOBCOUNT_UPDATE when the blob count changes.
/// </summary>
public class GameManager : ISubject<GameEventArgs>
{
    private PlayerData _data;

    public GameManager(PlayerData data)
    {
        _data = data;
        PropertyMap properties = data.Properties;
        // A new save starts with Blobsy unlocked and selected and both volumes full.
        if (!properties.ContainsKey("SelectedCharacter"))
            properties["SelectedCharacter"].Value = "Blobsy";
        if (!(properties["Unlocks"].Value is MiniJSON.JSON))
        {
            MiniJSON.JSON unlocks = new MiniJSON.JSON();
            unlocks["Blobsy"] = true;
            properties["Unlocks"].Value = unlocks;
        }
        if (!(properties["TutorialFlags"].Value is MiniJSON.JSON))
            properties["TutorialFlags"].Value = new MiniJSON.JSON();
        if (!properties.ContainsKey("MusicVolume"))
            properties["MusicVolume"].Value = 1.0f;
        if (!properties.ContainsKey("SoundVolume"))
            properties["SoundVolume"].Value = 1.0f;
    }

    public int Blobsies
    {
        get { return _data.Properties.GetProperty<int>("Blobsies"); }
    }

    public void AddBlobsies(int amount)
    {
        _data.Properties["Blobsies"].Value = Blobsies + amount;
        Notify(GameEvents.BLOBCOUNT_UPDATE);
    }

    /// <summary>
    /// Takes the amount only when there are enough Blobsies; otherwise nothing changes.
    /// </summary>
    public bool ConsumeBlobsies(int amount)
    {
        if (Blobsies < amount)
            return false;
        _data.Properties["Blobsies"].Value = Blobsies - amount;
        Notify(GameEvents.BLOBCOUNT_UPDATE);
        return true;
    }

    public int EndlessHighScore
    {
        get { return _data.Properties.GetProperty<int>("EndlessHighScore"); }
        set { _data.Properties["EndlessHighScore"].Value = value; }
    }

    public string SelectedCharacter
    {
        get { return _data.Properties.GetProperty<string>("SelectedCharacter"); }
    }

    public void SetCharacter(string characterID)
    {
        _data.Properties["SelectedCharacter"].Value = characterID;
    }

    /// <summary>
    /// Character IDs as keys; a present key means unlocked.
    /// </summary>
    public MiniJSON.JSON Unlocks
    {
        get { return _data.Properties.GetProperty<MiniJSON.JSON>("Unlocks"); }
    }

    /// <summary>
    /// Tutorial IDs as keys; a present key means that tutorial was shown.
    /// </summary>
    public MiniJSON.JSON TutorialFlags
    {
        get { return _data.Properties.GetProperty<MiniJSON.JSON>("TutorialFlags"); }
    }

    public float MusicVolume
    {
        get { return _data.Properties.GetProperty<float>("MusicVolume"); }
        set
        {
            _data.Properties["MusicVolume"].Value = value;
            _data.Save();
        }
    }

    public float SoundVolume
    {
        get { return _data.Properties.GetProperty<float>("SoundVolume"); }
        set
        {
            _data.Properties["SoundVolume"].Value = value;
            _data.Save();
        }
    }

    public void Attach(IObserver<GameEventArgs> observer)
    {
        Events += observer.HandleEvent;
    }

    public void Detach(IObserver<GameEventArgs> observer)
    {
        Events -= observer.HandleEvent;
    }

    public event EventHandler<GameEventArgs> Events;

    private void Notify(GameEvents eventType)
    {
        if (Events != null)
            Events(this, new GameEventArgs(eventType));
    }
}

/*
 * Drives the in-game HUD: it starts background music, caches the score, wave, health, special and
 * weapon widgets, and updates them from the current GameSession. As an observer of player events,
 * on GAME_OVER it zooms the main camera out and starts a coroutine. The coroutine waits five
 * seconds, totals score and blobsies, updates and saves the high score, and reports the result to
 * the DataTransfer backend once. It then shows the results window and restores the camera
 * distance. Start fills the widget fields, so the update methods depend on it having run.
 */
using Backend;
using BranoRix.Utilities;
using RalraRix.Data;
using RalraRix.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

public class GameScreenUI : MonoBehaviour, IObserver<PlayerEventArgs>
{
    public UIDialogWindow DialogW { get; private set; }

    private Text BlobCount;

    private Text Difficulty;
    private Slider HealthSlider;
    private Slider SpecialSlider;
    private Slider weaponSlider;
    public AudioClip music;

    private ResultsWindow2 results;
    private Image weaponIcon;
    /// <summary>
    /// Holds the camera distance saved at game over, which is written back after the results are
    /// shown.
    /// </summary>
    private float originalDist;
    private SetDistance setDist;

    public void Start()
    {
        //Start Music
        if (null != music)
        {
            // Reuses an existing MusicVolumeHook if the scene has one. Otherwise it spawns the
            // MusicPlayer prefab from Resources and plays the clip only if the spawned object
            // carries the component.
            MusicVolumeHook musicPlayer = FindObjectOfType<MusicVolumeHook>();
            if (null == musicPlayer)
            {
                //Create our MusicPlayer and add
                UnityEngine.Object musicObj = Resources.Load("SoundManager/MusicPlayer");
                GameObject spawnObj = Instantiate(musicObj) as GameObject;
                if (null != spawnObj)
                {
                    musicPlayer = spawnObj.GetComponent<MusicVolumeHook>();
                    if (musicPlayer)
                    {
                        musicPlayer.PlayClip(music);
                    }
                }
            }
            else
            {
                musicPlayer.PlayClip(music);
            }
        }

        // These fields are filled only here, so UpdateScore, UpdateHealth, UpdateSpecial and
        // SetWaveNumber depend on Start having run first.
        BlobCount = FindUtilities.SearchHierarchyForComponent<Text>(transform, "BlobCount");
        Difficulty = FindUtilities.SearchHierarchyForComponent<Text>(transform, "Difficulty");
        SpecialSlider = FindUtilities.SearchHierarchyForComponent<Slider>(transform, "PowerSlider");
        weaponSlider = FindUtilities.SearchHierarchyForComponent<Slider>(transform, "WeaponSlider");
        HealthSlider = FindUtilities.SearchHierarchyForComponent<Slider>(transform, "MassSlider");
        UpdateScore(GameSession.Current.Score);

        //Ugly hack to wire results screen
        var resultsW = InstantiateWindow("ResultsWindow2");
        results = resultsW.GetComponent<ResultsWindow2>();
    }

    /// <summary>
    /// Loads "UI/&lt;windowName&gt;" from Resources and clones it under the HUD's first child,
    /// keeping the prefab's local layout (worldPositionStays false). Returns the clone's
    /// WindowBase, or logs and returns null when nothing was loaded.
    /// </summary>
    public WindowBase InstantiateWindow(string windowName)
    {
        GameObject resultsPrefab = (GameObject)Resources.Load("UI/" + windowName);
        if (resultsPrefab)
        {
            // From here on the variable holds the clone, not the loaded asset.
            resultsPrefab = Instantiate(resultsPrefab);
        }
        if (resultsPrefab == null)
        {
            Logger.LogError(Logger.Channel.Bratenor, "Window '" + windowName + "' could not be instantiated");
            return null;
        }
        resultsPrefab.transform.SetParent(transform.GetChild(0), false);
        WindowBase wb = resultsPrefab.GetComponent<WindowBase>();
        return wb;
    }

    /// <summary>
    /// Fetches and sets the weapon info and icon to the HUD weapon button.
    /// </summary>
    /// <param name="weaponID"></param>
    public void SetWeaponButton(string weaponID)
    {
        // Listeners are added, not replaced, so calling this twice makes one click fire each
        // handler twice.
        Button wButton = FindUtilities.SearchHierarchyForComponent<Button>(transform, "WeaponChange");
        wButton.onClick.AddListener(GameSession.Current.Player.ToggleWeapon);

        Button bButton = FindUtilities.SearchHierarchyForComponent<Button>(transform, "BackButton");
        bButton.onClick.AddListener(GameSession.Current.ExitSessionPress);

        PropertyMap _props = SlimeTools.DataTool["WeaponData", weaponID];
        string icon = _props.GetProperty<string>("Icon");
        // An empty icon name leaves the sprite already on the button.
        if (icon != string.Empty)
        {
            Image weaponIcon = FindUtilities.SearchHierarchyForComponent<Image>(transform, "WeaponIcon");
            weaponIcon.sprite = SlimeTools.Atlas.GetSprite("Items", icon);
        }
    }

    /// <summary>
    /// Updates player's health on the HUD.
    /// </summary>
    public void UpdateHealth()
    {
        PlayerBehavior player = GameSession.Current.Player;
        // The slider receives the fraction, e.g. Health 30 of MaxHealth 120 gives 0.25.
        UpdateHealth((float)player.Health / player.MaxHealth);
    }

    /// <summary>
    /// Updates the player special status on the HUD.
    /// </summary>
    public void UpdateSpecial()
    {
        PlayerBehavior player = GameSession.Current.Player;
        // The same fraction drives both the power slider and the weapon slider.
        UpdateSpecial((float)player.Special / player.MaxSpecial);
    }

    public void HandleEvent(System.Object sender, PlayerEventArgs e)
    {
        // Only GAME_OVER is handled; other player events are ignored.
        switch (e.eventType)
        {
            case PlayerEvents.GAME_OVER:
                StartCoroutine(ShowResults());

                //Temporarily zoom out the camera
                if (!setDist)
                {
                    // SetDistance is looked up on the main camera once, then cached for later game
                    // overs.
                    setDist = Camera.main.gameObject.GetComponent<SetDistance>();
                }
                // The current distance is saved before zooming out so that ShowResults can restore
                // it after its delay.
                originalDist = setDist.Distance;
                setDist.Distance = 5;
                break;
        }
    }

    /// <summary>
    /// Adds a small delay and show results depending on the game state.
    /// </summary>
    /// <returns></returns>
    public IEnumerator ShowResults()
    {
        // For five seconds the zoomed-out camera stays in place before any totals are computed.
        yield return new WaitForSeconds(5);

        int totalScore = GameSession.Current.CalculateScore();

        //Calculate blobies
        int totalBlobs = GameSession.Current.Calculateblobs();
        Logger.Log(Logger.Channel.Bratenor, "TOTAL BLOBSIES GAINED" + totalBlobs + "Total Score!" + totalScore);
        DataTransfer db = GameSession.Current.DBConn;
        // Blobsies are added and the high score is updated before Save, so both are persisted
        // together.
        SlimeTools.GM.AddBlobsies(totalBlobs);
        if (totalScore > SlimeTools.GM.EndlessHighScore)
        {
            SlimeTools.GM.EndlessHighScore = totalScore;
            Logger.Log(Logger.Channel.Bratenor, "NEW HIGH SCORE!");
        }

        SlimeTools.PlayerData.Save();
        if (results)
        {
            // GamePlayInProgress is cleared after reporting. The backend therefore gets one
            // GAMEPLAY OVER event and one score update per session, even if this coroutine runs
            // again.
            if (db.GamePlayInProgress)
            {
                db.LogEvent("GAMEPLAY OVER");
                db.UpdateScore(GameSession.Current.Score, 0, (int)GameSession.Current.SessionLevel, "ENDLESS", SlimeTools.GM.SelectedCharacter);

                db.GamePlayInProgress = false;
            }
            // ResetSession is handed to the results window as its callback.
            results.ShowResults(totalScore, totalBlobs, GameSession.Current.SessionLevel, GameSession.Current.fetchRank(), GameSession.Current.ResetSession, "Results");
        }
        // Camera distance is restored after results.
        setDist.Distance = originalDist;
    }

    private void UpdateSpecial(float value)
    {
        SpecialSlider.value = value;
        // The weapon slider mirrors the special meter.
        weaponSlider.value = value;
    }

    private void UpdateHealth(float value)
    {
        HealthSlider.value = value;
    }

    public void UpdateScore(int count, bool bounce = false)
    {
        if (bounce)
        {
            // Punches the counter to twice its size over half a second, after which it settles
            // back.
            iTween.PunchScale(BlobCount.gameObject, Vector3.one * 2, 0.5f);
        }
        // Invariant culture gives the same separators on every device, e.g. 1234567 shows as
        // "1,234,567".
        BlobCount.text = count.ToString("n0", CultureInfo.InvariantCulture);
    }

    public void SetWaveNumber(uint generation, bool bounce = false)
    {
        //guard generation>1 bounce
        if (bounce && generation > 1)
        {
            // Wave 1 never bounces, so the first wave shown appears without animation.
            iTween.PunchScale(Difficulty.gameObject, Vector3.one * 2, 0.5f);
        }
        // For example, generation 3 shows "Wave : 3".
        Difficulty.text = "Wave : " + generation;
    }
}

/*
 * Exercises the start menu end to end by driving the host through text commands passed to Do:
 * click, type, slide, drag, key, menu, wait and show. Results are checked against each command's
 * echo, the show dump of the scene, the save file on disk and live components. Most tests go
 * through StartMenu, which seeds and saves values and only then loads NavigationScene, so the
 * scene starts from that save. Nearly every test waits about 1.1 seconds before acting, because
 * the menu opens only after a delay that M3 pins between 0.9 and 1.1 seconds.
 */
using System;
using System.IO;
using System.Linq;
using BranoRix.Utilities;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The menu's jobs, driven through the host as a player drives the start:
/// clicks, typed text, sliders, keys and frames; read back from the screen, the save and the backend.
/// </summary>
public class MenuTests : GameTestBase
{
    /// <summary>Saves a returning player (named Ann) with these values, then loads the menu scene.</summary>
    private void StartMenu(params (string Key, object Value)[] saved)
    {
        // A saved name makes the player a returning one who skips the nickname prompt; M2 calls
        // LoadMenu directly to get the first-launch path instead.
        SlimeTools.PlayerData.Properties["PlayerName"].Value = "Ann";
        // Pairs are applied in order, so a later key overrides an earlier one, and a PlayerName
        // pair here would replace Ann.
        foreach (var (key, value) in saved)
            SlimeTools.PlayerData.Properties[key].Value = value;
        // Saving before ResetServices and LoadMenu puts the seeded values on disk before the scene
        // starts.
        SlimeTools.PlayerData.Save();
        ResetServices();
        LoadMenu();
    }

    private static void LoadMenu()
    {
        Engine.LoadScene("NavigationScene");
    }

    private static MiniJSON.JSON Unlocks(params string[] ids)
    {
        // Each id maps to true, so a repeated id collapses into one key; M8 reads the unlocks back
        // as this object's key set.
        var unlocks = new MiniJSON.JSON();
        foreach (string id in ids)
            unlocks[id] = true;
        return unlocks;
    }

    private void Click(string name)
    {
        // The host must echo exactly "clicked <name>" or the test fails here; M13 calls Do
        // directly for its final click because that echo carries an extra clause.
        Assert.Equal("clicked " + name, Do("click " + name));
    }

    /// <summary>The save file as the game wrote it.</summary>
    private MiniJSON.JSON Saved()
    {
        // Reads the file at SaveFile on every call, so it shows only what the game has written,
        // not unsaved PlayerData.
        return new MiniJSON.JSON { serialized = File.ReadAllText(SaveFile) };
    }

    [Fact]
    public void M1_StartUpBringsUpTheServicesAndTheMenuMusic()
    {
        StartMenu(("MusicVolume", 0.5f));
        Do("wait 0.1");

        // Assert.Equal on the key collection checks the order of the five registered windows as
        // well as their names.
        Assert.Equal(new[] { "SettingsWindowMinimal", "ConfirmDialog", "NoticeDialog", "InputWindow", "RewardPopUp" }, SlimeTools.UI.WindowDic.Keys);
        Assert.Equal(6, SlimeTools.DataTool["Characters"].Data.Count);
        string shown = Do("show");
        Assert.Contains("BlobAmount \"0\"", shown);
        Assert.Contains("MusicPlayer playing MenuMusic", shown);
        // The seeded MusicVolume of 0.5 reaches the AudioSource on the object carrying
        // MusicVolumeHook.
        Assert.Equal(0.5f, UnityEngine.Object.FindObjectOfType<MusicVolumeHook>().GetComponent<AudioSource>().volume);
    }

    [Fact]
    public void M2_FirstLaunchLocksTheMenuUntilANicknameOfThreeLettersIsGiven()
    {
        using var server = new GameServer("127.0.0.1:0");
        // The server's address is published through DATATRANSFER_SERVER before the scene loads, so
        // the game's backend talks to it.
        Environment.SetEnvironmentVariable("DATATRANSFER_SERVER", server.Address);
        // No StartMenu here, so no PlayerName is seeded and the first-launch prompt appears after
        // the delay.
        LoadMenu();
        Do("wait 1.1");
        string shown = Do("show");
        Assert.Contains("Header \"Give yourself a nickname!\"; InputBox []", shown);
        Assert.DoesNotContain("CancelButton", shown);
        // With no cancel or play button, the prompt can't be left without a name.
        Assert.DoesNotContain("PlayButton", shown);

        // Locked: the top bar's buttons open nothing.
        Click("SettingsButton");
        Click("PurchaseButton");
        Click("AdButton");
        shown = Do("show");
        Assert.DoesNotContain("SettingsWindowMinimal", shown);
        Assert.DoesNotContain("BuyMoreBlobsPopUp", shown);
        Assert.DoesNotContain("RewardPopUp", shown);

        // Two letters: the text turns red and the prompt stays.
        Assert.Equal("typed \"ab\" into InputBox", Do("type InputBox a b"));
        Click("OKButton");
        Assert.Contains("InputBox [ab]", Do("show"));
        // Two letters are too short: OK leaves the text in the box and turns it red.
        Assert.Equal(Color.red, Named<Text>("InputText").color);

        // The typed text replaces "ab", since the saved name ends up exactly Ann, and the colour
        // returns to white before OK.
        Do("type InputBox Ann");
        Assert.Equal(Color.white, Named<Text>("InputText").color);
        Click("OKButton");
        Assert.Equal("Ann", Saved()["PlayerName"]);
        Assert.DoesNotContain("InputWindow", Do("show"));
        Do("wait 1");
        shown = Do("show");
        Assert.Contains("SlidingMenu; PlayButton; CharacterButton; LeaderBoardButton", shown);
        Assert.Contains("MapWindow", shown);
        // Once the name is accepted and the menu opens, the backend's PlayerId must no longer be
        // "-1".
        Assert.NotEqual("-1", UnityEngine.Object.FindObjectOfType<Backend.DataTransfer>().PlayerId());
    }

    [Fact]
    public void M3_AReturningPlayerSkipsThePromptAndTheMenuOpensAfterOneSecond()
    {
        StartMenu();
        Do("wait 0.9");
        string shown = Do("show");
        Assert.DoesNotContain("InputWindow", shown);
        Assert.DoesNotContain("MapWindow", shown);

        // Nothing is open at 0.9 seconds and the menu and map are open at 1.1, bounding the
        // opening delay.
        Do("wait 0.2");
        shown = Do("show");
        Assert.Contains("SlidingMenu", shown);
        Assert.Contains("MapWindow", shown);
    }

    [Fact]
    public void M4_TheBlobCounterShowsThousandsOnEveryChangeAndEveryHalfSecond()
    {
        StartMenu(("Blobsies", 1234567));
        Do("wait 1.1");
        // 1234567 is shown with group separators as 1,234,567.
        Assert.Contains("BlobAmount \"1,234,567\"", Do("show"));

        // BLOBCOUNT_UPDATE refreshes it at once.
        SlimeTools.GM.AddBlobsies(1000);
        // AddBlobsies gives 1234567 + 1000 = 1235567, shown with no wait.
        Assert.Contains("BlobAmount \"1,235,567\"", Do("show"));

        // A change without the event shows within half a second.
        SlimeTools.PlayerData.Properties["Blobsies"].Value = 2000;
        // Writing the property bypasses the event; 0.6 seconds exceeds the half-second refresh, so
        // 2,000 appears.
        Do("wait 0.6");
        Assert.Contains("BlobAmount \"2,000\"", Do("show"));
    }

    [Fact]
    public void M5_PlayMovesTheCameraToTheMapWhoseControlStartsTheGame()
    {
        StartMenu(("EndlessHighScore", 4321));
        Do("wait 1.1");
        Assert.Contains("MapWindow; Score \"4,321\"; PlayEndless", Do("show"));
        Click("CharacterButton");
        Do("wait 1.1");
        // Opening the character screen takes the map out of view.
        Assert.DoesNotContain("MapWindow", Do("show"));

        Click("PlayButton");
        // The camera move takes over half a second: at 0.5 seconds the map is still hidden, and by
        // 1.1 the camera sits at (0, 10, -10) with the map back.
        Do("wait 0.5");
        Assert.DoesNotContain("MapWindow", Do("show"));
        Do("wait 0.6");
        string shown = Do("show");
        Assert.Contains("Main Camera (0, 10, -10)", shown);
        Assert.Contains("MapWindow; Score \"4,321\"; PlayEndless", shown);

        Click("PlayEndless");
        // PlayEndless creates a GameSession and removes NavigationUI, so the menu is gone.
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<GameSession>());
        Assert.Null(UnityEngine.Object.FindObjectOfType<NavigationUI>());
    }

    [Fact]
    public void M6_TheCharacterScreenShowsASlotPerCharacterAndTheSelectedOneInThePreview()
    {
        StartMenu(("SelectedCharacter", "Gunner"), ("Unlocks", Unlocks("Blobsy", "Gunner")));
        Do("wait 1.1");
        Click("CharacterButton");
        // The selector appears only after the camera transition.
        Assert.DoesNotContain("CharacterSelector", Do("show"));
        Do("wait 1.1");

        string shown = Do("show");
        Assert.Contains("Main Camera (0, 1, -4)", shown);
        // Slots follow a fixed order, and only characters outside the seeded unlocks carry a
        // Locked child.
        Assert.Contains("CharacterSelector; Blobsy; Icon; Gunner; Icon; Lobber; Icon; Locked; Punchy; Icon; Locked; "
            + "Scatter; Icon; Locked; Charger; Icon; Locked", shown);
        var icons = UnityEngine.Object.FindObjectsOfType<CharacterSlot>()
            .Select(s => FindUtilities.SearchHierarchyForComponent<Image>(s.transform, "Icon").sprite.name);
        // Each slot's Icon sprite is named after its character.
        Assert.Equal(new[] { "Blobsy", "Gunner", "Lobber", "Punchy", "Scatter", "Charger" }, icons);

        // Gunner: orange, with a moustache on the mouth bone.
        Assert.Contains("Moustache (0, 0.3, 0.5)", shown);
        var body = UnityEngine.Object.FindObjectOfType<SkinnedMeshRenderer>();
        // HexToColor turns FF8800FF into the orange expected on the body material's _Tint.
        Assert.Equal(ColorUtilities.HexToColor("FF8800FF"), body.material.GetColor("_Tint"));

        // A drag to the right turns the preview.
        Transform preview = UnityEngine.Object.FindObjectOfType<CharacterChanger>().transform;
        // The first drag sets the start point; the second, one unit right, lands on
        // CharacterChanger and turns it, so forward.x is no longer 0 to two places.
        Do("drag 0 0");
        Assert.Equal("drag at (1, 0, 0) on CharacterChanger", Do("drag 1 0"));
        Assert.NotEqual(0.0, preview.forward.x, 2);
    }

    [Fact]
    public void M7_AnUnlockedCharacterBecomesTheSelectedOneAndPlaysTheNextRound()
    {
        StartMenu(("Unlocks", Unlocks("Blobsy", "Lobber")));
        Do("wait 1.1");
        Click("CharacterButton");
        Do("wait 1.1");

        Click("Lobber");
        Assert.Equal("Lobber", SlimeTools.GM.SelectedCharacter);
        // Clicking an unlocked slot selects it with no dialog, and the preview shows Lobber's Cap.
        Assert.Contains("Cap (0, 1, 0)", Do("show"));

        Click("PlayButton");
        Do("wait 1.1");
        Click("PlayEndless");
        Do("wait 0.1");
        // The selection carries into the round: the HUD weapon icon is Thrower.
        Assert.Equal("Thrower", Named<Image>("WeaponIcon").sprite.name);
    }

    [Fact]
    public void M8_BuyingALockedCharacter_CancelNotEnoughAndEnoughBlobs()
    {
        StartMenu(("Blobsies", 120));
        Do("wait 1.1");
        Click("CharacterButton");
        Do("wait 1.1");

        // Cancel: nothing changes (a premium character shows its price).
        Click("Charger");
        // Charger is priced 0.99, unlike the whole-blob prices of the others.
        Assert.Contains("Header \"Buy Character\"; Message \"Buy Charger for 0.99\"", Do("show"));
        Click("CancelButton");
        string shown = Do("show");
        Assert.DoesNotContain("ConfirmDialog", shown);
        Assert.Contains("Charger; Icon; Locked", shown);

        Click("Lobber");
        Assert.Contains("Message \"Buy Lobber for 150\"", Do("show"));
        Click("OKButton");
        // Lobber costs 150, more than the 120 held, so OK brings a notice and no blobs are taken.
        Assert.Contains("Header \"Oh No!\"; Message \"Not enough Blobs\"", Do("show"));
        Click("OKButton");
        Assert.Contains("BlobAmount \"120\"", Do("show"));

        Click("Gunner");
        Click("OKButton");
        shown = Do("show");
        // Gunner costs 100: 120 - 100 = 20, and buying also unlocks and selects him and opens the
        // reward popup.
        Assert.Contains("BlobAmount \"20\"", shown);
        Assert.Contains("ItemNameLabel \"Gunner\"", shown);
        Assert.Contains("Gunner; Icon; Lobber", shown);
        Assert.Contains("Moustache", shown);
        Click("OKButton");
        Assert.DoesNotContain("RewardPopUp", Do("show"));

        MiniJSON.JSON saved = Saved();
        // MiniJSON reads whole numbers back as long, hence 20L.
        Assert.Equal(20L, saved["Blobsies"]);
        Assert.Equal("Gunner", saved["SelectedCharacter"]);
        // Blobsy appears though no Unlocks were seeded, ahead of Gunner.
        Assert.Equal(new[] { "Blobsy", "Gunner" }, ((MiniJSON.JSON)saved["Unlocks"]).fields.Keys);
    }

    [Fact]
    public void M10_TheSettingsWindowTogglesAndItsSlidersSetTheKeptVolumes()
    {
        StartMenu();
        Do("wait 1.1");
        Click("SettingsButton");
        // Both sliders start at 1.
        Assert.Contains("SettingsWindowMinimal; AudioSlider =1; MusicSlider =1", Do("show"));

        Do("slide MusicSlider 0.25");
        Do("slide AudioSlider 0.5");
        Assert.Equal(0.25f, UnityEngine.Object.FindObjectOfType<MusicVolumeHook>().GetComponent<AudioSource>().volume);
        // The sound slider is curved: 0.5 raised to 1 / log4(10) is about 0.5^0.602, roughly
        // 0.659, on the listener.
        Assert.Equal(Math.Pow(0.5, 1 / Math.Log(10, 4)), AudioListener.volume, 3);
        MiniJSON.JSON saved = Saved();
        // The save keeps the slider positions, not the curved listener volume.
        Assert.Equal(0.25, saved["MusicVolume"]);
        Assert.Equal(0.5, saved["SoundVolume"]);

        Click("SettingsButton");
        Assert.DoesNotContain("SettingsWindowMinimal", Do("show"));
    }

    [Fact]
    public void M11_AFinishedAdGives25Blobs_ASkippedOneNothing_AfterThreeANotice()
    {
        StartMenu();
        Do("wait 1.1");
        Click("AdButton");
        string shown = Do("show");
        // Before NextResult is set, a click brings no reward and no blobs.
        Assert.DoesNotContain("RewardPopUp", shown);
        Assert.Contains("BlobAmount \"0\"", shown);

        for (int ad = 1; ad <= 3; ad++)
        {
            // Each finished ad pays 25, so three give 75.
            Advertisement.NextResult = ShowResult.Finished;
            Click("AdButton");
            Assert.Contains("ItemNameLabel \"25 Blobsies!\"", Do("show"));
            Assert.Equal("ClearBlob", Named<Image>("Icon").sprite.name);
            Click("OKButton");
        }
        Assert.Contains("BlobAmount \"75\"", Do("show"));
        // After three ads the button is dimmed to half alpha and Ad_Count is saved as 0.
        Assert.Equal(0.5f, Named<CanvasGroup>("AdButton").alpha);
        Assert.Equal(0L, Saved()["Ad_Count"]);

        Advertisement.NextResult = ShowResult.Finished;
        Click("AdButton");
        // A fourth finished ad is refused with a notice instead.
        Assert.Contains("Header \"Notice\"; Message \"No Adds remaining, check back later.\"", Do("show"));
    }

    [Theory]
    [InlineData(1, "0")]
    [InlineData(3, "25")]
    public void M11_SpentAdsComeBackTwoHoursAfterTheLast(int hoursAgo, string blobs)
    {
        // With no ads left, the timestamp decides: an hour ago still pays 0, while three hours ago
        // the ads are back and one pays 25.
        StartMenu(("Ad_Count", 0), ("Ad_TimeStamp", DateTime.Now.AddHours(-hoursAgo)));
        Do("wait 1.1");
        Advertisement.NextResult = ShowResult.Finished;
        Click("AdButton");
        Assert.Contains("BlobAmount \"" + blobs + "\"", Do("show"));
    }

    [Fact]
    public void M12_ThePurchasePanelTogglesOpenAndShut()
    {
        StartMenu();
        Do("wait 1.1");
        Click("PurchaseButton");
        Assert.Contains("BuyMoreBlobsPopUp", Do("show"));
        // The same button both opens and closes the panel.
        Click("PurchaseButton");
        Assert.DoesNotContain("BuyMoreBlobsPopUp", Do("show"));
    }

    [Fact]
    public void M13_EscapeAsksToCloseTheApplication_CancelStaysOkQuits()
    {
        StartMenu();
        Do("wait 1.1");
        Assert.Equal("pressed Escape", Do("key Escape"));
        Assert.Contains("Header \"Close application?\"", Do("show"));
        Click("CancelButton");
        Assert.DoesNotContain("ConfirmDialog", Do("show"));
        // Cancel closes the dialog without setting Engine.QuitRequested.
        Assert.False(Engine.QuitRequested);

        Do("key Escape");
        Assert.Equal("clicked OKButton; the application quit", Do("click OKButton"));
    }

    [Fact]
    public void M14_DebugUnlockAllUnlocksAndSavesEveryCharacter()
    {
        StartMenu();
        Do("wait 1.1");
        // The menu command runs the debug entry and echoes the method it ran.
        Assert.Equal("ran NavigationUI.UNLOCK_ALL", Do("menu DEBUG_UNLOCK_ALL"));

        var unlocks = (MiniJSON.JSON)Saved()["Unlocks"];
        // All six characters are written to the save, so no slot shows Locked afterwards.
        Assert.Equal(new[] { "Blobsy", "Gunner", "Lobber", "Punchy", "Scatter", "Charger" }, unlocks.fields.Keys);
        Click("CharacterButton");
        Do("wait 1.1");
        Assert.DoesNotContain("Locked", Do("show"));
    }
}

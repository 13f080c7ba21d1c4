/*
 * Tests the game's DataTransfer client end to end against a local GameServer. Each test wakes a
 * DataTransfer on a new GameObject, makes a call, and steps engine frames until the expected
 * number of answers has been logged. Answers are counted by reading what the engine writes to
 * standard error, which the constructor redirects into a buffer and Dispose restores. The server's
 * recorded Events and Scores show what reached it. The last two tests check the encryption framing
 * directly and drive the navigation scene's leaderboard window through Do.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using Backend;
using Krypto;
using UnityEngine;
using Xunit;

/// <summary>
/// DataTransfer as the game uses it, against the server stand-in on a free local port.
/// </summary>
public class BackendTests : GameTestBase
{
    // A known frame: IV 01..08, {"CODE":"42"}.
    const string Vector = "wOtaXKImAQIDBAUGBwg=/JOUpCMGxZbaJw==";

    /// <summary>
    /// Port 0 asks for a free local port, so the constructor hands the client the address read back
    /// from _server.Address rather than this literal.
    /// </summary>
    readonly GameServer _server = new GameServer("127.0.0.1:0");
    // The engine's log (standard error): DataTransfer logs each answer it decrypts.
    readonly StringWriter _log = new StringWriter();
    /// <summary>
    /// Kept so Dispose can put standard error back; otherwise later tests would keep writing into
    /// this test's buffer.
    /// </summary>
    readonly TextWriter _stderr = Console.Error;

    public BackendTests()
    {
        // Set in the constructor, so the server's address is in place before any test body runs.
        Environment.SetEnvironmentVariable("DATATRANSFER_SERVER", _server.Address);
        Console.SetError(_log);
    }

    public override void Dispose()
    {
        // Teardown runs in reverse order of setup: the error stream first, then the server, then
        // the base class.
        Console.SetError(_stderr);
        _server.Dispose();
        base.Dispose();
    }

    static DataTransfer Wake()
    {
        // Each call makes a new GameObject, so two calls give two independent clients, as B1
        // relies on.
        return new GameObject("DataTransfer").AddComponent<DataTransfer>();
    }

    int Answers()
    {
        // Counts every marker in the whole log, so callers compare against a count taken before a
        // call, not an absolute number.
        return Regex.Matches(_log.ToString(), "RESPONSE ---").Count;
    }

    /// <summary>
    /// Steps frames until done, for at most 10 s. As the start's wait, it steps a frame only once no answer is on
    /// its way, so a test steps the same frames on every run however long the server takes.
    /// </summary>
    static void StepUntil(Func<bool> done)
    {
        DateTime deadline = DateTime.UtcNow.AddSeconds(10);
        while (!done())
        {
            // Waiting out requests in flight before stepping keeps the number of frames stepped
            // independent of how fast the server answers.
            while (WWW.inFlight > 0)
            {
                Assert.True(DateTime.UtcNow < deadline, "timed out waiting for the server");
                Thread.Sleep(1);
            }
            // Also fails when nothing is in flight but done never becomes true, for example when a
            // call sends nothing.
            Assert.True(DateTime.UtcNow < deadline, "timed out");
            Engine.Step();
        }
    }

    /// <summary>Runs the call, then steps until its answers (and those it triggers) are in.</summary>
    void Send(Action call, int answers = 1)
    {
        // Snapshot before the call: with 3 answers already logged and answers 2, stepping stops
        // once 5 are logged.
        int before = Answers();
        call();
        StepUntil(() => Answers() >= before + answers);
    }

    Dictionary<string, string> Event(string action, int index = 0)
    {
        // FindAll keeps the server's order and index picks the nth match; with fewer matches the
        // list indexer throws ArgumentOutOfRangeException.
        return _server.Events.FindAll(e => e["gameaction"] == action)[index];
    }

    void AssertNoErrors()
    {
        // Both checks run over the whole log, so an error in any earlier call fails the test.
        Assert.DoesNotContain("ERROR SENDING", _log.ToString());
        Assert.DoesNotContain("Exception", _log.ToString());
    }

    [Fact]
    public void B1_CreatePlayerGivesTheSameIdForTheSameDevice_GetPlayerIdPollsIt()
    {
        DataTransfer db = Wake();
        Send(() => db.GetPlayerID("NONAME"));
        // Before any player exists, the poll is answered with CODE -1 and no id is set.
        Assert.Contains("{\"CODE\":\"-1\"}", _log.ToString());
        Assert.False(db.PlayerIdIsSet());

        // The answer is followed by the "APP START" event.
        Send(() => db.CreatePlayer("Alice"), 2);
        Assert.True(db.PlayerIdIsSet());
        string id = db.PlayerId();
        Assert.Equal("APP START", Event("NEWEVENT")["eventtype"]);
        Assert.Equal(id, Event("NEWEVENT")["playerid"]);

        // A second create from the same device keeps the id from the first.
        Send(() => db.CreatePlayer("Alice"), 2);
        Assert.Equal(id, db.PlayerId());

        // A new DataTransfer on this device polls its id every 361 frames.
        DataTransfer other = Wake();
        Assert.False(other.PlayerIdIsSet());
        // The wait for the poll is bounded by the 10 s deadline in StepUntil.
        StepUntil(other.PlayerIdIsSet);
        Assert.Equal(id, other.PlayerId());
        AssertNoErrors();
    }

    [Fact]
    public void B2_EventsItemsAndScoresReachTheServer_EveryActionIsAnswered()
    {
        DataTransfer db = Wake();
        Send(() => db.CreatePlayer("Alice"), 2);
        string id = db.PlayerId();

        // A non-ASCII event type checks that the text survives encryption both ways.
        Send(() => db.LogEvent("TÄTTÄRÄÄ"));
        Send(() => db.LogItem("MEGATURBOCANNON"));
        Send(() => db.UpdateScore(2023424, 5, 3, "ENDLESS", "Blobsy"));
        Send(db.CheckStatus);
        Send(db.ConnectionTest);
        Send(() => db.SendMessage("hello", "7"));
        Send(db.FetchOffer);

        Assert.Equal("TÄTTÄRÄÄ", Event("NEWEVENT", 1)["eventtype"]);
        Assert.Equal(id, Event("NEWEVENT", 1)["playerid"]);
        Assert.Equal("MEGATURBOCANNON", Event("INSRTITM")["new_item"]);
        Assert.Equal(id, Event("STATSCHK")["playerid"]);
        Assert.Equal("ALL YOUR BASES ARE BELONG TO US", Event("CONNTEST")["teststring"]);
        Assert.Equal("hello", Event("SENDMSSG")["message"]);
        Assert.NotNull(Event("FTCOFFER"));
        var score = Assert.Single(_server.Scores);
        // The call passed 5 then 3 and the server stored wave 3 and difficulty 5, so UpdateScore's
        // second argument is the difficulty and its third the wave.
        Assert.Equal(new[] { "2023424", "3", "5", "ENDLESS", "Blobsy", id },
            new[] { score["score"], score["wave"], score["difficulty"], score["gametype"], score["charid"], score["playerid"] });
        Assert.Equal(SystemInfo.deviceUniqueIdentifier, score["device_id"]);
        // Each answer came back encrypted and was decrypted by the client.
        Assert.Equal(_server.Events.Count + 1, Regex.Matches(_log.ToString(), "\\{\"CODE\":\"OK\"\\}").Count);
        AssertNoErrors();
    }

    [Fact]
    public void B3_LeaderboardGivesTheBestScoresOfTheGameTypeThroughTheCallBack()
    {
        DataTransfer db = Wake();
        Send(() => db.CreatePlayer("Alice"), 2);
        // Scores 1000 to 12000, even i as Gunner. The top ten are 12000 down to 3000; place p
        // holds (13 - p) * 1000, so place 1 is i = 12 (Gunner) and place 2 is i = 11 (Blobsy).
        Send(() => { for (int i = 1; i <= 12; i++) db.UpdateScore(i * 1000, 0, i, "ENDLESS", i % 2 == 0 ? "Gunner" : "Blobsy"); }, 12);
        // A score of another game type, which must not appear on the ENDLESS board; it is fetched
        // on its own below.
        Send(() => db.UpdateScore(99999, 0, 1, "OTHER", "Blobsy"));

        string received = null;
        db.LeaderBoardCallBack += s => received = s;
        // Nothing has been fetched yet, so the call returns an empty string and the board arrives
        // later through LeaderBoardCallBack.
        Assert.Equal(string.Empty, db.GetLeaderboard("ENDLESS"));
        StepUntil(() => received != null);

        var board = SimpleJSON.JSONNode.Parse(received);
        Assert.Equal(10, board.Count);
        for (int place = 1; place <= 10; place++)
        {
            var row = board["PLACE" + place];
            Assert.Equal("Alice", (string)row["PLAYER"]);
            Assert.Equal((13 - place) * 1000, row["SCORE"].AsInt);
            Assert.Equal(place % 2 == 1 ? "Gunner" : "Blobsy", (string)row["CHARACTER"]);
        }
        // A later call gives at once the board that is in, while it fetches a fresh one.
        Send(() => Assert.Equal(received, db.GetLeaderboard("ENDLESS")));

        received = null;
        db.FetchLeaderboard("OTHER");
        StepUntil(() => received != null);
        Assert.Equal(99999, SimpleJSON.JSONNode.Parse(received)["PLACE1"]["SCORE"].AsInt);
        AssertNoErrors();
    }

    [Fact]
    public void B4_EncryptDecryptRoundTripInTheFraming_DESforDummiesRefusesBadInput()
    {
        DataTransfer db = Wake();
        // The known frame must decrypt with the server's key.
        Assert.Equal("{\"CODE\":\"42\"}", db.Decrypt(Vector, GameServer.Key, false));
        string text = "{\"eventtype\":\"TÄTTÄRÄÄ\"}";
        string wire = db.Encrypt(text, GameServer.Key, false);
        // Characters 8 to 19 are 12 base64 characters ending in one pad, which decode to exactly 8
        // bytes, the IV.
        Assert.Equal(8, Convert.FromBase64String(wire.Substring(8, 12)).Length);
        Assert.NotEqual(wire, db.Encrypt(text, GameServer.Key, false)); // a fresh IV each time

        IEncryption des = new DESforDummies();
        string plain;
        Assert.True(des.TryDecrypt(Vector, GameServer.Key, out plain));
        Assert.Equal("{\"CODE\":\"42\"}", plain);

        foreach (string bad in new[] { "", "short", "not base64 at all, no!", Vector.Substring(0, 24) })
        {
            // Every bad input, including the known frame cut to 24 characters, gives false and an
            // empty text instead of throwing.
            Assert.False(des.TryDecrypt(bad, GameServer.Key, out plain));
            Assert.Equal(string.Empty, plain);
        }
        // The right frame under a different key is refused.
        Assert.False(des.TryDecrypt(Vector, "KEY_PLACEHOLDER2", out plain));
    }

    [Fact]
    public void M9_LeaderboardWindowShowsTheServersBestScores_OpensAgainAfterTheCharacterScreen_CloseReturnsToThePreviousState()
    {
        // Two rounds already on the server, played by this device's player.
        DataTransfer db = Wake();
        Send(() => db.CreatePlayer("Alice"), 2);
        Send(() => db.UpdateScore(98765, 0, 4, "ENDLESS", "Blobsy"));
        Send(() => db.UpdateScore(1234567, 0, 12, "ENDLESS", "Gunner"));
        // The saved name matches the scores' player, whom the entries below are expected to show
        // in green.
        SlimeTools.PlayerData.Properties["PlayerName"].Value = "Alice";
        SlimeTools.PlayerData.Save();

        Engine.LoadScene("NavigationScene");
        Do("wait 2");
        Assert.Equal("clicked LeaderBoardButton", Do("click LeaderBoardButton"));
        Do("wait 1");

        string shown = Do("show");
        Assert.Contains("EntryLabel \"1st. <color=green>Alice</color>\"; ScoreLabel \"1,234,567\"", shown);
        Assert.Contains("EntryLabel \"2nd. <color=green>Alice</color>\"; ScoreLabel \"98,765\"", shown);
        var window = UnityEngine.Object.FindObjectOfType<LeaderBoardWindow>();
        Assert.Equal(10, window.Entries.Count);
        Assert.Equal("Gunner", Icon(window.Entries[0]));
        Assert.Equal("Blobsy", Icon(window.Entries[1]));
        // An alpha of 1 means the window's contents are fully shown.
        Assert.Equal(1, window.GetComponentInChildren<CanvasGroup>().alpha);

        // Left through the character screen, it opens again.
        var windowBase = window.GetComponent<RalraRix.UI.WindowBase>();
        // Moving to the character screen closes the leaderboard window; clicking its button again
        // reopens it.
        Assert.Equal("clicked CharacterButton", Do("click CharacterButton"));
        Do("wait 2");
        Assert.False(windowBase.IsOpen);
        Assert.Equal("clicked LeaderBoardButton", Do("click LeaderBoardButton"));
        Assert.True(windowBase.IsOpen);

        // Closing the window returns to the state before it opened: the character screen.
        windowBase.Close();
        Do("wait 2");
        Assert.False(windowBase.IsOpen);
        Assert.Contains("CharacterSelector", Do("show"));
        AssertNoErrors();
    }

    static string Icon(LeaderBoardEntry entry)
    {
        // The entry's icon is the Image named IconImage, and its sprite name is the character the
        // score was played with.
        return BranoRix.Utilities.FindUtilities.SearchHierarchyForComponent<UnityEngine.UI.Image>(entry.transform, "IconImage").sprite.name;
    }
}

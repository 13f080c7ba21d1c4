using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BranoRix.Utilities;
using RalraRix.Data;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules the game's new classes carry, through the game's own classes: the data tables' unknown rows, the
/// timer, and the hex map's build, save and presses.
/// </summary>
public class RulesTests : GameTestBase
{
    [Fact]
    public void UnknownRowsGiveEmptyMapsAndNoEnemy()
    {
        Assert.Equal("Blobsy", SlimeTools.DataTool["Characters", "Blobsy"].GetProperty<string>("ID"));
        PropertyMap character = SlimeTools.DataTool["Characters", "Nobody"];
        Assert.NotNull(character);
        Assert.Null(character.GetProperty<string>("EditorID"));
        Assert.Empty(SlimeTools.DataTool["NoSuchTable"].Data);

        PropertyMap enemy = SlimeTools.DataTool["EnemyData", "Nobody"];
        Assert.Null(SlimeTools.IM.SpawnEnemy(enemy, Vector3.zero));
        Assert.Null(UnityEngine.Object.FindObjectOfType<EnemyBehavior>());
    }

    [Fact]
    public void TimerRunsOutInMillisecondsAndStaysOut()
    {
        Timer timer = new Timer();
        Assert.False(timer.Started());
        Assert.False(timer.Tick(10f));

        timer.Start(500f);
        Assert.False(timer.Tick(0.2f));
        Assert.False(timer.Ticked());
        Assert.True(timer.Tick(0.3f));
        Assert.True(timer.Tick(0f));
        Assert.True(timer.Ticked());
        Assert.True(timer.Started());

        timer.Start(500f);
        Assert.False(timer.Ticked());
        Assert.True(timer.Tick(1000f));

        timer.Reset();
        Assert.False(timer.Started());
        Assert.False(timer.Tick(1f));

        timer.Start(0f);
        Assert.True(timer.Tick(0f));
    }

    // The hex map as a scene holds it: a collider, a Container child and the tile prefabs set in the Inspector.
    static HexTileMap BuildMap(float x = 0f)
    {
        GameObject go = new GameObject("HexMap");
        go.transform.position = new Vector3(x, 0f, 0f);
        go.AddComponent<BoxCollider>();
        new GameObject("Container").transform.SetParent(go.transform, false);
        HexTileMap map = go.AddComponent<HexTileMap>();
        map.HexPrefab = new GameObject("Hex");
        map.HexStartPrefab = new GameObject("HexStart");
        map.HexBossPrefab = new GameObject("HexBoss");
        map.HexVisitedPrefab = new GameObject("HexVisited");
        map.HexTreasurePrefab = new GameObject("HexTreasure");
        map.HexOpenPrefab = new GameObject("HexOpen");
        Engine.Step();
        return map;
    }

    string MapFile { get { return Path.Combine(SaveFolder, "Tutorial.map"); } }

    HexMapData SavedMap()
    {
        return (HexMapData)new DAO().LoadJSONObject(MapFile);
    }

    static HexNode Node(int x, int z, HexNode.Type type, string target = null, bool cleared = false)
    {
        return new HexNode { Point = new HexPoint(x, z), TileType = type, TargetMapName = target, Cleared = cleared };
    }

    void SaveMap(params HexNode[] nodes)
    {
        HexMapData data = new HexMapData();
        data.MapName = "Tutorial";
        data.SerializedMapData.AddRange(nodes);
        Assert.True(new DAO().SaveObjectToJSON(MapFile, data));
    }

    // Presses the screen point over a world point, with a camera looking straight down at the map.
    static bool Press(HexTileMap map, float x, float z)
    {
        Vector3 viewport = Camera.main.WorldToViewportPoint(new Vector3(x, 0f, z));
        return map.OnPressed(new Vector3(viewport.x * Screen.width, viewport.y * Screen.height, 0f));
    }

    static Vector3 TileCentre(int q, int r)
    {
        return new Vector3(0.5f * Mathf.Sqrt(3) * (q + r / 2f), 0f, -0.75f * r);
    }

    [Fact]
    public void HexMapBuildsTheTutorialSavesItAndMapsPresses()
    {
        GameObject cam = new GameObject("Camera");
        cam.AddComponent<Camera>();
        cam.tag = "MainCamera";
        cam.transform.position = new Vector3(2f, 20f, -1f);
        cam.transform.rotation = Quaternion.Euler(90f, 0f, 0f);

        HexTileMap map = BuildMap();
        Assert.Equal(21, SavedMap().SerializedMapData.Count);
        Assert.Equal(10, map.transform.GetChild(0).childCount);

        HexNode pressed = null;
        int empty = 0;
        map.OnTilePressedEvent = n => pressed = n;
        map.OnEmptyPressedEvent = () => empty++;
        Vector3 t1 = TileCentre(0, 1);
        Assert.True(Press(map, t1.x, t1.z));
        Assert.Equal("Tutorial1", pressed.TargetMapName);
        Assert.Equal("HexOpen(Clone)", pressed.Graphic.name);
        Vector3 boss = TileCentre(5, 1);
        Assert.True(Press(map, boss.x, boss.z));
        Assert.Equal(HexNode.Type.Boss, pressed.TileType);
        Assert.Equal("HexBoss(Clone)", pressed.Graphic.name);
        Assert.True(Press(map, 4f, -4f));
        Assert.False(Press(map, 30f, 30f));
        Assert.Equal(2, empty);
        // A map placed away from the origin maps presses onto its tiles the same way.
        map = BuildMap(5f);
        map.OnTilePressedEvent = n => pressed = n;
        Assert.True(Press(map, t1.x + 5f, t1.z));
        Assert.Equal("Tutorial1", pressed.TargetMapName);

        // A valid save is loaded as it is: the cleared tile is visited, its neighbour open.
        SaveMap(Node(0, 0, HexNode.Type.Start), Node(1, 0, HexNode.Type.Passable, "A", true),
            Node(2, 0, HexNode.Type.Passable, "B"), Node(3, 0, HexNode.Type.Boss, "TutorialBoss"));
        map = BuildMap();
        map.OnTilePressedEvent = n => pressed = n;
        Vector3 b = TileCentre(2, 0);
        Assert.True(Press(map, b.x, b.z));
        Assert.Equal("B", pressed.TargetMapName);
        Assert.Equal("HexOpen(Clone)", pressed.Graphic.name);
        Vector3 a = TileCentre(1, 0);
        Press(map, a.x, a.z);
        Assert.Equal("HexVisited(Clone)", pressed.Graphic.name);
        Assert.Equal(4, SavedMap().SerializedMapData.Count);

        // Saves that are empty, not a map, repeat a point, lack Start or Boss, or are disconnected: the tutorial again.
        List<Action> bad = new List<Action> {
            () => SaveMap(),
            () => File.WriteAllText(MapFile, "not a map"),
            () => SaveMap(Node(0, 0, HexNode.Type.Start), Node(1, 0, HexNode.Type.Boss), Node(1, 0, HexNode.Type.Passable)),
            () => SaveMap(Node(0, 0, HexNode.Type.Start), Node(1, 0, HexNode.Type.Passable)),
            () => SaveMap(Node(0, 0, HexNode.Type.Passable), Node(1, 0, HexNode.Type.Boss)),
            () => SaveMap(Node(0, 0, HexNode.Type.Start), Node(1, 0, HexNode.Type.Passable), Node(5, 0, HexNode.Type.Boss)),
        };
        foreach (Action save in bad)
        {
            save();
            BuildMap();
            Assert.Equal(21, SavedMap().SerializedMapData.Count);
        }

        // Grown two-island maps have a Start that reaches every tile.
        IslandMap islands = new GameObject("Islands").AddComponent<IslandMap>();
        islands.Islands = 2;
        islands.Heigth = 6;
        islands.MaxHexes = 1000;
        for (int i = 0; i < 400; i++)
        {
            islands.Width = 8 + i % 2 * 8;
            Assert.Equal(0, islands.Unreached());
        }
    }

    // The map's generator, as a world other than the tutorial grows it.
    class IslandMap : HexTileMap
    {
        public int Unreached()
        {
            Hexes.Clear();
            SolvePathAlgorithm1();
            Dictionary<HexPoint, HexNode> rest = new Dictionary<HexPoint, HexNode>();
            IsWorldConnected(Hexes.Values.Single(n => n.TileType == HexNode.Type.Start), ref rest);
            return rest.Count;
        }
    }
}

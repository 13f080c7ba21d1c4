/*
 * Builds, saves and shows a hex-grid world map, and turns screen clicks into tile events. On Start
 * it tries to load the map file named after WorldName from persistent storage, falling back to a
 * fixed tutorial layout, then instantiates a prefab per tile under the Container child, writes the
 * map back to disk and sizes the box collider to cover the grid. All map state lives in the Hexes
 * dictionary keyed by axial point, which the loader, the random one- and two-island generators,
 * the connectivity flood fill, the tile renderer and the click lookup all read or rewrite. The
 * random generators retry whole maps until connectivity, start/boss/chest placement and tile count
 * checks pass. OnPressed raycasts against the collider and maps the hit back to a tile with the
 * inverse of the layout formula.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class HexTileMap : MonoBehaviour
{

    public delegate void OnEmptyPressed();
    public delegate void OnTilePressed(HexNode node);

    public GameObject HexPrefab;
    public GameObject HexStartPrefab;
    public GameObject HexBossPrefab;
    public GameObject HexVisitedPrefab;
    public GameObject HexTreasurePrefab;
    public GameObject HexOpenPrefab;

    /// <summary>
    /// Invoked by OnPressed when a click misses the collider or hits a point with no tile; when
    /// left null the call is skipped.
    /// </summary>
    public OnEmptyPressed OnEmptyPressedEvent;
    /// <summary>
    /// Invoked by OnPressed with the tile under the click; it is only ever passed a non-null tile.
    /// </summary>
    public OnTilePressed OnTilePressedEvent;

    public int Tier = 1;

    /// <summary>
    /// SolvePathAlgorithm1 clamps this to 1 or 2 again, so values outside the slider still pick the
    /// one- or two-island generator.
    /// </summary>
    [Range(1, 2)]
    public int Islands = 1;
    public int Width = 10;
    /// <summary>
    /// Rows of the generated grid, with Width tiles per row; both also size the box collider in
    /// Start and place the island centres.
    /// </summary>
    public int Heigth = 10;
    /// <summary>
    /// Minimum hex distance the generators require between Start and Boss, and between the chest
    /// and each of them.
    /// </summary>
    public int MinPathLength = 5;
    /// <summary>
    /// A generated map is kept only if its non-Void tile count lies within MinHexes..MaxHexes
    /// inclusive.
    /// </summary>
    public int MinHexes = 10;
    public int MaxHexes = 30;
    /// <summary>
    /// Centre-to-corner size of one hex in local units; neighbours in a row sit TileSize·√3 apart
    /// and rows sit TileSize·1.5 apart.
    /// </summary>
    public float TileSize = 0.5f;

    /// <summary>
    /// Names the save file: Start loads and SerializeMap writes persistentDataPath/WorldName.map.
    /// </summary>
    public string WorldName = "Tutorial";

    /// <summary>
    /// Parent of every instantiated tile; Start stops before building anything when it is missing.
    /// </summary>
    protected Transform _container;

    /// <summary>
    /// Six unit steps in cube coordinates, each triple summing to zero.
    /// </summary>
    protected CubePoint[] NeightBorsCube = new CubePoint[] {
                new CubePoint
                {
                    X = 1,
                    Y = -1,
                    Z = 0
                },
                new CubePoint
                {
                    X = 1,
                    Y = 0,
                    Z = -1
                },
                new CubePoint
                {
                    X = 0,
                    Y = 1,
                    Z = -1
                },
                new CubePoint
                {
                    X = -1,
                    Y = 1,
                    Z = 0
                },
                new CubePoint
                {
                    X = -1,
                    Y = 0,
                    Z = 1
                },
                new CubePoint
                {
                    X = 0,
                    Y = -1,
                    Z = 1
                }
            };

    /// <summary>
    /// Six axial (X, Z) steps to the neighbouring hexes. The order matters to Circle, which starts
    /// the ring along index 4 and then walks the sides in index order 0 to 5.
    /// </summary>
    protected HexPoint[] NeightBorsHex = new HexPoint[] {
                new HexPoint(1, 0),
                new HexPoint(1, -1),
                new HexPoint(0, -1),
                new HexPoint(-1, 0),
                new HexPoint(-1, 1),
                new HexPoint(0, 1)
            };

    /// <summary>
    /// The whole map keyed by axial point; a point missing from this dictionary is off the map, and
    /// every neighbour test checks ContainsKey before indexing.
    /// </summary>
    protected Dictionary<HexPoint, HexNode> Hexes = new Dictionary<HexPoint, HexNode>();

    /// <summary>
    /// Last loaded or saved map; SerializeMap refills its node list from Hexes before writing.
    /// </summary>
    private HexMapData SerializedMapData;

    /// <summary>
    /// Runs load-or-create, render, save and collider sizing in that order. SetTile runs before
    /// SerializeMap, so the nodes handed to the saver already carry the Open flags CheckForOpen
    /// sets.
    /// </summary>
    private void Start()
    {
        // Looks up the child named Container under this transform; tiles are parented there.
        _container = BranoRix.Utilities.FindUtilities.SearchHierarchyForTransform(transform, "Container");

        if (null == _container)
        {
            Debug.LogError("Container not found");

            return;
        }

        HexNode startnode = null;
        Vector3 pos = Vector3.zero;
        Quaternion rot = Quaternion.identity;

        // False covers a missing file, an empty list, duplicate points, no Start or Boss, or
        // unreachable tiles; each rebuilds the tutorial layout, which clears whatever partial map
        // the loader left in Hexes.
        if (!LoadSerializedMap(WorldName))
        {
            CreateTutorialmap();

            SaveMapDataToPlayerData();
        }

        foreach (KeyValuePair<HexPoint, HexNode> h in Hexes)
        {
        }

        //then instantiate all the tiles
        foreach (KeyValuePair<HexPoint, HexNode> h in Hexes)
        {
            SetTile(h.Value);
        }

        // The map is written back even when it was just loaded, so each Start that finds Container
        // rewrites the file.
        SerializeMap();

        //set Box colllider size and position
        float uFactor = Mathf.Sqrt(3) / 2 * TileSize;
        // With TileSize 0.5 and Width 10, uFactor ≈ 0.433 and length ≈ 10·0.866 + 0.433 ≈ 9.09,
        // one half-tile wider than a row to cover the half-tile shift between rows.
        float length = Width * uFactor * 2 + uFactor;
        // Rows are 1.5·TileSize apart plus half a tile of margin; Heigth 10 gives 0.75·10 + 0.25 =
        // 7.75.
        float height = TileSize * 3 / 2 * Heigth + 0.5f * TileSize;
        // Tile centres start at the origin rather than a corner, so the box centre is moved back
        // by half a tile width in x and one TileSize in z; the example gives about (4.11, 0,
        // -3.38).
        Vector3 cpos = new Vector3(length / 2, 0, -height / 2) - new Vector3(uFactor, 0, -TileSize);
        // The collider is resized only when it is a BoxCollider.
        BoxCollider coll = GetComponent<Collider>() as BoxCollider;
        if (coll)
        {
            coll.center = cpos;
            coll.size = new Vector3(length, 1, height);
        }
    }

    /// <summary>
    /// Raycasts against this object's own collider only, up to 6000 units. Returns true whenever
    /// the collider is hit, even if no tile lies there; the empty event fires both for such hits
    /// and for misses, but nothing fires when there is no main camera.
    /// </summary>
    public bool OnPressed(Vector3 mousepos)
    {
        if (null == Camera.main)
        {
            return false;
        }
        Ray ray = Camera.main.ScreenPointToRay(mousepos);
        RaycastHit hit;
        if (GetComponent<Collider>().Raycast(ray, out hit, 6000))
        {
            HexNode tile = FindHexAtWorldPos(hit.point);

            if (null != tile)
            {
                if (null != OnTilePressedEvent)
                {
                    OnTilePressedEvent(tile);
                }
            }
            else
            {
                if (null != OnEmptyPressedEvent)
                {
                    OnEmptyPressedEvent();
                }
            }
            return true;
        }

        if (null != OnEmptyPressedEvent)
        {
            OnEmptyPressedEvent();
        }
        return false;
    }

    /// <summary>
    /// Candidate handler for OnTilePressedEvent: logs the tile's TargetMapName and ignores null.
    /// </summary>
    protected void TemporaryHexListener(HexNode node)
    {
        if (null == node)
        {
            return;
        }

        Debug.Log(node.TargetMapName);
    }

    /// <summary>
    /// Returns Passable whatever the coordinates.
    /// </summary>
    protected HexNode.Type GetTileType(int x, int z)
    {
        return HexNode.Type.Passable;
    }
    /// <summary>
    /// Copies every node of Hexes into SerializedMapData, creating it on first use, and writes it
    /// as JSON. The list is cleared first so repeated calls do not append duplicates.
    /// </summary>
    protected void SerializeMap()
    {
        if (null == SerializedMapData)
        {
            SerializedMapData = new HexMapData();
        }

        SerializedMapData.MapName = WorldName;
        SerializedMapData.SerializedMapData.Clear();

        foreach(KeyValuePair<HexPoint, HexNode> node in Hexes)
        {
            SerializedMapData.SerializedMapData.Add(node.Value);
        }

        // Same path scheme as LoadSerializedMap, so what is saved under WorldName is what the next
        // Start loads.
        string path = Path.Combine(Application.persistentDataPath, SerializedMapData.MapName + ".map");

        RalraRix.Data.DAO dao = new RalraRix.Data.DAO();

        if(dao.SaveObjectToJSON(path, SerializedMapData))
        {
            Debug.Log("Saved Map");
        }
    }

    /// <summary>
    /// Rebuilds Hexes from the file for mapID and checks it. Hexes is cleared before nodes are
    /// added, so a false return after that point leaves a partial map the caller must replace, and
    /// SerializedMapData keeps the loaded data even when a later check fails.
    /// </summary>
    protected bool LoadSerializedMap(string mapID)
    {
        string path = Path.Combine(Application.persistentDataPath, mapID + ".map");

        RalraRix.Data.DAO dao = new RalraRix.Data.DAO();
        MiniJSON.JSON jobj = dao.LoadJSONObject(path);
        HexMapData loadedmapdata = null;

        if (null != jobj)
        {
            // Explicit conversion from the parsed JSON object to HexMapData.
            loadedmapdata = (HexMapData)jobj;
        }

        if (null != loadedmapdata)
        {
            SerializedMapData = loadedmapdata;
        }
        else
        {
            Debug.Log("no save file");
            return false;
        }

        if(SerializedMapData.SerializedMapData.Count == 0)
        {
            Debug.Log("Empty Serialized map, creating a new one");
            return false;
        }

        HexNode start = null;
        HexNode boss = null;
        HexNode chest = null;

        Hexes.Clear();

        for (int i = 0; i < SerializedMapData.SerializedMapData.Count; i++)
        {
            // A point seen twice would make Hexes.Add throw, so it is reported as a broken file
            // instead.
            if(Hexes.ContainsKey( SerializedMapData.SerializedMapData[i].Point))
            {
                Debug.Log("Invalid hex structure, creating a new one ");
                return false;
            }

            Hexes.Add(SerializedMapData.SerializedMapData[i].Point, SerializedMapData.SerializedMapData[i]);

            // If several nodes share a type the last one wins; only the presence of Start and Boss
            // is checked.
            if(SerializedMapData.SerializedMapData[i].TileType == HexNode.Type.Boss)
            {
                boss = SerializedMapData.SerializedMapData[i];
            }
            else if(SerializedMapData.SerializedMapData[i].TileType == HexNode.Type.Chest)
            {
                chest = SerializedMapData.SerializedMapData[i];
            }
            else if(SerializedMapData.SerializedMapData[i].TileType == HexNode.Type.Start)
            {
                start = SerializedMapData.SerializedMapData[i];
            }
        }

        //validate it contains a start and a boss node at least, otherwise
        // create a new one
        if(null == start || null == boss)
        {
            Debug.LogError("Trying to create an invalid map, missing Start or Boss node");
            return false;
        }

        // Must start empty: IsWorldConnected adds every non-Void tile to it, and Add throws on an
        // existing key.
        Dictionary<HexPoint, HexNode> copy = new Dictionary<HexPoint, HexNode>();

        IsWorldConnected(start, ref copy);

        // Anything left over could not be reached from the Start tile through non-Void neighbours.
        if (copy.Count != 0)
        {
            Debug.LogError("Trying to create an invalid map, the world is not connected");
            return false;
        }

        return true;
    }

    protected void SaveMapDataToPlayerData()
    {
    }

    /// <summary>
    /// Resets every tile to Void, picks a random Start and opens the hexes within distance 3 of it
    /// (up to 37 cells, fewer near the edges). Hexes must not be empty, or the random index into
    /// the key list is out of range.
    /// </summary>
    protected void TestAlgorithm()
    {
        foreach (KeyValuePair<HexPoint, HexNode> h in Hexes)
        {
            h.Value.TileType = HexNode.Type.Void;
        }

        List<HexPoint> keys = new List<HexPoint>(Hexes.Keys);
        HexNode start = Hexes[keys[UnityEngine.Random.Range(0, keys.Count)]];
        start.TileType = HexNode.Type.Start;

        IEnumerable<HexNode> circle = Range(start, 3);

        foreach (HexNode hex in circle)
        {
            if (hex.TileType == HexNode.Type.Void)
            {
                hex.TileType = HexNode.Type.Passable;
            }
        }
    }

    /// <summary>
    /// Fixed tutorial map: a 7 by 3 grid of Void tiles converted from offset rows to axial points,
    /// then eleven tiles given a type and most a TargetMapName.
    /// </summary>
    protected void CreateTutorialmap()
    {
        Hexes.Clear();
        HexNode node = null;

        for (int r = 0; r < 3; r++)
        {
            for (int q = 0; q < 7; q++)
            {
                node = new HexNode();
                node.Graphic = null;
                // Offset to axial conversion: row 2 gives X = q - 1, so its points run from -1 to
                // 5, while rows 0 and 1 give X = q and run from 0 to 6.
                node.Point = new HexPoint(q - (r - (r & 1)) / 2, r);
                node.TileType = HexNode.Type.Void;
                Hexes.Add(node.Point, node);
            }
        }

        // Each block below sets only the fields it changes, so Z carries over from the block
        // above.
        HexPoint target = HexPoint.Zero;

        target.X = 2;
        target.Z = 0;
        node = Hexes[target];
        node.TileType = HexNode.Type.Passable;
        node.TargetMapName = "Tutorial3";

        target.X = 3;
        target.Z = 0;
        node = Hexes[target];
        node.TileType = HexNode.Type.Chest;
        node.TargetMapName = "TutorialChest";

        target.X = 0;
        target.Z = 1;
        node = Hexes[target];
        node.TileType = HexNode.Type.Passable;
        node.TargetMapName = "Tutorial1";

        target.X = 1;
        node = Hexes[target];
        node.TileType = HexNode.Type.Passable;
        node.TargetMapName = "Tutorial2";

        target.X = 3;
        node = Hexes[target];
        node.TileType = HexNode.Type.Passable;
        node.TargetMapName = "Tutorial6";

        // The row-2 blocks below use X from -1 to 4, all inside that row's range.
        target.Z = 2;

        // Start gets no TargetMapName, and SetTile draws no prefab for it.
        target.X = -1;
        node = Hexes[target];
        node.TileType = HexNode.Type.Start;

        target.X = 1;
        node = Hexes[target];
        node.TileType = HexNode.Type.Passable;
        node.TargetMapName = "Tutorial4";

        target.X = 2;
        node = Hexes[target];
        node.TileType = HexNode.Type.Passable;
        node.TargetMapName = "Tutorial5";

        target.X = 3;
        node = Hexes[target];
        node.TileType = HexNode.Type.Passable;
        node.TargetMapName = "Tutorial7";

        target.X = 4;
        node = Hexes[target];
        node.TileType = HexNode.Type.Passable;
        node.TargetMapName = "Tutorial8";

        target.X = 5;
        target.Z = 1;
        node = Hexes[target];
        node.TileType = HexNode.Type.Boss;
        node.TargetMapName = "TutorialBoss";
    }

    /// <summary>
    /// Builds a Width by Heigth grid of Void tiles and hands it to the island generator. Hexes is
    /// not cleared here, so it must not already hold these points or Add throws.
    /// </summary>
    protected void SolvePathAlgorithm1()
    {
        int numIsles = Mathf.Clamp(Islands, 1, 2);

        HexNode node = null;

        for (int r = 0; r < Heigth; r++)
        {
            for (int q = 0; q < Width; q++)
            {
                node = new HexNode();
                node.Graphic = null;
                // Same offset-to-axial conversion as the tutorial map; IsleCenter uses it too, so
                // its centres land on existing points.
                node.Point = new HexPoint(q - (r - (r & 1)) / 2, r);
                node.TileType = HexNode.Type.Void;
                Hexes.Add(node.Point, node);
            }
        }

        switch (numIsles)
        {
            case 1:
                SolveOneIsland();
                break;

            case 2:
                SolveTwoIslands();
                break;
            case 3:
                SolveThreeisLands();
                break;

            default:
                SolveThreeisLands();
                break;
        }
    }

    #region Alorithm 02 One Island Only

    /// <summary>
    /// Generates one island by rejection: each pass resets the grid, draws rings around the centre,
    /// thins the interior, checks connectivity, places Start, Boss and chest, and checks the tile
    /// count; any failure starts a fresh pass. There is no pass limit, so the call returns only
    /// once a pass meets every check.
    /// </summary>
    protected void SolveOneIsland()
    {
        bool done = false;
        IEnumerable<HexNode> line = null;

        //try until valid
        while (!done)
        {
            foreach (KeyValuePair<HexPoint, HexNode> h in Hexes)
            {
                h.Value.TileType = HexNode.Type.Void;
            }

            // Random.Range with int arguments excludes the upper bound: 1 to 3 rings, offsets -2
            // to 1 on each axis, radius 1 or 2.
            int numCircles = UnityEngine.Random.Range(1, 4);
            HexPoint meeting = IsleCenter(1, 0);
            int[] randq = new int[numCircles];
            int[] randr = new int[numCircles];
            int[] randradius = new int[numCircles];

            //select the Rangegon centers
            for (int i = 0; i < numCircles; i++)
            {
                randq[i] = UnityEngine.Random.Range(-2, 2);
                randr[i] = UnityEngine.Random.Range(-2, 2);
                randradius[i] = UnityEngine.Random.Range(1, 3);
                HexPoint target = meeting;
                target.X += randq[i];
                target.Z += randr[i];
                // A ring whose centre falls off the grid is skipped.
                if (!Hexes.ContainsKey(target))
                {
                    continue;
                }
                // Circle yields only the ring at exactly that radius, not a filled disc, so a
                // radius-2 ring marks at most 12 tiles.
                line = Circle(Hexes[target], randradius[i]);
                foreach (HexNode hex in line)
                {
                    if (null == hex)
                    {
                        continue;
                    }
                    if (hex.TileType == HexNode.Type.Void)
                    {
                        hex.TileType = HexNode.Type.Passable;
                    }
                }
            }

            // clear all nodes that have all its sides covered, to create more varied paths
            line = FindAllNodesWithSidesConnected();
            // Neighbours are counted again because clearing earlier nodes in this loop can drop a
            // later node below six; those keep their tile, which keeps a solid area from being
            // emptied entirely.
            foreach (HexNode node in line)
            {
                int connected = 0;
                for (int d = 0; d < 6; d++)
                {
                    HexPoint neightbor = node.Point;
                    neightbor.X += NeightBorsHex[d].X;
                    neightbor.Z += NeightBorsHex[d].Z;
                    if (Hexes.ContainsKey(neightbor) && Hexes[neightbor].TileType == HexNode.Type.Passable)
                    {
                        ++connected;
                    }
                }
                if (connected == 6)
                {
                    node.TileType = HexNode.Type.Void;
                }
            }

            Dictionary<HexPoint, HexNode> disconnected = new Dictionary<HexPoint, HexNode>();
            HexNode thestart = null;
            // The flood fill starts at the first Passable tile in dictionary order; any Passable
            // tile serves, as all must be mutually reachable.
            foreach (KeyValuePair<HexPoint, HexNode> h in Hexes)
            {
                if (h.Value.TileType == HexNode.Type.Passable)
                {
                    thestart = h.Value;
                    break;
                }
            }
            if (null == thestart)
            {
                continue;
            }

            IsWorldConnected(thestart, ref disconnected);

            //if missing hexes repeat
            if (disconnected.Count != 0)
            {
                continue;
            }

            //create the start, the boss and the chest

            HexNode start = null;
            HexNode boss = null;
            HexNode chest = null;

            List<HexNode> tmp = new List<HexNode>();
            List<HexNode> open = new List<HexNode>();

            // The first non-Void tile found becomes Start. Every later tile within MinPathLength
            // of it adds its Void neighbours to tmp, possibly more than once, so boss and chest
            // candidates are Void cells touching the island near the start.
            foreach (KeyValuePair<HexPoint, HexNode> h in Hexes)
            {
                if (h.Value.TileType == HexNode.Type.Void)
                {
                    continue;
                }

                if (start == null)
                {
                    start = h.Value;
                    start.TileType = HexNode.Type.Start;
                }
                else if (boss == null && HexNode.HexDistance(start, h.Value) <= MinPathLength)
                {
                    for (int d = 0; d < 6; d++)
                    {
                        HexPoint neightbor = h.Value.Point;
                        neightbor.X += NeightBorsHex[d].X;
                        neightbor.Z += NeightBorsHex[d].Z;
                        if (Hexes.ContainsKey(neightbor) && Hexes[neightbor].TileType == HexNode.Type.Void)
                        {
                            tmp.Add(Hexes[neightbor]);
                        }
                    }
                }
            }
            if (tmp.Count == 0)
            {
                continue;
            }
            //need to keep at least one from the boss area
            while (null == boss)
            {
                if (tmp.Count == 0)
                {
                    break;
                }
                // Candidates sit next to a tile at most MinPathLength from Start, so a boss
                // accepted below is MinPathLength or MinPathLength+1 away; with MinPathLength 5
                // that is 5 or 6.
                int index = UnityEngine.Random.Range(0, tmp.Count - 1);

                if (HexNode.HexDistance(start, tmp[index]) >= MinPathLength)
                {
                    int available = 0;
                    for (int d = 0; d < 6; d++)
                    {
                        HexPoint neightbor = tmp[index].Point;
                        neightbor.X += NeightBorsHex[d].X;
                        neightbor.Z += NeightBorsHex[d].Z;
                        if (Hexes.ContainsKey(neightbor) && Hexes[neightbor].TileType != HexNode.Type.Void)
                        {
                            ++available;
                        }
                    }
                    // Two or more non-Void neighbours keep the boss touching the island on at
                    // least two sides; the boss cell was Void and now adds to the tile count.
                    if (available >= 2)
                    {
                        boss = tmp[index];
                        boss.TileType = HexNode.Type.Boss;
                    }
                }
                // Each tried candidate is dropped, accepted or not, so the loop ends once tmp runs
                // out.
                tmp.RemoveAt(index);
            }

            // The chest needs leftover candidates; none left means a fresh pass.
            if (tmp.Count == 0)
            {
                continue;
            }
            while (null == chest)
            {
                if (tmp.Count == 0)
                {
                    break;
                }
                int index = UnityEngine.Random.Range(0, tmp.Count - 1);

                // No neighbour check is needed: every tmp entry already touches the island. Only
                // the distance to both Start and Boss is tested.
                if (HexNode.HexDistance(start, tmp[index]) >= MinPathLength && HexNode.HexDistance(boss, tmp[index]) >= MinPathLength)
                {
                    chest = tmp[index];
                    chest.TileType = HexNode.Type.Chest;
                }
                tmp.RemoveAt(index);
            }

            if (null != boss && null != chest && null != start)
            {
                int numhexes = 0;
                foreach (KeyValuePair<HexPoint, HexNode> h in Hexes)
                {
                    if (h.Value.TileType != HexNode.Type.Void)
                    {
                        ++numhexes;
                    }
                }

                // The count includes Start, Boss and chest, since all are non-Void; outside the
                // range the whole pass repeats.
                if (numhexes >= MinHexes && numhexes <= MaxHexes)
                {
                    done = true;
                }
            }
        }//repeat the generation until works
    }

    #endregion

    #region Alorithm 02 One Two Island

    /// <summary>
    /// Two-island variant of the rejection loop: rings are drawn around two centres, each island
    /// pass joins them with straight lines between their extreme points, and Start and Boss are
    /// placed near opposite centres. Like SolveOneIsland it has no pass limit.
    /// </summary>
    protected void SolveTwoIslands()
    {
        bool done = false;
        IEnumerable<HexNode> line = null;

        //try until valid
        while (!done)
        {
            foreach (KeyValuePair<HexPoint, HexNode> h in Hexes)
            {
                h.Value.TileType = HexNode.Type.Void;
            }

            // mins and maxes start at each centre and become the endpoints of the two joining
            // lines.
            HexPoint[] meetings = new HexPoint[] { IsleCenter(2, 0), IsleCenter(2, 1) };
            HexPoint[] mins = new HexPoint[] { meetings[0], meetings[1] };
            HexPoint[] maxes = new HexPoint[] { meetings[0], meetings[1] };
            bool joined = false;
            for (int ilsands = 0; ilsands < 2; ilsands++)
            {
                int numCircles = UnityEngine.Random.Range(1, 4);
                int[] randq = new int[numCircles];
                int[] randr = new int[numCircles];
                int[] randradius = new int[numCircles];

                //select the Rangegon centers
                for (int i = 0; i < numCircles; i++)
                {
                    randq[i] = UnityEngine.Random.Range(-2, 2);
                    randr[i] = UnityEngine.Random.Range(-2, 2);
                    randradius[i] = UnityEngine.Random.Range(1, 3);
                    HexPoint target = meetings[ilsands];
                    target.X += randq[i];
                    target.Z += randr[i];
                    if (!Hexes.ContainsKey(target))
                    {
                        continue;
                    }
                    line = Circle(Hexes[target], randradius[i]);
                    foreach (HexNode hex in line)
                    {
                        if (null == hex)
                        {
                            continue;
                        }
                        if (hex.TileType == HexNode.Type.Void)
                        {
                            hex.TileType = HexNode.Type.Passable;
                            // Both coordinates must move together, so a tile lower in X but higher
                            // in Z leaves mins unchanged.
                            if (mins[ilsands].X >= hex.Point.X && mins[ilsands].Z >= hex.Point.Z)
                            {
                                mins[ilsands] = hex.Point;
                            }
                            if (maxes[ilsands].X <= hex.Point.X && maxes[ilsands].Z <= hex.Point.Z)
                            {
                                maxes[ilsands] = hex.Point;
                            }
                        }
                    }
                }

                // In the first island pass island 1 has no rings yet, so mins[1] and maxes[1] are
                // still its centre and the lines run from island 0 to that centre. Line stops one
                // hex short of its end and leaves null slots for points off the map, hence the
                // null checks.
                line = Line(Hexes[mins[0]], Hexes[mins[1]]);
                foreach (HexNode hex in line)
                {
                    if (null == hex)
                    {
                        continue;
                    }
                    if (hex.TileType == HexNode.Type.Void)
                    {
                        hex.TileType = HexNode.Type.Passable;
                    }
                }

                line = Line(Hexes[maxes[0]], Hexes[maxes[1]]);
                foreach (HexNode hex in line)
                {
                    if (null == hex)
                    {
                        continue;
                    }
                    if (hex.TileType == HexNode.Type.Void)
                    {
                        hex.TileType = HexNode.Type.Passable;
                    }
                }

                // clear all nodes that have all its sides covered, to create more varied paths
                line = FindAllNodesWithSidesConnected();
                // Recounted for the same reason as in SolveOneIsland: nodes cleared earlier in
                // this loop change later counts.
                foreach (HexNode node in line)
                {
                    int connected = 0;
                    for (int d = 0; d < 6; d++)
                    {
                        HexPoint neightbor = node.Point;
                        neightbor.X += NeightBorsHex[d].X;
                        neightbor.Z += NeightBorsHex[d].Z;
                        if (Hexes.ContainsKey(neightbor) && Hexes[neightbor].TileType == HexNode.Type.Passable)
                        {
                            ++connected;
                        }
                    }
                    if (connected == 6)
                    {
                        node.TileType = HexNode.Type.Void;
                    }
                }

                Dictionary<HexPoint, HexNode> disconnected = new Dictionary<HexPoint, HexNode>();
                HexNode thestart = null;
                foreach (KeyValuePair<HexPoint, HexNode> h in Hexes)
                {
                    if (h.Value.TileType == HexNode.Type.Passable)
                    {
                        thestart = h.Value;
                        break;
                    }
                }
                if (null == thestart)
                {
                    // This continue only moves on to the next island pass.
                    continue;
                }

                IsWorldConnected(thestart, ref disconnected);
                // joined holds the result of the last island pass that reached the flood fill.
                joined = disconnected.Count == 0;

                //if missing hexes repeat
                if (disconnected.Count != 0)
                {
                    continue;
                }

            }

            //create the start, the boss and the chest
            HexNode start;
            HexNode boss;
            HexNode chest;

            //select at random which part is the start and which which is the end
            bool usemin = UnityEngine.Random.Range(0, 2) > 0 ? true : false;
            start = boss = chest = null;

            List<HexNode> open = new List<HexNode>();
            // Collects every Void tile before Start and Boss are set, as chest candidates from
            // anywhere on the grid.
            foreach (KeyValuePair<HexPoint, HexNode> h in Hexes)
            {
                if (h.Value.TileType != HexNode.Type.Void)
                {
                    continue;
                }
                else open.Add(h.Value);
            }

            // Search radius is a quarter of the width but at least 2: Width 10 gives 2, Width 20
            // gives 5. Start and Boss are Void cells touching the island, taken from around
            // opposite centres.
            start = CreateSpecialNode(Hexes[meetings[usemin ? 0 : 1]], Mathf.Max(2, Width / 4), null, 0);
            if (null != start)
            {
                start.TileType = HexNode.Type.Start;
                // Passing start makes CreateSpecialNode drop candidates closer than MinPathLength
                // to it.
                boss = CreateSpecialNode(Hexes[meetings[usemin ? 1 : 0]], Mathf.Max(2, Width / 4), start, MinPathLength);
                if (null != boss)
                {
                    boss.TileType = HexNode.Type.Boss;
                }
            }

            // Islands still apart after the second pass, or no Start or Boss, make the whole map again.
            if (open.Count == 0 || !joined || null == start || null == boss)
            {
                continue;
            }
            //need to keep at least one from the boss area
            while (null == chest)
            {
                if (open.Count == 0)
                {
                    break;
                }
                // A candidate needs at least one non-Void neighbour and MinPathLength distance
                // from both Start and Boss; Start and Boss are still in open but fail the distance
                // test when MinPathLength is positive.
                int index = UnityEngine.Random.Range(0, open.Count - 1);
                int available = 0;
                for (int d = 0; d < 6; d++)
                {
                    HexPoint neightbor = open[index].Point;
                    neightbor.X += NeightBorsHex[d].X;
                    neightbor.Z += NeightBorsHex[d].Z;
                    if (Hexes.ContainsKey(neightbor) && Hexes[neightbor].TileType != HexNode.Type.Void)
                    {
                        ++available;
                    }
                }

                if (0 < available && HexNode.HexDistance(start, open[index]) >= MinPathLength
                    && HexNode.HexDistance(boss, open[index]) >= MinPathLength)
                {
                    chest = open[index];
                    chest.TileType = HexNode.Type.Chest;
                }
                open.RemoveAt(index);
            }

            if (null != boss && null != chest && null != start)
            {
                int numhexes = 0;
                foreach (KeyValuePair<HexPoint, HexNode> h in Hexes)
                {
                    if (h.Value.TileType != HexNode.Type.Void)
                    {
                        ++numhexes;
                    }
                }

                if (numhexes >= MinHexes && numhexes <= MaxHexes)
                {
                    done = true;
                }
            }
        }//repeat the generation until works
    }

    /// <summary>
    /// Picks a random Void cell with at least two non-Void neighbours near center. Candidates are
    /// Void cells within radius plus the Void neighbours of non-Void cells within radius, so the
    /// result can lie up to radius+1 away. The caller sets the tile type; null means no candidate
    /// qualified.
    /// </summary>
    protected HexNode CreateSpecialNode(HexNode center, int radius, HexNode constraint, int minDistance)
    {
        IEnumerable<HexNode> line;
        List<HexNode> tmp = new List<HexNode>();
        HexNode node = null;

        // Range gives a filled hexagon, unlike Circle's ring.
        line = Range(center, radius);

        foreach (HexNode hex in line)
        {
            if (hex.TileType == HexNode.Type.Void)
            {
                tmp.Add(hex);
            }
            else
            {
                for (int d = 0; d < 6; d++)
                {
                    HexPoint neightbor = hex.Point;
                    neightbor.X += NeightBorsHex[d].X;
                    neightbor.Z += NeightBorsHex[d].Z;
                    if (Hexes.ContainsKey(neightbor) && Hexes[neightbor].TileType == HexNode.Type.Void)
                    {
                        tmp.Add(Hexes[neightbor]);
                    }
                }
            }
        }
        while (null == node)
        {
            if (tmp.Count == 0)
            {
                return null;
            }
            int index = UnityEngine.Random.Range(0, tmp.Count - 1);

            // The distance is compared with MinPathLength; a null constraint skips the test.
            if (null != constraint && HexNode.HexDistance(constraint, tmp[index]) < MinPathLength)
            {
                tmp.RemoveAt(index);
                continue;
            }
            int available = 0;
            if (tmp[index].TileType == HexNode.Type.Void)
            {
                for (int d = 0; d < 6; d++)
                {
                    HexPoint neightbor = tmp[index].Point;
                    neightbor.X += NeightBorsHex[d].X;
                    neightbor.Z += NeightBorsHex[d].Z;
                    if (Hexes.ContainsKey(neightbor) && Hexes[neightbor].TileType != HexNode.Type.Void)
                    {
                        ++available;
                    }
                }
            }
            // With fewer than two non-Void neighbours the candidate is discarded and another is
            // drawn.
            if (available >= 2 && null == node)
            {
                node = tmp[index];
            }
            tmp.RemoveAt(index);
        }

        return node;
    }

    #endregion

    #region Alorithm 02 Three Islands 
    protected void SolveThreeisLands()
    {
    }
    #endregion

    /// <summary>
    /// Returns every node, Void ones included, whose six neighbours all exist and are Passable.
    /// Tiles on the grid border never qualify, since a missing neighbour is not counted.
    /// </summary>
    protected IEnumerable<HexNode> FindAllNodesWithSidesConnected()
    {
        List<HexNode> results = new List<HexNode>();

        foreach (KeyValuePair<HexPoint, HexNode> h in Hexes)
        {
            int connected = 0;
            for (int d = 0; d < 6; d++)
            {
                HexPoint neightbor = h.Value.Point;
                neightbor.X += NeightBorsHex[d].X;
                neightbor.Z += NeightBorsHex[d].Z;
                if (Hexes.ContainsKey(neightbor) && Hexes[neightbor].TileType == HexNode.Type.Passable)
                {
                    ++connected;
                }
            }
            if (connected == 6)
            {
                results.Add(h.Value);
            }
        }

        return results;
    }

    /// <summary>
    /// Flood fill used as a connectivity test: disconnected is filled with all non-Void tiles,
    /// reachable ones are removed, and whatever remains could not be reached from start through
    /// non-Void steps. An empty result means every non-Void tile is connected.
    /// </summary>
    protected void IsWorldConnected(HexNode start, ref Dictionary<HexPoint, HexNode> disconnected)
    {
        foreach (KeyValuePair<HexPoint, HexNode> h in Hexes)
        {
            if (h.Value.TileType != HexNode.Type.Void)
            {
                disconnected.Add(h.Key, h.Value);
            }
        }

        Dictionary<HexPoint, HexNode> open = new Dictionary<HexPoint, HexNode>();
        // Start is taken out first so the walk never re-enters it; a Void start was never added,
        // and this does nothing.
        disconnected.Remove(start.Point);
        IsWorldConnectedRecurse(start, ref disconnected, ref open);
    }

    /// <summary>
    /// Depth-first step: each neighbour still in pool is claimed and explored before the next
    /// direction is tried, so recursion depth can grow to the number of reachable tiles. open holds
    /// only the chain of nodes currently being explored.
    /// </summary>
    protected void IsWorldConnectedRecurse(HexNode current, ref Dictionary<HexPoint, HexNode> pool,
                                            ref Dictionary<HexPoint, HexNode> open)
    {
        for (int i = 0; i < 6; i++)
        {
            HexPoint neightbor = current.Point;
            neightbor.X += NeightBorsHex[i].X;
            neightbor.Z += NeightBorsHex[i].Z;
            // Being in pool means non-Void and not yet visited, so each tile is entered once.
            if (pool.ContainsKey(neightbor))
            {
                open.Add(neightbor, pool[neightbor]);
                pool.Remove(neightbor);
                IsWorldConnectedRecurse(open[neightbor], ref pool, ref open);
            }

        }
        open.Remove(current.Point);
    }

    /// <summary>
    /// Island centres in axial coordinates, using the same offset conversion as grid creation. With
    /// Width 10 and Heigth 10, one island gives Z 5 and X 5 - 2 = 3; two islands give X 0 and 5 on
    /// row 5, offset columns 2 and 7. Any other count returns HexPoint.Zero.
    /// </summary>
    protected HexPoint IsleCenter(int numIsles, int index)
    {
        HexPoint result = HexPoint.Zero;

        if (numIsles == 1)
        {
            result.Z = Heigth / 2;
            result.X = Width / 2 - (result.Z - (result.Z & 1)) / 2;
            return result;
        }
        if (numIsles == 2)
        {
            result.Z = Heigth / 2;
            result.X = Width / 4 + index * Width / 2 - (result.Z - (result.Z & 1)) / 2;
            return result;
        }
        if (numIsles == 3)
        {
            // Index 0 sits a quarter of the height down at mid-width; indices 1 and 2 sit three
            // quarters down, at columns Width/3 and Width/3 + Width/2.
            result.Z = Heigth / 4 + (index > 0 ? Heigth / 2 : 0);
            if (index == 0)
                result.X = Width / 2 - (result.Z - (result.Z & 1)) / 2;
            else
                result.X = Width / 3 + (index == 2 ? Width / 2 : 0) - (result.Z - (result.Z & 1)) / 2;
            return result;
        }

        return result;
    }

    /// <summary>
    /// Places a prefab for one node in the container's local space and stores it in node.Graphic.
    /// Void and Start tiles get no instance and keep their current Graphic.
    /// </summary>
    protected void SetTile(HexNode node)
    {
        // Random turn of 0 to 4 sixths of a circle; the int upper bound 5 is excluded, so 300
        // degrees never occurs.
        Quaternion rot = Quaternion.AngleAxis(UnityEngine.Random.Range(0, 5) * 60f, Vector3.up);
        Vector3 pos = Vector3.zero;
        pos.y = 0;
        // Pointy-top axial layout: point (3, 2) with TileSize 0.5 lands at x = 0.5·√3·(3 + 1) ≈
        // 3.46, z = -1.5. Rows run towards negative z, which FindHexAtWorldPos undoes.
        pos.x = TileSize * Mathf.Sqrt(3) * (node.Point.X + node.Point.Z / 2f);
        pos.z = -TileSize * 3.0f / 2.0f * node.Point.Z;
        GameObject instance = null;

        // Must run before the switch, since the Passable case reads the Open flag it sets.
        CheckForOpen(node);

        switch (node.TileType)
        {
            case HexNode.Type.Void:
                instance = null;
                break;
            case HexNode.Type.Boss:
                instance = Instantiate(HexBossPrefab);
                break;
            case HexNode.Type.Chest:
                instance = Instantiate(HexTreasurePrefab);
                break;
            case HexNode.Type.Passable:
                // Passable tiles take the visited prefab first, then the open one, then the plain
                // one.
                if (node.Cleared)
                {
                    instance = Instantiate(HexVisitedPrefab);
                }
                else
                {
                    if (node.Open)
                    {
                        instance = Instantiate(HexOpenPrefab);
                    }
                    else
                    {
                        instance = Instantiate(HexPrefab);
                    }
                }
                break;
            case HexNode.Type.Start:
                instance = null;
                break;
        }

        if (null != instance)
        {
            node.Graphic = instance;
            node.Graphic.transform.parent = _container.transform;
            node.Graphic.transform.localPosition = pos;
            node.Graphic.transform.localRotation = rot;
        }
    }

    /// <summary>
    /// Sets Open on an uncleared Passable or Boss tile when a neighbour is Start or a cleared
    /// non-Void tile; it only ever sets the flag, never clears it.
    /// </summary>
    protected void CheckForOpen(HexNode node)
    {
        if (node.TileType != HexNode.Type.Passable && node.TileType != HexNode.Type.Boss)
        {
            return;
        }
        if (node.Cleared)
        {
            return;
        }

        // Radius 1 also yields the node itself, which here is neither Start nor cleared, so it
        // cannot open itself.
        IEnumerable<HexNode> neightbors = Range(node, 1);

        foreach (HexNode n in neightbors)
        {
            if (n.TileType == HexNode.Type.Start)
            {
                node.Open = true;
                return;
            }

            if (n.TileType != HexNode.Type.Void && n.Cleared)
            {
                node.Open = true;
                return;
            }
        }
    }


    /// <summary>
    /// Straight hex line made by sampling the cube-space segment and rounding. It returns d entries
    /// for t = 0, 1/d, …, (d-1)/d, so the start is included and the end is not: (0,0) to (3,0)
    /// gives (0,0), (1,0), (2,0). Slots whose rounded point is off the map stay null, and equal
    /// endpoints return null rather than an empty sequence.
    /// </summary>
    protected IEnumerable<HexNode> Line(HexNode start, HexNode end)
    {
        int distance = HexNode.HexDistance(start, end);

        if (distance == 0)
        {
            return null;
        }

        CubePoint hexStart = new CubePoint(start.Point);
        CubePoint hexEnd = new CubePoint(end.Point);
        Vector3 vstart = new Vector3(hexStart.X, hexStart.Y, hexStart.Z);
        Vector3 vend = new Vector3(hexEnd.X, hexEnd.Y, hexEnd.Z);

        Vector3 candidate = Vector3.zero;

        HexNode[] results = new HexNode[distance];

        for (int i = 0; i < distance; i++)
        {
            float t = (float)i / distance;
            candidate = Vector3.Lerp(vstart, vend, t);

            CubePoint round = CubePoint.Round(candidate.x, candidate.y, candidate.z);
            HexPoint key = new HexPoint(round);

            if (Hexes.ContainsKey(key))
            {
                results[i] = Hexes[key];
            }
        }
        return results;
    }

    /// <summary>
    /// All hexes within radius in cube space: only offset triples summing to zero are kept,
    /// 3r(r+1)+1 cells (7 for radius 1, 19 for radius 2) before those off the map are dropped. A
    /// negative radius yields an empty list.
    /// </summary>
    protected IEnumerable<HexNode> Range(HexNode start, int radius)
    {
        List<HexNode> results = new List<HexNode>();

        CubePoint center = new CubePoint(start.Point);

        for (int dx = -radius; dx <= radius; dx++)
        {
            for (int dy = -radius; dy <= radius; dy++)
            {
                for (int dz = -radius; dz <= radius; dz++)
                {
                    if ((dx + dy + dz) == 0)
                    {
                        CubePoint cand = new CubePoint(center.X + dx, center.Y + dy, center.Z + dz);
                        HexPoint key = new HexPoint(cand);

                        if (Hexes.ContainsKey(key))
                        {
                            results.Add(Hexes[key]);
                        }
                    }
                }
            }
        }
        return results;
    }

    /// <summary>
    /// Random path from start towards end meant to take MaxLength steps; when the distance already
    /// equals MaxLength, the straight Line is returned instead.
    /// </summary>
    protected IEnumerable<HexNode> MonteCarloLine(HexNode start, HexNode end, int minLength, int MaxLength)
    {
        int dis = HexNode.HexDistance(start, end);
        if (dis == MaxLength)
        {
            return Line(start, end);
        }

        List<HexNode> results = new List<HexNode>();
        MonteCarloStep(start, end, minLength, MaxLength, 0, ref results);
        return results;
    }

    /// <summary>
    /// One random step: directions are tried in random order, and one is kept only if it is on the
    /// map and its distance to end plus the steps already taken stays within MaxLength. The walk
    /// may revisit tiles. When the sum reaches MaxLength the straight Line to end is appended and
    /// the walk stops; if every direction fails, result is left as it is.
    /// </summary>
    protected void MonteCarloStep(HexNode current, HexNode end, int minLength, int MaxLength, int step, ref List<HexNode> result)
    {
        List<int> neightbors = new List<int>(new int[] { 0, 1, 2, 3, 4, 5 });
        HexNode next = null;
        while (0 < neightbors.Count)
        {
            int selection = UnityEngine.Random.Range(0, neightbors.Count - 1);

            HexPoint target = current.Point;
            target.X += NeightBorsHex[neightbors[selection]].X;
            target.Z += NeightBorsHex[neightbors[selection]].Z;
            int dis = 0;

            if (Hexes.ContainsKey(target))
            {
                next = Hexes[target];
                dis = HexNode.HexDistance(next, end);

                // Example: MaxLength 6 and step 2; a neighbour 5 from end gives 7 and is rejected,
                // while one 4 away gives 6 and triggers the straight finish below.
                if ((dis + step) > MaxLength)
                {
                    neightbors.RemoveAt(selection);
                    continue;
                }

                result.Add(next);

                if (dis + step == MaxLength)
                {
                    IEnumerable<HexNode> endpath = Line(next, end);
                    foreach (HexNode i in endpath)
                    {
                        result.Add(i);
                    }
                    return;
                }
                MonteCarloStep(next, end, minLength, MaxLength, step + 1, ref result);
                return;
            }
            else
            {
                neightbors.RemoveAt(selection);
            }
        }
    }


    /// <summary>
    /// Ring of hexes at exactly radius: it starts radius steps along direction 4, then walks radius
    /// steps along each of the six directions in order, ending back at the start. That is 6·radius
    /// positions minus those off the map; radius 1 gives the six neighbours. A radius below 1
    /// returns null.
    /// </summary>
    protected IEnumerable<HexNode> Circle(HexNode start, int radius)
    {
        if (radius < 1)
        {
            return null;
        }
        HexPoint startpoint = start.Point;
        startpoint.X += NeightBorsHex[4].X * radius;
        startpoint.Z += NeightBorsHex[4].Z * radius;

        List<HexNode> results = new List<HexNode>();
        for (int i = 0; i < 6; i++)
        {
            for (int j = 0; j < radius; j++)
            {
                if (Hexes.ContainsKey(startpoint))
                {
                    results.Add(Hexes[startpoint]);
                }
                startpoint.X += NeightBorsHex[i].X;
                startpoint.Z += NeightBorsHex[i].Z;
            }
        }

        return results;
    }

    /// <summary>
    /// Inverse of SetTile's layout: position relative to this transform, z negated, converted to
    /// fractional axial coordinates and rounded in cube space. With TileSize 0.5, local (3.46, 0,
    /// -1.5) gives q = (0.577·3.46 - 0.5)/0.5 ≈ 3 and r = (2/3·1.5)/0.5 = 2, tile (3, 2). Off the
    /// map it returns null.
    /// </summary>
    protected HexNode FindHexAtWorldPos(Vector3 point)
    {
        Vector3 pos = point - transform.position;
        pos.z = -pos.z;
        pos.y = 0;

        float size = TileSize;
        float q = (Mathf.Sqrt(3) / 3 * pos.x - (1.0f / 3) * pos.z) / size;
        float r = (2.0f / 3 * pos.z) / size;

        // The cube order is (q, -q-r, r), so the three parts sum to zero before rounding.
        CubePoint cubef = CubePoint.Round(q, -q - r, r);
        HexPoint index = new HexPoint(cubef);
        if (Hexes.ContainsKey(index))
        {
            return Hexes[index];
        }

        return null;
    }

}

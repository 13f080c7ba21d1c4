using UnityEngine;

/// <summary>
/// One tile of the hex map, kept in the map by its Point.
/// </summary>
public class HexNode
{
    public enum Type
    {
        Void,
        Passable,
        Start,
        Boss,
        Chest
    }

    public GameObject Graphic;
    public HexPoint Point;
    public HexNode.Type TileType;
    public string TargetMapName;
    public bool Cleared;
    public bool Open;

    /// <summary>
    /// Number of hex steps between the two nodes' points.
    /// </summary>
    public static int HexDistance(HexNode a, HexNode b)
    {
        int dx = a.Point.X - b.Point.X;
        int dz = a.Point.Z - b.Point.Z;

        return (Mathf.Abs(dx) + Mathf.Abs(dz) + Mathf.Abs(dx + dz)) / 2;
    }
}

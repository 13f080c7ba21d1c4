using UnityEngine;

/// <summary>
/// Cube hex coordinate with X + Y + Z = 0.
/// </summary>
public struct CubePoint
{
    public int X;
    public int Y;
    public int Z;

    public CubePoint(int x, int y, int z)
    {
        X = x;
        Y = y;
        Z = z;
    }

    /// <summary>
    /// The cube coordinate of an axial hex: (X, -X-Z, Z).
    /// </summary>
    public CubePoint(HexPoint hex) : this(hex.X, -hex.X - hex.Z, hex.Z)
    {
    }

    /// <summary>
    /// Nearest hex to a fractional cube point: each component is rounded, then the one that moved
    /// most is rebuilt from the other two so the result keeps X + Y + Z = 0.
    /// </summary>
    public static CubePoint Round(float x, float y, float z)
    {
        int rx = Mathf.RoundToInt(x);
        int ry = Mathf.RoundToInt(y);
        int rz = Mathf.RoundToInt(z);

        float dx = Mathf.Abs(rx - x);
        float dy = Mathf.Abs(ry - y);
        float dz = Mathf.Abs(rz - z);

        if (dx > dy && dx > dz)
        {
            rx = -ry - rz;
        }
        else if (dy > dz)
        {
            ry = -rx - rz;
        }
        else
        {
            rz = -rx - ry;
        }

        return new CubePoint(rx, ry, rz);
    }
}

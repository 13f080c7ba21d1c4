using System;

/// <summary>
/// Axial hex coordinate (q = X, r = Z). A value type, so a copy can be changed and used as a
/// dictionary key without touching the original.
/// </summary>
public struct HexPoint : IEquatable<HexPoint>
{
    public int X;
    public int Z;

    public static HexPoint Zero
    {
        get { return new HexPoint(0, 0); }
    }

    public HexPoint(int x, int z)
    {
        X = x;
        Z = z;
    }

    /// <summary>
    /// The hex of a cube coordinate: (X, Z).
    /// </summary>
    public HexPoint(CubePoint cube) : this(cube.X, cube.Z)
    {
    }

    public bool Equals(HexPoint other)
    {
        return X == other.X && Z == other.Z;
    }

    public override int GetHashCode()
    {
        return (X * 397) ^ Z;
    }
}
